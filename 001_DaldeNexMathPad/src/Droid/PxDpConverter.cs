/*
 * Converts between dp and pixels using the system display density, where 160 dpi means one dp
 * equals one pixel. For example, 10 dp is 30 px at 480 dpi.
 */
using Android.Content.Res;

namespace DaldeNex.MathPad.Droid
{
    static class PxDpConverter
    {
        public static float ConvertDpToPixel(float dp)
        {
            var displayMetrics = Resources.System.DisplayMetrics;
            //NOTE: DisplayMetrics.DensityDpi is enum -> https://developer.android.com/reference/android/util/DisplayMetrics#densityDpi ...
            int densityDpi = (int)displayMetrics.DensityDpi;
            float px = (dp * (densityDpi / 160f));
            return px;
        }

        public static float ConvertPixelsToDp(float px)
        {
            var displayMetrics = Resources.System.DisplayMetrics;
            //NOTE: DisplayMetrics.DensityDpi is enum -> https://developer.android.com/reference/android/util/DisplayMetrics#densityDpi ...
            int densityDpi = (int)displayMetrics.DensityDpi;
            // This is the inverse of ConvertDpToPixel, so at 480 dpi, 30 px gives 10 dp.
            float dp = (px / (densityDpi / 160f));
            return dp;
        }
    }
}
