// Stand-in for the Java ShowcaseView library's PointTarget: a fixed point, in plain C#.
using System;
using Android.Graphics;
using Android.Runtime;

namespace Com.Github.Tormelix.Showcaseview.Targets {

	[Register ("com/github/tormelix/showcaseview/targets/PointTarget", DoNotGenerateAcw=true)]
	public class PointTarget : Java.Lang.Object, ITarget {

		readonly Point point;

		public PointTarget (int xValue, int yValue)
		{
			point = new Point (xValue, yValue);
		}

		public virtual Point Point {
			get { return point; }
		}
	}
}
