/*
 * Draws a soft keyboard's keys itself instead of leaving them to the base KeyboardView. For each
 * key, OnDraw paints a background for digit keys and a highlight for pressed keys, then draws
 * either the label text with an optional small hint symbol or the key's icon centred in its
 * bounds. Key preview popups are turned off in every constructor, and a touch-down is consumed
 * when HandleBack() returns true.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.InputMethodServices;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using DaldeNex.MathPad.Droid;
using Mathematics.MathEditor.Core;

namespace DaldeNex.MathPad
{
    /// <summary>
    /// The Register attribute fixes the Java class name so Android layouts can refer to this view
    /// by that name.
    /// </summary>
    [Android.Runtime.Register("mathpad.droid.CustomKeyboardView")]
    class CustomKeyboardView : KeyboardView
    {
        /// <summary>
        /// Android key codes 7 to 16 are Keycode.Num0 through Num9, and keys whose first code is
        /// one of them get the darker background.
        /// </summary>
        readonly int[] _numberKeys = { 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };

        public CustomKeyboardView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public CustomKeyboardView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public CustomKeyboardView(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public CustomKeyboardView(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        void Init()
        {
            PreviewEnabled = false;
        }

        public override void OnDraw(Canvas canvas)
        {
            var numberKeyPaint = new Paint
            {
                Color = new Color(ContextCompat.GetColor(Context, Resource.Color.dark2))
            };
            var labelPaint = new Paint
            {
                TextAlign = Paint.Align.Center,
                TextSize = Resources.GetDimensionPixelSize(Resource.Dimension.key_text_size),
                Color = Color.Black
            };
            var tipPaint = new Paint
            {
                TextSize = Resources.GetDimensionPixelSize(Resource.Dimension.key_tip_size),
                Color = Color.LightGray
            };

            var keys = Keyboard.Keys;
            foreach (var key in keys)
            {
                // Only the first code is checked, and keys with no codes are skipped so First()
                // cannot throw.
                if (key.Codes.Any() && _numberKeys.Contains(key.Codes.First()))
                {
                    canvas.DrawRect(key.X, key.Y, key.X + key.Width, key.Y + key.Height, numberKeyPaint);
                }

                // The highlight is drawn after the digit background, so a pressed digit key shows
                // the highlight colour instead of the dark fill.
                if (key.Pressed)
                {
                    var pressedKeyPaint = new Paint { Color = new Color(ContextCompat.GetColor(Context, Resource.Color.highlight)) };
                    canvas.DrawRect(key.X, key.Y, key.X + key.Width, key.Y + key.Height, pressedKeyPaint);
                    pressedKeyPaint.Dispose();
                }

                if (key.Label != null)
                {
                    var textSize = DroidMeasuringContext.GetTextSize(key.Label.ToString(), labelPaint);
                    // Italic is used for these labels and for any key with a code from 29 to 54.
                    // labelPaint is shared across keys, so every other key resets the typeface.
                    if (key.Label.ToString() == "abc" ||
                        key.Label.ToString() == "log" ||
                        key.Label.ToString() == "ln" ||
                        key.Codes.Any(e => e >= (int)Keycode.A && e <= (int)Keycode.Z))
                    {
                        labelPaint.SetTypeface(Paints.Italic ?? Typeface.Create(Typeface.Serif, TypefaceStyle.Italic));
                    }
                    else
                    {
                        labelPaint.SetTypeface(Typeface.Create(Typeface.Serif, TypefaceStyle.Normal));
                    }
                    // The Center alignment centres the text horizontally, and the baseline sits
                    // half a text height below the key's centre so the glyphs land roughly
                    // mid-key. For example, Y 100, Height 80 and a measured height of 30 give a
                    // baseline at 155.
                    canvas.DrawText(key.Label.ToString(), key.X + key.Width / 2, key.Y + key.Height / 2 + Convert.ToSingle(textSize.Size.Height / 2), labelPaint);
                    string tip = null;
                    if (key.Codes.All(e => e == (int)CustomKeyCodes.Greater))
                    {
                        tip = "≥";
                    }
                    if (key.Codes.All(e => e == (int)CustomKeyCodes.Less))
                    {
                        tip = "≤";
                    }
                    if (key.Codes.All(e => e == (int)Keycode.NumpadDivide))
                    {
                        tip = ":";
                    }
                    if (!string.IsNullOrEmpty(tip))
                    {
                        // The hint goes 12 pixels right of centre and one text height plus 10
                        // pixels below the key's top, drawn with the smaller grey tipPaint.
                        canvas.DrawText(tip, key.X + key.Width / 2 + 12, key.Y + Convert.ToSingle(textSize.Size.Height) + 10,
                            tipPaint);
                    }
                }
                else if (key.Icon != null)
                {
                    // Integer division centres an odd size to within one pixel: a 50-wide icon on
                    // a key at X 0 with Width 101 starts at 50 - 25 = 25.
                    var drawableX = key.X + key.Width / 2 - key.Icon.IntrinsicWidth / 2;
                    var drawableY = key.Y + key.Height / 2 - key.Icon.IntrinsicHeight / 2;
                    key.Icon.SetBounds(drawableX, drawableY, drawableX + key.Icon.IntrinsicWidth, drawableY + key.Icon.IntrinsicHeight);
                    key.Icon.Draw(canvas);
                }
            }
            numberKeyPaint.Dispose();
            labelPaint.Dispose();
            tipPaint.Dispose();
        }

        protected override bool OnLongPress(Keyboard.Key popupKey)
        {
            return base.OnLongPress(popupKey);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // HandleBack() is asked first on a down event; when it returns true the event stops
            // here and the base keyboard never sees the touch.
            if (e.Action == MotionEventActions.Down && HandleBack())
            {
                return true;
            }

            return base.OnTouchEvent(e);
        }
    }
}
