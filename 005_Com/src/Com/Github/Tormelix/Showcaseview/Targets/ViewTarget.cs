// Stand-in for the Java ShowcaseView library's ViewTarget: the centre of a view in window coordinates, in plain C#.
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Com.Github.Tormelix.Showcaseview.Targets {

	[Register ("com/github/tormelix/showcaseview/targets/ViewTarget", DoNotGenerateAcw=true)]
	public class ViewTarget : Java.Lang.Object, ITarget {

		readonly View view;

		public ViewTarget (View view)
		{
			this.view = view;
		}

		public virtual Point Point {
			get {
				var location = new int [2];
				view.GetLocationInWindow (location);
				return new Point (location [0] + view.Width / 2, location [1] + view.Height / 2);
			}
		}
	}
}
