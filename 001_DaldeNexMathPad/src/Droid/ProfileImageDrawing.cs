/*
 * Renders a square avatar bitmap showing the user's initials in white over a solid background
 * color. Both bitmap and text are scaled by display density, giving a 100 dp square with 80 dp
 * text. Errors are reported to analytics and rethrown.
 */
using System;
using System.Linq;
using Android.Content.Res;
using Android.Graphics;

namespace DaldeNex.MathPad.Droid
{
    public static class ProfileImageDrawing
    {
        public static Bitmap GetProfileImage(string userName, Color color, Resources resources)
        {
            try
            {
                // Initials from each space-separated word; empty words between spaces are skipped.
                string abbreviation = string.Join("", userName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s[0]).ToArray()).ToUpper();

                #region GetBitmap

                float scale = resources.DisplayMetrics.Density;
                const int pixels = 80;
                float textSizePixels = pixels * scale;
                const int bitmapSizePixels = 100;
                // At density 2, the bitmap is 200 by 200 pixels and the text is 160 pixels.
                int bitmapSize = (int)(scale * bitmapSizePixels);

                var bitmapConfig = Bitmap.Config.Argb8888;
                var bitmap = Bitmap.CreateBitmap(bitmapSize, bitmapSize, bitmapConfig);

                var canvas = new Canvas(bitmap);
                canvas.DrawColor(color);
                canvas.Save();

                var paint = new Paint(PaintFlags.AntiAlias);
                paint.SetStyle(Paint.Style.Fill);
                paint.Color = Color.White;
                paint.TextSize = textSizePixels;
                paint.TextAlign = Paint.Align.Left;

                // The text's left edge sits a quarter of the width in, for example 50 px on a 200
                // px bitmap.
                var x = canvas.Width / 4; //get x position of text
                // Ascent is negative and descent positive, so subtracting their average from the
                // midpoint places the baseline that vertically centers the glyphs.
                var y = (int)((canvas.Height / 2) - ((paint.Descent() + paint.Ascent()) / 2)); //get y position of text
                canvas.DrawText(abbreviation, x, y, paint);

                return bitmap;

                #endregion
            }
            catch (Exception ex)
            {
                Analytics.OnException("An error has occurred while getting avatar.", ex);
                throw;
            }
        }
    }
}
