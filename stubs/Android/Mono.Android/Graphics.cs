// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables types: no pixels. Paint measures text by
// one fixed rule, Canvas records what is drawn, Bitmap keeps the bytes it was decoded from, RectF and Path do real geometry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int _argb;

		public Color(int argb)
		{
			_argb = argb;
		}

		public Color(int r, int g, int b) : this(255, r, g, b)
		{
		}

		public Color(int a, int r, int g, int b)
		{
			_argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF);
		}

		public byte A => (byte)(_argb >> 24);
		public byte R => (byte)(_argb >> 16);
		public byte G => (byte)(_argb >> 8);
		public byte B => (byte)_argb;

		public int ToArgb() => _argb;

		public static implicit operator int(Color color) => color._argb;

		/// <summary>Parses #RRGGBB and #AARRGGBB (as Android does).</summary>
		public static Color ParseColor(string colorString)
		{
			// Only the '#' forms are accepted here, so a name such as "red" throws
			// ArgumentException; Android's parseColor also accepts a short list of color names.
			if (colorString == null || colorString.Length < 1 || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
			{
				throw new ArgumentException("Unknown color");
			}
			var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			if (colorString.Length == 7)
			{
				value |= 0xFF000000;
			}
			return new Color(unchecked((int)value));
		}

		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color White => new Color(unchecked((int)0xFFFFFFFF));
		public static Color Transparent => new Color(0);
		public static Color CornflowerBlue => new Color(unchecked((int)0xFF6495ED));
		public static Color DarkRed => new Color(unchecked((int)0xFF8B0000));
		public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

		public override string ToString() => "#" + ((uint)_argb).ToString("X8", CultureInfo.InvariantCulture);
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface(string family, TypefaceStyle style)
		{
			Family = family;
			Style = style;
		}

		public string Family { get; }
		public TypefaceStyle Style { get; }

		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);

		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface((family ?? Default).Family, style);
		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
		public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
	}

	public class PathEffect : Java.Lang.Object
	{
	}

	public class DashPathEffect : PathEffect
	{
		public DashPathEffect(float[] intervals, float phase)
		{
			Intervals = intervals;
			Phase = phase;
		}

		public float[] Intervals { get; }
		public float Phase { get; }
	}

	public class MaskFilter : Java.Lang.Object
	{
	}

	public class BlurMaskFilter : MaskFilter
	{
		public BlurMaskFilter(float radius, Blur style)
		{
			Radius = radius;
			Style = style;
		}

		public float Radius { get; }
		public Blur Style { get; }

		public sealed class Blur : Java.Lang.Object
		{
			Blur()
			{
			}

			public static Blur Normal { get; } = new Blur();
		}
	}

	public class Paint : Java.Lang.Object
	{
		public Paint()
		{
		}

		public Paint(PaintFlags flags)
		{
			AntiAlias = (flags & PaintFlags.AntiAlias) != 0;
		}

		public virtual Color Color { get; set; } = Color.Black;
		public virtual Align TextAlign { get; set; } = Align.Left;
		public virtual bool AntiAlias { get; set; }
		public virtual bool LinearText { get; set; }
		public virtual float TextSize { get; set; } = 12f;
		public virtual float StrokeWidth { get; set; }
		public Style PaintStyle { get; private set; } = Style.Fill;
		public Typeface Typeface { get; private set; }
		public PathEffect PathEffect { get; private set; }
		public MaskFilter MaskFilter { get; private set; }

		public virtual void SetStyle(Style style)
		{
			PaintStyle = style;
		}

		public virtual Typeface SetTypeface(Typeface typeface)
		{
			Typeface = typeface;
			return typeface;
		}

		public virtual PathEffect SetPathEffect(PathEffect effect)
		{
			PathEffect = effect;
			return effect;
		}

		public virtual MaskFilter SetMaskFilter(MaskFilter maskfilter)
		{
			MaskFilter = maskfilter;
			return maskfilter;
		}

		/// <summary>The fixed font model: every character is 0.6 x TextSize wide.</summary>
		public virtual float MeasureText(string text) => (text ?? "").Length * 0.6f * TextSize;

		/// <summary>
		/// Android reads ascent and descent from the typeface's metrics; here they are fixed
		/// fractions of TextSize, so at TextSize 12 the ascent is -9.6 and the descent 2.4,
		/// whatever Typeface is set.
		/// </summary>
		public virtual float Ascent() => -0.8f * TextSize;
		public virtual float Descent() => 0.2f * TextSize;

		/// <summary>
		/// Top and Bottom copy Ascent and Descent here, while Android reports the font's own top
		/// and bottom, which can reach beyond them.
		/// </summary>
		public virtual FontMetrics GetFontMetrics() => new FontMetrics { Ascent = Ascent(), Descent = Descent(), Top = Ascent(), Bottom = Descent() };

		public sealed class Align : Java.Lang.Object
		{
			readonly string _name;

			Align(string name)
			{
				_name = name;
			}

			public static Align Left { get; } = new Align("LEFT");
			public static Align Center { get; } = new Align("CENTER");
			public static Align Right { get; } = new Align("RIGHT");

			public override string ToString() => _name;
		}

		public sealed class Style : Java.Lang.Object
		{
			readonly string _name;

			Style(string name)
			{
				_name = name;
			}

			public static Style Fill { get; } = new Style("FILL");
			public static Style Stroke { get; } = new Style("STROKE");
			public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE");

			public override string ToString() => _name;
		}

		public class FontMetrics : Java.Lang.Object
		{
			public float Ascent { get; set; }
			public float Descent { get; set; }
			public float Top { get; set; }
			public float Bottom { get; set; }
		}
	}

	public sealed class Point : Java.Lang.Object
	{
		public Point()
		{
		}

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public int X { get; set; }
		public int Y { get; set; }

		public override string ToString() => "Point(" + X + ", " + Y + ")";
	}

	public sealed class Rect : Java.Lang.Object
	{
		public Rect()
		{
		}

		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
	}

	public class RectF : Java.Lang.Object
	{
		public RectF()
		{
		}

		public RectF(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public bool IsEmpty => Left >= Right || Top >= Bottom;
		public float Width() => Right - Left;
		public float Height() => Bottom - Top;
		public float CenterX() => (Left + Right) / 2;
		public float CenterY() => (Top + Bottom) / 2;

		public void Set(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public override string ToString() => "RectF(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
	}

	/// <summary>A 3x3 affine matrix (rotation is all the app sets).</summary>
	public class Matrix : Java.Lang.Object
	{
		public float Degrees { get; private set; }

		public virtual void SetRotate(float degrees)
		{
			Degrees = degrees;
		}

		public virtual void MapPoints(float[] pts)
		{
			var rad = Degrees * Math.PI / 180;
			var cos = (float)Math.Cos(rad);
			var sin = (float)Math.Sin(rad);
			for (int i = 0; i + 1 < pts.Length; i += 2)
			{
				var x = pts[i];
				var y = pts[i + 1];
				pts[i] = x * cos - y * sin;
				pts[i + 1] = x * sin + y * cos;
			}
		}
	}

	/// <summary>A path as contours of points joined by lines.</summary>
	public class Path : Java.Lang.Object
	{
		internal readonly List<List<PointF>> Contours = new List<List<PointF>>();

		public Path()
		{
		}

		public bool IsEmpty => Contours.Count == 0;

		public virtual void MoveTo(float x, float y)
		{
			Contours.Add(new List<PointF> { new PointF(x, y) });
		}

		public virtual void LineTo(float x, float y)
		{
			if (Contours.Count == 0)
			{
				MoveTo(0, 0);
			}
			Contours[Contours.Count - 1].Add(new PointF(x, y));
		}

		public virtual void ComputeBounds(RectF bounds, bool exact)
		{
			float l = float.MaxValue, t = float.MaxValue, r = float.MinValue, b = float.MinValue;
			foreach (var contour in Contours)
			{
				foreach (var p in contour)
				{
					l = Math.Min(l, p.X);
					t = Math.Min(t, p.Y);
					r = Math.Max(r, p.X);
					b = Math.Max(b, p.Y);
				}
			}
			if (l > r)
			{
				bounds.Set(0, 0, 0, 0);
			}
			else
			{
				bounds.Set(l, t, r, b);
			}
		}

		public virtual void Transform(Matrix matrix)
		{
			foreach (var contour in Contours)
			{
				for (int i = 0; i < contour.Count; i++)
				{
					var pts = new[] { contour[i].X, contour[i].Y };
					matrix.MapPoints(pts);
					contour[i] = new PointF(pts[0], pts[1]);
				}
			}
		}

		/// <summary>The length of every contour together (closed contours include the closing line).</summary>
		internal float Length
		{
			get
			{
				float length = 0;
				for (int c = 0; c < Contours.Count; c++)
				{
					var contour = Contours[c];
					for (int i = 1; i < contour.Count; i++)
					{
						length += Distance(contour[i - 1], contour[i]);
					}
				}
				return length;
			}
		}

		static float Distance(PointF a, PointF b) => (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
	}

	public class PointF : Java.Lang.Object
	{
		public PointF()
		{
		}

		public PointF(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float X { get; set; }
		public float Y { get; set; }
	}

	public class PathMeasure : Java.Lang.Object
	{
		readonly Path _path;

		public PathMeasure(Path path, bool forceClosed)
		{
			// forceClosed is ignored, so no closing segment is ever added to the length, whereas
			// Android counts one when it is true.
			_path = path;
		}

		/// <summary>
		/// Android's getLength gives the length of the current contour only; this sums every
		/// contour of the path, so a path with two separate 10-unit lines measures 20 here.
		/// </summary>
		public virtual float Length => _path?.Length ?? 0f;
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		internal Bitmap(byte[] data, int width, int height)
		{
			Data = data;
			Width = width;
			Height = height;
		}

		/// <summary>The encoded bytes this bitmap was decoded from (null for a blank, created bitmap).</summary>
		public byte[] Data { get; }
		public int Width { get; }
		public int Height { get; }

		/// <summary>
		/// The config and mutability are ignored and the copy shares the same Data array, where
		/// Android copies the pixels into a new bitmap.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Data, Width, Height);

		/// <summary>Writes the bytes it was decoded from; no re-encoding.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (Data == null)
			{
				return false;
			}
			stream.Write(Data, 0, Data.Length);
			return true;
		}

		/// <summary>Cropping/rotation are not performed: the bytes stay, the size follows the rotation.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var quarter = m != null && Math.Abs(m.Degrees % 180) == 90;
			return new Bitmap(source.Data, quarter ? height : width, quarter ? width : height);
		}

		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(null, width, height);

		public sealed class Config : Java.Lang.Object
		{
			Config()
			{
			}

			public static Config Argb8888 { get; } = new Config();
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			CompressFormat()
			{
			}

			public static CompressFormat Jpeg { get; } = new CompressFormat();
			public static CompressFormat Png { get; } = new CompressFormat();
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			var bytes = new byte[length];
			Array.Copy(data, offset, bytes, 0, length);
			return Decode(bytes, null);
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			return File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;
		}

		/// <summary>The drawable's PNG from the app's resources (a blank 48x48 bitmap when none are loaded).</summary>
		public static Bitmap DecodeResource(Resources res, int id) => Android.Runtime.AppResources.DecodeDrawable(id) ?? new Bitmap(null, 48, 48);

		static Bitmap Decode(byte[] bytes, Options opts)
		{
			if (!ReadSize(bytes, out var width, out var height))
			{
				return null;
			}
			if (opts != null)
			{
				// OutWidth and OutHeight keep the full image size even when InSampleSize shrinks
				// the result; Android reports the scaled output size when InJustDecodeBounds is
				// false.
				opts.OutWidth = width;
				opts.OutHeight = height;
				if (opts.InJustDecodeBounds)
				{
					return null;
				}
				if (opts.InSampleSize > 1)
				{
					// The size is divided by the exact value, so 3 turns 300 into 100; Android
					// rounds InSampleSize down to a power of two and would treat 3 as 2.
					width /= opts.InSampleSize;
					height /= opts.InSampleSize;
				}
			}
			return new Bitmap(bytes, width, height);
		}

		/// <summary>Width and height from a PNG IHDR or a JPEG SOFn header.</summary>
		static bool ReadSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			// Only PNG and JPEG headers are recognized; any other format gives null here, though
			// Android also decodes formats such as GIF, WebP and BMP.
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
				height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
				return true;
			}
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < b.Length)
				{
					if (b[i] != 0xFF)
					{
						i++;
						continue;
					}
					int marker = b[i + 1];
					int segmentLength = b[i + 2] << 8 | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = b[i + 5] << 8 | b[i + 6];
						width = b[i + 7] << 8 | b[i + 8];
						return true;
					}
					i += 2 + segmentLength;
				}
			}
			return false;
		}

		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutHeight { get; set; }
			public int OutWidth { get; set; }
		}
	}

	/// <summary>No pixels: records each drawing call as a line of text, in drawing order.</summary>
	public class Canvas : Java.Lang.Object
	{
		int _saveCount = 1;

		public Canvas()
		{
		}

		public Canvas(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
		public virtual int Width => Bitmap?.Width ?? 0;
		public virtual int Height => Bitmap?.Height ?? 0;

		/// <summary>The texts drawn, in order.</summary>
		public List<string> Texts { get; } = new List<string>();

		/// <summary>Every drawing call, in order, e.g. "text 12,30 x+1" or "line 0,0-10,0".</summary>
		public List<string> Operations { get; } = new List<string>();

		static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

		public virtual int Save() => _saveCount++;

		public virtual void Restore()
		{
			// Android treats more restores than saves as an error and can throw; here the extra
			// call is silently ignored.
			if (_saveCount > 1)
			{
				_saveCount--;
			}
		}

		public virtual void Translate(float dx, float dy)
		{
			// Translate and Scale are only logged: the coordinates of later entries stay as the
			// caller passed them, and Restore does not undo them.
			Operations.Add("translate " + F(dx) + "," + F(dy));
		}

		public virtual void Scale(float sx, float sy)
		{
			Operations.Add("scale " + F(sx) + "," + F(sy));
		}

		public virtual void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
		{
			Operations.Add("arc " + F(oval.Left) + "," + F(oval.Top) + "-" + F(oval.Right) + "," + F(oval.Bottom) + " " + F(startAngle) + " " + F(sweepAngle));
		}

		public virtual void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			Operations.Add("bitmap " + F(left) + "," + F(top) + " " + bitmap.Width + "x" + bitmap.Height);
		}

		public virtual void DrawColor(Color color)
		{
			Operations.Add("color " + color);
		}

		public virtual void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
		{
			Operations.Add("line " + F(startX) + "," + F(startY) + "-" + F(stopX) + "," + F(stopY));
		}

		public virtual void DrawRect(RectF rect, Paint paint)
		{
			DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, paint);
		}

		public virtual void DrawRect(float left, float top, float right, float bottom, Paint paint)
		{
			Operations.Add("rect " + F(left) + "," + F(top) + "-" + F(right) + "," + F(bottom));
		}

		public virtual void DrawText(string text, float x, float y, Paint paint)
		{
			Texts.Add(text);
			Operations.Add("text " + F(x) + "," + F(y) + " " + text);
		}

		/// <summary>Records the path's length drawn (a DashPathEffect {len, len} with phase p draws len - p of it).</summary>
		public virtual void DrawPath(Path path, Paint paint)
		{
			var length = path.Length;
			var drawn = length;
			if (paint?.PathEffect is DashPathEffect dash && dash.Intervals.Length > 0)
			{
				drawn = Math.Max(0, Math.Min(length, dash.Intervals[0] - dash.Phase));
			}
			Operations.Add("path " + F(drawn) + "/" + F(length));
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public Rect Bounds { get; private set; } = new Rect();

		public abstract void Draw(Canvas canvas);

		public virtual void SetBounds(int left, int top, int right, int bottom)
		{
			Bounds = new Rect(left, top, right, bottom);
		}

		public virtual int IntrinsicHeight => -1;
		public virtual int IntrinsicWidth => -1;
	}

	/// <summary>A drawable resource (key icons): records itself as an icon at its bounds.</summary>
	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;

		public override void Draw(Canvas canvas)
		{
			canvas.Operations.Add("icon " + Bounds.Left + "," + Bounds.Top + "-" + Bounds.Right + "," + Bounds.Bottom);
		}
	}
}
