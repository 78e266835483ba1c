/*
 * Orders edit priorities by number, from 0 up to 300 in steps of 100.
 */
namespace Mathematics.MathEditor.Core
{
    public enum EditPriorities
    {
        VeryLow = 0,

        Low = 100,

        Normal = 200,

        Hight = 300,
    }
}
