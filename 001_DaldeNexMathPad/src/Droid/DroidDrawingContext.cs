/*
 * Renders math editor drawing calls on an Android Canvas. Point and rectangle coordinates arrive
 * in dp and are converted to pixels with PxDpConverter before drawing, while DrawBitmap's left and
 * top are passed unchanged. Paints come from the shared Paints object: those from
 * GetDisposablePaint are disposed after each call, and those from GetNonDisposablePaint are kept.
 * Arcs are fixed 36-degree segments of a circle through the two end points, and
 * GetParenthesisWidth applies the same geometry to report how far such an arc bulges.
 */
using System;
using Android.Graphics;
using MathEditor = Mathematics.MathEditor;

namespace DaldeNex.MathPad.Droid
{
    class DroidDrawingContext : MathEditor.Core.IDrawingContext
    {
        /// <summary>
        /// Target of all drawing. It is set once in the constructor and is never null.
        /// </summary>
        public readonly Canvas Canvas;
        private readonly Android.Content.Context _context;
        private readonly Paints _paints;

        /// <summary>
        /// canvas and paints are required. context is used only by DrawBitmap to load resources.
        /// </summary>
        public DroidDrawingContext(Canvas canvas, Android.Content.Context context, Paints paints)
        {
            if (canvas == null)
                throw new ArgumentNullException(nameof(canvas));
            if (paints == null)
                throw new ArgumentNullException(nameof(paints));

            Canvas = canvas;
            _context = context;
            _paints = paints;
        }
        public void DrawArc(MathEditor.Core.Brush brush,
            MathEditor.Core.Pen pen,
            MathEditor.Core.Point start,
            MathEditor.Core.Point end,
            MathEditor.Core.Size elementSize,
            MathEditor.Core.SweepDirection direction)
        {
            // Android sweeps clockwise for a positive angle, so a counterclockwise request is
            // drawn clockwise from end to start, which traces the same curve.
            if (direction == MathEditor.Core.SweepDirection.Counterclockwise)
            {
                //reversing points
                MathEditor.Core.Point temp = start;
                start = end;
                end = temp;
            }

            var x1 = Convert.ToSingle(start.X);
            x1 = PxDpConverter.ConvertDpToPixel(x1);
            var y1 = Convert.ToSingle(start.Y);
            y1 = PxDpConverter.ConvertDpToPixel(y1);
            var x2 = Convert.ToSingle(end.X);
            x2 = PxDpConverter.ConvertDpToPixel(x2);
            var y2 = Convert.ToSingle(end.Y);
            y2 = PxDpConverter.ConvertDpToPixel(y2);
            var paint = _paints.GetNonDisposablePaint(pen);

            // The chord always subtends 36 degrees. For a 100 px chord the radius opp is 50 / sin
            // 18° ≈ 161.8, and the centre sits adj = 50 / tan 18° ≈ 153.9 from the chord's
            // midpoint.
            var sweepAngle = 36f;
            var angle = DegreeToRadian(sweepAngle);

            double a = x2 - x1;
            double b = y2 - y1;
            var hypotenuseLength = Math.Sqrt(a * a + b * b);
            var b_2 = hypotenuseLength / 2;
            var adj = b_2 / Math.Tan(angle / 2);
            var opp = b_2 / Math.Sin(angle / 2);
            var d = opp - adj;

            // beta is the chord's direction and alpha is its complement. The centre therefore lies
            // at midpoint + adj·(−sin beta, cos beta), perpendicular to the chord. For a
            // left-to-right chord that puts the centre below it, so the arc bulges upward.
            var beta = Math.Atan2(b, a);
            var alpha = Math.PI / 2 - beta;

            var x0 = (x1 + x2) / 2d;
            var y0 = (y1 + y2) / 2d;
            var centreY = y0 + adj * Math.Sin(alpha);
            var centreX = x0 - adj * Math.Cos(alpha);
            var circle = new RectF((float)(centreX - opp), (float)(centreY - opp), (float)(centreX + opp), (float)(centreY + opp));
            
            // Start angle of the first point as seen from the centre. Android expects 0° along +x,
            // growing clockwise because y points down.
            var parAngle = Math.Atan2(y1 - centreY, x1 - centreX);
            var parAngleDegree = (float)(RadianToDegree(parAngle));

            //NOTE: The angle argument of DrawArc method should alwayes be measured clockwise, since we have already..
            //      ..reversed the passed arguments of point (start and end) if needed -> if (direction == MathEditor.Core.SweepDirection.Counterclockwise)
            Canvas.DrawArc(circle, parAngleDegree, sweepAngle, false, paint);
            //NOTE: Dispose RectF element, since it is IDisposable
            circle.Dispose();
        }

        /// <summary>
        /// point is the text's top-left corner in dp, and the baseline is placed |Baseline| below
        /// it. The size returned comes from DroidMeasuringContext, not from the width measured
        /// here.
        /// </summary>
        public MathEditor.Core.Size DrawText(
            string text,
            MathEditor.Core.Point point,
            MathEditor.Core.FontFamily fontFamily,
            MathEditor.Core.FontStyle fontStyle,
            double fontSize,
            MathEditor.Core.Brush brush)
        {
            var paint = _paints.GetDisposablePaint(fontFamily, fontStyle, fontSize, brush);
            var textSize = DroidMeasuringContext.GetTextSize(text, paint);
            var width = paint.MeasureText(text);

            var x = Convert.ToSingle(point.X);
            x = PxDpConverter.ConvertDpToPixel(x);

            //NOTE: Use absolute value of Height/Baseline/Descent,...
            //      ...because in .Net MathML Renderer the values are: Height == Math.Abs(Baseline) + Descent.
            var absBaseline = Math.Abs(textSize.Baseline);
            var y = Convert.ToSingle(point.Y + absBaseline);
            y = PxDpConverter.ConvertDpToPixel(y);
            Canvas.DrawText(text, x, y, paint);
            //NOTE: Dispose Paint instance, since it is IDisposable
            paint.Dispose();

            return textSize.Size;
        }

        public void DrawLine(MathEditor.Core.Pen pen, MathEditor.Core.Point point0, MathEditor.Core.Point point1)
        {
            var paint = _paints.GetNonDisposablePaint(pen);
            var x1 = Convert.ToSingle(point0.X);
            x1 = PxDpConverter.ConvertDpToPixel(x1);
            var y1 = Convert.ToSingle(point0.Y);
            y1 = PxDpConverter.ConvertDpToPixel(y1);
            var x2 = Convert.ToSingle(point1.X);
            x2 = PxDpConverter.ConvertDpToPixel(x2);
            var y2 = Convert.ToSingle(point1.Y);
            y2 = PxDpConverter.ConvertDpToPixel(y2);
            Canvas.DrawLine(x1, y1, x2, y2, paint);
            //NOTE: Do NOT dispose PenPaint instance, since it is NOT Disposable.
        }

        /// <summary>
        /// The brush fill is drawn first and the pen outline over it, so the border stays visible.
        /// The right and bottom edges are summed in dp before conversion, which gives the same
        /// result because the conversion is linear.
        /// </summary>
        public void DrawRectangle(MathEditor.Core.Brush brush, MathEditor.Core.Pen pen, MathEditor.Core.Rect rect)
        {
            var paint = _paints.GetNonDisposablePaint(pen);

            var left = Convert.ToSingle(rect.X);
            left = PxDpConverter.ConvertDpToPixel(left);
            var top = Convert.ToSingle(rect.Y);
            top = PxDpConverter.ConvertDpToPixel(top);
            var xMax = Convert.ToSingle(rect.X + rect.Width);
            xMax = PxDpConverter.ConvertDpToPixel(xMax);
            var yMax = Convert.ToSingle(rect.Y + rect.Height);
            yMax = PxDpConverter.ConvertDpToPixel(yMax);
            
            if (brush != null)
            {
                var brushPaint = _paints.GetDisposablePaint(brush);
                Canvas.DrawRect(left, top, xMax, yMax, brushPaint);
                //NOTE: Dispose Paint instance, since it is IDisposable
                brushPaint.Dispose();
            }

            Canvas.DrawRect(left, top, xMax, yMax, paint);
        }

        /// <summary>
        /// The resource is decoded on every call and drawn at pixel position left/top with a black
        /// 1-width pen paint.
        /// </summary>
        public void DrawBitmap(int resourceId, int left, int top)
        {
            var bitmap = BitmapFactory.DecodeResource(_context.Resources, resourceId);
            Canvas.DrawBitmap(bitmap, left, top, _paints.GetNonDisposablePaint(new MathEditor.Core.Pen(MathEditor.Core.Brush.Black, 1d)));
            //NOTE: Dispose Bitmap instance, since a new one is decoded on each call
            bitmap.Dispose();
        }

        /// <summary>
        /// Treats height as a vertical chord and returns the bulge d = (h/2)(1/sin 18° − 1/tan 18°)
        /// = (h/2)·tan 9°, in the same units as height. For example, 100 gives about 7.92. A value
        /// is always returned, never null.
        /// </summary>
        public static double? GetParenthesisWidth(double height)
        {
            var sweepAngle = 36f;
            var angle = DegreeToRadian(sweepAngle);

            var a = 0d;
            var b = height;
            var hypotenuseLength = Math.Sqrt(a * a + b * b);
            var b_2 = hypotenuseLength / 2;
            var adj = b_2 / Math.Tan(angle / 2);
            var opp = b_2 / Math.Sin(angle / 2);
            var d = opp - adj;

            return d;
        }

        private static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        private static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }
    }
}
