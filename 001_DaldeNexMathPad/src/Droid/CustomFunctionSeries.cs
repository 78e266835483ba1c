/*
 * A function series whose sampled x-range can be changed after construction: UpdateMinMax discards
 * all points and resamples the stored function from the new min to max at the fixed step.
 */
using OxyPlot.Series;
using System;

namespace DaldeNex.MathPad.Droid
{
    class CustomFunctionSeries : FunctionSeries
        {
            private readonly Func<double, double> _f;
            private double _x0;
            private double _x1;
            private readonly double _dx;

            public CustomFunctionSeries(Func<double, double> f, double x0, double x1, double dx, string title = null) : base(f, x0, x1, dx, title)
            {
                _f = f;
                _x0 = x0;
                _x1 = x1;
                _dx = dx;
            }

            public void UpdateMinMax(double min, double max)
            {
                this._x0 = min;
                this._x1 = max;
                base.Points.Clear();
                // The half-step tolerance lets the last sample land on max despite floating-point
                // drift; for min 0, max 1 and dx 0.25 the samples are x = 0, 0.25, 0.5, 0.75 and
                // 1.
                for (double x = this._x0; x <= this._x1 + _dx * 0.5; x += _dx)
                {
                    base.Points.Add(new OxyPlot.DataPoint(x, this._f(x)));
                }
            }
        }
}
