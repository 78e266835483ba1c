/*
 * Default styling values for tree elements: black text, no background (null), orange and red
 * highlight brushes, a 14-point size and a font family with an empty name.
 */
namespace Mathematics.MathEditor.Core
{
  internal static class Defaults
  {
    public static readonly Brush Foreground = Brush.Black;
    public static readonly Brush Background = null;
    public static readonly Brush HightlightEmptyLeafBrush = Brush.Orange;
    public static readonly Brush HightlightInvalidBracketBrush = Brush.Red;
    public static readonly Brush HightlightInvalidOperationBrush = Brush.Red;

    public static readonly double FontSize = 14.0;
    public static readonly FontFamily FontFamily = new FontFamily("");

    /// <summary>
    /// Font size to use for instance for indexes
    /// </summary>
    public static double IndexFontSize
    {
      get
      {
        // Reads Init.IndexFontSizeDifference on each call, so with its default of 2 this gives 14
        // − 2 = 12, and later changes to Init apply at once.
        return Defaults.FontSize - Init.IndexFontSizeDifference;
      }
    }

    public const double ParenthesisWidth = 4.0;
    public const double InternalMargin = 2.0;
  }
}
