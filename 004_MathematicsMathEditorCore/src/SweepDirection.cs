/*
 * Chooses which way an arc turns when DrawArc draws it.
 */
namespace Mathematics.MathEditor.Core
{
    public enum SweepDirection
    {
        Clockwise,
        
        Counterclockwise,
    }
}
