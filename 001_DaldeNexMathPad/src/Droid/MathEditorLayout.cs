/*
 * Stacks the math editor view with optional selection and caret layer views in one RelativeLayout.
 * In display-only mode no layers are created and the editor is read-only. On a bounds change, all
 * children receive the same bounds. A touch-down first goes to the tree builder listener's click
 * handling; if nothing consumes it and the editor is editable, the caret is placed before or after
 * the whole tree, depending on whether the touch falls right of the tree's end.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mathematics.MathEditor.Core;
using Leaf = Mathematics.MathEditor.Core.Leaf;
using Point = Mathematics.MathEditor.Core.Point;

namespace DaldeNex.MathPad.Droid
{
	[Register("mathpad.droid.MathEditorLayout")]
	class MathEditorLayout : RelativeLayout
	{
		/// <summary>
		/// Set only by the first constructor; the attribute-set constructor leaves it false, so
		/// layers are created.
		/// </summary>
		readonly bool _toDisplayOnly;

		MathEditorView _mathEditorView;
		CaretView _caretView;
		SelectionView _selectionView;
		
		public MathEditorLayout(Context context, bool toDisplayOnly) : base(context)
		{
			_toDisplayOnly = toDisplayOnly;

			Init();
		}

		public MathEditorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public MathEditorView MathEditorView => _mathEditorView;

		public CaretView CaretView => _caretView;

		public SelectionView SelectionView => _selectionView;

		void Init()
		{
			_mathEditorView = new MathEditorView(Context)
				{
					LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent),
					MathTree = new Leaf(),
				};
			_mathEditorView.SetBackgroundColor(Color.Transparent);
			// A new editor starts with an empty leaf as its tree and the caret after it.
			_mathEditorView.Selection.SetSelection(_mathEditorView.MathTree, CaretLocations.After);
			_mathEditorView.DrawingCacheEnabled = true;

			if (!_toDisplayOnly)
			{
				_caretView = new CaretView(Context, _mathEditorView.Selection) {LayoutParameters = new LayoutParams(0, 0)};
				_caretView.DrawingCacheEnabled = true;
				_mathEditorView.CaretLayer = _caretView;
				
				_selectionView = new SelectionView(Context, _mathEditorView.Selection) {LayoutParameters = new LayoutParams(0, 0)};
				_selectionView.DrawingCacheEnabled = true;
				_mathEditorView.SelectionLayer = _selectionView;
			}

			// Add order sets the drawing order: the selection highlight sits beneath the editor
			// and the caret above it.
			if (_selectionView != null)
				AddView(_selectionView);
			AddView(_mathEditorView);
			if (_caretView != null)
				AddView(_caretView);
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			if (changed)
			{
				// The right and bottom edges are the layout's own width and height, so padding
				// only shifts the left and top.
				_mathEditorView.Layout(PaddingLeft, PaddingTop, right - left, bottom - top);
				if (_caretView != null)
					_caretView.Layout(PaddingLeft, PaddingTop, right - left, bottom - top);
				if (_selectionView != null)
					_selectionView.Layout(PaddingLeft, PaddingTop, right - left, bottom - top);
			}
		}
		
		public override bool OnTouchEvent(MotionEvent e)
		{
			var baseResult = base.OnTouchEvent(e);

			if (e.Action != MotionEventActions.Down)
				return baseResult;

			var mathTree = _mathEditorView.MathTree;
			if (mathTree == null)
				return baseResult;

			// Touch coordinates are made relative to the editor view, still in pixels.
			float touchX = e.GetX() - _mathEditorView.GetX();
			float touchY = e.GetY() - _mathEditorView.GetY();

			var topLeftAbs = _mathEditorView.MathTree.GetAbsolutePosition();

			if (_mathEditorView.MathTreeBuilderListener is MathTreeBuilderListener mathTreeBuilderListener &&
				mathTreeBuilderListener.HandleClick(new Point(PxDpConverter.ConvertPixelsToDp(touchX), PxDpConverter.ConvertPixelsToDp(touchY))))
			{
				baseResult = true;
			}

			if (!baseResult && !_mathEditorView.IsReadOnly)
			{
				using (var selection = new SelectionTracking(_mathEditorView.Selection))
				{
					var arguments = new HandleArguments(selection);

					// Compares the touch, in dp, with the tree's position and width, which are in dp.
					if (PxDpConverter.ConvertPixelsToDp(touchX) >= topLeftAbs.X + mathTree.Size.Width)
						arguments.SetSelection(mathTree, CaretLocations.After);
					else
						arguments.SetSelection(mathTree, CaretLocations.Before);
				}
			}

			return baseResult;
		}

		public static MathEditorLayout Create(Context context, IMathTreeElement mathTree)
		{
			// Builds a display-only, read-only layout for showing an existing tree.
			var controlContainer = new MathEditorLayout(context, true);
			controlContainer.MathEditorView.IsReadOnly = true;
			controlContainer.MathEditorView.MathTree = mathTree;
			return controlContainer;
		}
	}
}
