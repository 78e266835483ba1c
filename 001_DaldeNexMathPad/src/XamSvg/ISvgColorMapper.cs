using Android.Graphics;

namespace XamSvg
{
    /// <summary>
    /// Svg color mapper interface. Used to implement dynamic themes.
    /// </summary>
    public interface ISvgColorMapper
    {
        /// <summary>
        /// Maps a SVG color to the color returned by this function.
        /// </summary>
        /// <param name="pColor">Color used in the SVG.</param>
        /// <returns>Color used to draw the SVG.</returns>
        Color MapColor(Color pColor);
    }
}
