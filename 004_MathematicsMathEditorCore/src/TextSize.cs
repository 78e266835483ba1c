/*
 * Pairs a measured size with a baseline value.
 */
namespace Mathematics.MathEditor.Core
{
  public class TextSize
  {
    public Size Size { get; set; }

    public double Baseline { get; set; }
  }
}
