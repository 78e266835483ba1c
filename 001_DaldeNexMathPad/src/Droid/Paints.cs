/*
 * Creates Android Paint and Typeface objects for the math renderer from its font, brush and pen
 * descriptions. Init loads the bundled regular and italic fonts; if either fails, text in that
 * style falls back to serif. Text and fill paints are new objects on every call, while pen stroke
 * paints and typefaces are cached in static dictionaries that all instances share for the process
 * lifetime.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Mathematics.MathEditor.Core;

namespace DaldeNex.MathPad.Droid
{
	class Paints
	{
		/// <summary>
		/// Keyed by dash style and brush color string, where a pen without a brush contributes a
		/// null color.
		/// </summary>
		static readonly Dictionary<Tuple<DashStyles, string>, Paint> PaintCache = new Dictionary<Tuple<DashStyles, string>, Paint>();
		static readonly Dictionary<Tuple<string, FontStyle>, Typeface> TypefaceCache = new Dictionary<Tuple<string, FontStyle>, Typeface>();
		static Typeface _italic;
		static Typeface _regular;

		public static void Init(Context context)
		{
			try
			{
				_regular = Typeface.CreateFromAsset(context.Assets, "Fonts/xits-regular.otf");
			}
			catch (Exception ex)
			{
				Analytics.OnException("Unable to create a typeface from asset \"xits-regular.otf\"", ex);
			}

			try
			{
				_italic = Typeface.CreateFromAsset(context.Assets, "Fonts/xits-italic.otf");
			}
			catch (Exception ex)
			{
				Analytics.OnException("Unable to create a typeface from asset \"xits-italic.otf\"", ex);
			}
		}

		public static Typeface Italic => _italic;

		public static Typeface Regular => _regular;

		public Paint GetDisposablePaint(FontFamily fontFamily, FontStyle fontStyle, double fontSize, Brush brush = null)
		{
			DisplayMetrics metrics = Resources.System.DisplayMetrics;
			var density = metrics.Density;

			var paint = new Paint
			{
				AntiAlias = true,
				LinearText = true
			};

			// A null brush gives black.
			if (brush != null)
				paint.Color = Color.ParseColor(brush.Color);
			else
				paint.Color = Color.Black;

			paint.SetStyle(Paint.Style.Fill);
			// The font size is multiplied by display density, so it is treated as dp: size 20 at
			// density 2 gives a 40-pixel text size.
			paint.TextSize = Convert.ToSingle(fontSize * density);

			paint.SetTypeface(GetTypeface(fontFamily, fontStyle));
			return paint;
		}

		public Paint GetDisposablePaint(Brush brush)
		{
			var paint = new Paint
			{
				AntiAlias = true,
				LinearText = true
			};

			if (brush != null)
				paint.Color = Color.ParseColor(brush.Color);
			else
				paint.Color = Color.Black;

			paint.SetStyle(Paint.Style.Fill);

			return paint;
		}

		public Paint GetNonDisposablePaint(Pen pen)
		{
			string brushColor = null;
			if (pen.Brush != null)
				brushColor = pen.Brush.Color;
			Tuple<DashStyles, string> tuple = new Tuple<DashStyles, string>(pen.DashStyle, brushColor);

			// Callers get the same instance for the same key, so any change to the returned paint
			// affects every later user.
			if (!PaintCache.TryGetValue(tuple, out Paint result))
			{
				result = new Paint
				{
					AntiAlias = true,
					LinearText = true
				};

				// A null or empty color gives black.
				if (!string.IsNullOrEmpty(brushColor))
					result.Color = Color.ParseColor(brushColor);
				else
					result.Color = Color.Black;

				result.SetStyle(Paint.Style.Stroke);
				if (pen.DashStyle == DashStyles.Dot)
					result.SetPathEffect(new DashPathEffect(new[] {2f, 2f}, 0f));

				PaintCache[tuple] = result;
			}

			return result;
		}

		static Typeface GetTypeface(FontFamily fontFamily, FontStyle fontStyle)
		{
			var tuple = new Tuple<string, FontStyle>(fontFamily.FamilyName, fontStyle);
			if (!TypefaceCache.TryGetValue(tuple, out var result))
			{
				// An empty family name selects the bundled font for the style; any style other
				// than normal or italic, or a font that failed to load, falls back to the system
				// serif.
				if (string.IsNullOrEmpty(fontFamily.FamilyName))
				{
					var typefaceStyle = FontStyleConverter.ToTypefaceStyle(fontStyle);
					if (typefaceStyle == TypefaceStyle.Normal && _regular != null)
					{
						result = Typeface.Create(_regular, FontStyleConverter.ToTypefaceStyle(fontStyle));
					}
					else if (typefaceStyle == TypefaceStyle.Italic && _italic != null)
					{
						result = Typeface.Create(_italic, FontStyleConverter.ToTypefaceStyle(fontStyle));
					}
					else
					{
						result = Typeface.Create(Typeface.Serif, FontStyleConverter.ToTypefaceStyle(fontStyle));
					}
				}
				else
				{
					result = Typeface.Create(fontFamily.FamilyName, FontStyleConverter.ToTypefaceStyle(fontStyle));
				}

				// The result is cached even if it is a fallback, so a typeface requested before
				// Init stays serif afterward.
				TypefaceCache[tuple] = result;
			}

			return result;
		}
	}
}
