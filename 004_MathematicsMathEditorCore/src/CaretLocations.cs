/*
 * Names where the caret sits relative to an element, stored in one byte.
 */
namespace Mathematics.MathEditor.Core
{
    public enum CaretLocations : byte
    {
        After,

        Before,

        Custom,

        Inside,
    }
}
