/*
 * Event argument classes for a showcase view's show, hide, did-hide and touch-blocked events; each
 * one keeps its single constructor argument in a private field.
 */
using System;

using Android.Views;

namespace Com.Github.Tormelix.Showcaseview {

	public class ShowcaseViewDidHideEventArgs : global::System.EventArgs {

		ShowcaseView p0;

		public ShowcaseViewDidHideEventArgs (ShowcaseView p0)
		{
			this.p0 = p0;
		}
	}

	public class ShowcaseViewHideEventArgs : global::System.EventArgs {

		ShowcaseView p0;

		public ShowcaseViewHideEventArgs (ShowcaseView p0)
		{
			this.p0 = p0;
		}
	}

	public class ShowcaseViewShowEventArgs : global::System.EventArgs {

		ShowcaseView p0;

		public ShowcaseViewShowEventArgs (ShowcaseView p0)
		{
			this.p0 = p0;
		}
	}

	public class ShowcaseViewTouchBlockedEventArgs : global::System.EventArgs {

		/// <summary>
		/// Unlike the other three, this payload is the blocked touch event rather than the
		/// ShowcaseView.
		/// </summary>
		global::Android.Views.MotionEvent p0;

		public ShowcaseViewTouchBlockedEventArgs (global::Android.Views.MotionEvent p0)
		{
			this.p0 = p0;
		}
	}
}
