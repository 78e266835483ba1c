/*
 * Two states stored as a byte: Solver is 0, Training is 1.
 */
namespace DaldeNex.MathPad.Droid
{
	enum MainActivityStates : byte
	{
		Solver,

		Training
	}
}
