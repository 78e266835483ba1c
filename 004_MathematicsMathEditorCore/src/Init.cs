/*
 * Process-wide settings that callers may change; Defaults.IndexFontSize reads
 * IndexFontSizeDifference.
 */
namespace Mathematics.MathEditor.Core
{
  public static class Init
  {
    public static IMeasuringContext MeasuringContext { get; set; }

    public static int IndexFontSizeDifference = 2;
    public static double LineIndent = 8.0;
  }
}
