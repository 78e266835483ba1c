/*
 * Holds a double-to-double function with minimum and maximum bounds for x and y.
 */
using System;

namespace DaldeNex.MathPad.Droid
{
    public class PlotData
    {
        public System.Func<double, double> Fx { get; set; }

        public double XMin { get; set; }

        public double XMax { get; set; }

        public double YMin { get; set; }

        public double YMax { get; set; }
    }
}
