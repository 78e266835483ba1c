/*
 * Draws a blinking caret rectangle at the math editor's selection end point, as a layer over the
 * editor. When the selection changes, the caret redraws at once and a scroll of the nearest
 * enclosing HorizontalScrollView to the caret's top-left is posted. Show starts a blink loop in
 * which each tick flips visibility, redraws and re-posts itself on the handler every 500 ms, and
 * Hide clears every pending post. Measure rebuilds the caret rectangle from the selection end,
 * converting dp to pixels, and both OnMeasure and OnDraw call it so size and drawing follow the
 * current selection.
 */
using System;
using System.Timers;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mathematics.MathEditor.Core;

namespace DaldeNex.MathPad.Droid
{
	class CaretView : View, IMathEditorLayer
	{
		readonly Selection _selection;
		/// <summary>
		/// Not readonly because it is replaced with a fresh handler whenever it turns out to be
		/// disposed.
		/// </summary>
		Handler _handler = new Handler();
		readonly Action _timerCallback;
		RectF _caretRectangle;
		
		int _timerInterval = 500;
		bool _isVisible;
		Paint _paint;

		public CaretView(Context context, Selection selection) : base(context)
		{
			_selection = selection;
			_selection.Changed += SelectionChanged;
			// Kept in a field so every tick re-posts the same delegate instance.
			_timerCallback = Timer_Tick;
			CreatePaint();
		}

		Paint CreatePaint()
		{
			try { _paint?.Dispose(); } catch { }
			var paint = new Paint { Color = Color.CornflowerBlue };
			paint.SetStyle(Paint.Style.Fill);
			_paint = paint;
			return paint;
		}

		void SelectionChanged(object sender, EventArgs e)
		{
			RedrawNow();
			
			var scrollView = FindHorizontalScrollView();
			// Posted to the scroll view's message queue, so the scroll runs after the redraw
			// requested above has been queued.
			scrollView?.Post(() =>
			{
				// With no end point the caret has no rectangle, and there is nothing to scroll to.
				if (_caretRectangle != null)
					scrollView.ScrollTo(Convert.ToInt32(_caretRectangle.Left), Convert.ToInt32(_caretRectangle.Top));
			});
		}

		HorizontalScrollView FindHorizontalScrollView()
		{
			for (var parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent is HorizontalScrollView scrollView)
					return scrollView;
			}

			return null;
		}

		void PostDelayed()
		{
			try
			{
				// If the handler was disposed, a new one is created and the post is retried once.
				_handler.PostDelayed(_timerCallback, _timerInterval);
			}
			catch (ObjectDisposedException)
			{
				_handler = new Handler();
				_handler.PostDelayed(_timerCallback, _timerInterval);
			}
		}

		void Timer_Tick()
		{
			_isVisible = !_isVisible;
			RedrawNow();
			PostDelayed();
		}

		void RedrawNow()
		{
			ForceLayout();
			Invalidate();
		}

		public bool IsVisible => _isVisible;

		public void Show()
		{
			// Clearing pending callbacks first stops repeated Show calls from running two blink
			// loops at once.
			RemoveCallbacks();
			_isVisible = true;
			RedrawNow();
			PostDelayed();
		}

		public void Hide()
		{
			RemoveCallbacks();
			_isVisible = false;
			RedrawNow();
		}

		void RemoveCallbacks()
		{
			try
			{
				_handler.RemoveCallbacksAndMessages(null);
			}
			catch (ObjectDisposedException)
			{
				_handler = new Handler();
				_handler.RemoveCallbacksAndMessages(null);
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			if (!_isVisible)
				return;

			try
			{
				Measure();

				if (_caretRectangle != null && !_caretRectangle.IsEmpty)
				{
					var paint = _paint;
					if (paint == null)
						paint = CreatePaint();
					
					try
					{
						canvas.DrawRect(_caretRectangle, paint);
					}
					catch (Java.Lang.RuntimeException)
					{
						// Same as on SelectionView OnDraw 

						paint = CreatePaint();
						canvas.DrawRect(_caretRectangle, paint);
					}
				}
			}
			catch (Exception ex)
			{
				Analytics.OnException("CaretView. OnDraw method failed.", ex);
				throw;
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			Measure();
			// Sizes the view to the caret rectangle, or to 0 by 0 when the selection has no end
			// point.
			SetMeasuredDimension(Convert.ToInt32(_caretRectangle != null ? _caretRectangle.Width() : 0f), Convert.ToInt32(_caretRectangle != null ? _caretRectangle.Height() : 0f));
		}

		void Measure()
		{
			// The previous native RectF is released before it is replaced on every measure.
			_caretRectangle?.Dispose();

			var selectionPoint = _selection.End;
			if (selectionPoint != null)
			{
				var rect = selectionPoint.GetCaretRect();
				// The +1 on the right and bottom edges keeps a zero-width caret visible; for
				// example, a caret rect with X 10 and Width 0 spans 10 to 11 dp before conversion
				// to pixels.
				_caretRectangle = new RectF(
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.X)),
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.Top)),
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.X + rect.Width + 1)),
					PxDpConverter.ConvertDpToPixel(Convert.ToSingle(rect.Y + rect.Height + 1))
				);
			}
			else
			{
				_caretRectangle = null;
			}
		}
	}
}
