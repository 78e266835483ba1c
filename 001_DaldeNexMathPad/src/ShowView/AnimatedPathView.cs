using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using DaldeNex.MathPad.Droid;
using Java.Interop;
using XamSvg.Internals.Utils;

namespace ShowView
{
    /// <summary>
    /// The splash logo: its SVG paths are drawn as strokes up to Percentage of their length, so
    /// animating Percentage from 0 to 1 draws the logo line by line.
    /// </summary>
    [Android.Runtime.Register("showview.AnimatedPathView")]
    public class AnimatedPathView : View
    {
        /// <summary>
        /// The logo as SVG path data in a 120 x 100 box: a square-root sign over an x.
        /// </summary>
        private static readonly string[] LogoPaths =
        {
            "M5 60 L20 52 L38 92 L62 8 L115 8",
            "M72 35 L108 85",
            "M108 35 L72 85",
        };

        private readonly List<PathData> _paths = new List<PathData>();
        private readonly Paint _paint;
        private float _percentage;

        public AnimatedPathView(Context context) : base(context)
        {
            _paint = Init();
        }

        public AnimatedPathView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _paint = Init();
        }

        public float Percentage
        {
            get { return _percentage; }
            set { SetPercentage(value); }
        }

        /// <summary>
        /// The setter the path animation calls through Java ("percentage").
        /// </summary>
        [Export("setPercentage")]
        public void SetPercentage(float percentage)
        {
            _percentage = Math.Max(0f, Math.Min(1f, percentage));
            Invalidate();
        }

        private Paint Init()
        {
            var paint = new Paint
            {
                Color = Color.Black,
                AntiAlias = true,
                StrokeWidth = 4,
            };
            paint.SetStyle(Paint.Style.Stroke);

            // The parser hands each path to the handler, as an SVG drawing would.
            var handler = new PathHandler();
            foreach (var data in LogoPaths)
            {
                handler.DrawPath(SVGParserUtils.doPath(data), paint);
            }
            foreach (var path in handler.Paths)
            {
                _paths.Add(new PathData
                {
                    OrigPath = path,
                    Path = path,
                    PathLength = new PathMeasure(path, false).Length
                });
            }
            return paint;
        }

        /// <summary>
        /// The logo is scaled to fit the view and centred; each path shows the first Percentage of
        /// its length through a dash as long as the path, shifted by the part not yet drawn.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (_paths.Count == 0)
            {
                return;
            }

            var left = _paths.Min(p => p.Bounds.Left);
            var top = _paths.Min(p => p.Bounds.Top);
            var width = _paths.Max(p => p.Bounds.Right) - left;
            var height = _paths.Max(p => p.Bounds.Bottom) - top;
            var scale = width > 0 && height > 0 && Width > 0 && Height > 0
                ? Math.Min(Width / width, Height / height)
                : 1f;

            canvas.Save();
            canvas.Translate((Width - width * scale) / 2 - left * scale, (Height - height * scale) / 2 - top * scale);
            canvas.Scale(scale, scale);
            foreach (var data in _paths)
            {
                var length = data.PathLength;
                _paint.SetPathEffect(new DashPathEffect(new[] { length, length }, length * (1 - _percentage)));
                canvas.DrawPath(data.Path, _paint);
            }
            canvas.Restore();
        }
    }
}
