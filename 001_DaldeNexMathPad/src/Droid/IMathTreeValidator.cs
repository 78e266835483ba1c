/*
 * Contract that checks a math tree element and returns a boolean.
 */
namespace DaldeNex.MathPad.Droid
{
	interface IMathTreeValidator
	{
		bool ValidateMathTree(Mathematics.MathEditor.Core.IMathTreeElement mathTree);
	}
}
