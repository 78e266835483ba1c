using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Mathematics.MathEditor.Core;

namespace DaldeNex.MathPad.Droid
{
	/// <summary>
	/// Selection highlight layer, drawn only while it is shown and a range is selected.
	/// </summary>
	class SelectionView : View, IMathEditorLayer
	{
		readonly Selection _selection;
		RectF _selectionRectangle;
		Paint _paint;
		bool _isVisible;

		public SelectionView(Context context, Selection selection) : base(context)
		{
			_selection = selection;
			_selection.Changed += SelectionOnChanged;
			CreatePaint();
		}

		public bool IsVisible => _isVisible;

		Paint CreatePaint()
		{
			try { _paint?.Dispose(); } catch { }
			var paint = new Paint { Color = Color.ParseColor("#bfe6ff") };
			paint.SetStyle(Paint.Style.Fill);
			_paint = paint;
			return paint;
		}

		public void Show()
		{
			_isVisible = true;
			RedrawNow();
		}

		public void Hide()
		{
			_isVisible = false;
			RedrawNow();
		}

		void RedrawNow()
		{
			ForceLayout();
			Invalidate();
		}

		/// <summary>
		/// Measures immediately on selection change; no redraw is asked for here.
		/// </summary>
		void SelectionOnChanged(object sender, EventArgs e)
		{
			Measure();
			SetMeasuredDimension(Convert.ToInt32(_selectionRectangle != null ? _selectionRectangle.Width() : 0f), Convert.ToInt32(_selectionRectangle != null ? _selectionRectangle.Height() : 0f));
		}

		protected override void OnDraw(Canvas canvas)
		{
			if (!_isVisible)
				return;

			Measure();

			// A null or empty rectangle means there is no range selection, so nothing is drawn.
			if (_selectionRectangle != null && !_selectionRectangle.IsEmpty)
			{
				var paint = _paint;
				if (paint == null)
					paint = CreatePaint();

				try
				{
					canvas.DrawRect(_selectionRectangle, paint);
				}
				catch (Java.Lang.RuntimeException)
				{
					// https://issuetracker.google.com/issues/37112422
					// java.lang.RuntimeException: Canvas: trying to draw too large(2937960bytes) bitmap. on Android Marshmallow
					// I use java.lang.RuntimeException: Canvas: trying to use a recycled bitmap ~ Background for TextView. Cannot text background margin

					// See Also: https://stackoverflow.com/questions/11957733/java-lang-runtimeexception-canvas-trying-to-use-a-recycled-bitmap-android-graph
					// If somehow performing a manual garbage collection clears your memory to where it can perform the operation, then it must of had to do with a few Bitmaps you had in memory.
					// Either they got too large or you ran out of memory. Try to downsize your Bitmaps and configure the Bitmap.Options inside activities 
					// https://stackoverflow.com/questions/9265432/java-lang-runtimeexception-canvas-trying-to-use-a-recycled-bitmap-bitmap-to-blur
					// Same as on CaretView OnDraw 

					paint = CreatePaint();
					canvas.DrawRect(_selectionRectangle, paint);
				}
			}
		}

		/// <summary>
		/// Same dp-to-pixel conversion and +1 edge as the caret rectangle.
		/// </summary>
		void Measure()
		{
			_selectionRectangle?.Dispose();

			if (_selection.IsRangeSelected)
			{
				var rect = _selection.GetSelectionRect();
				_selectionRectangle = new RectF(
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.X)),
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.Top)),
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.X + rect.Width + 1)),
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.Y + rect.Height + 1))
				);
			}
			else
			{
				_selectionRectangle = null;
			}
		}
	}
}
