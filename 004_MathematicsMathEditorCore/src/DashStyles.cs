/*
 * Picks between solid and dotted line drawing.
 */
namespace Mathematics.MathEditor.Core
{
    public enum DashStyles
    {
        Solid,

        Dot,
    }
}
