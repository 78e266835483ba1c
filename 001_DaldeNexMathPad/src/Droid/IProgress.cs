/*
 * Contract with two parameterless void calls, Start and Stop.
 */
using System;

namespace DaldeNex.MathPad.Droid
{
	interface IProgress
	{
		void Start();

		void Stop();
	}
}
