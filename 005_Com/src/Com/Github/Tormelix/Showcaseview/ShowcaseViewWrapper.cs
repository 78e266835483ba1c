// Stand-in for the Java ShowcaseView library's overlay class: with no Java library to call, the wrapper keeps the
// overlay's state (shown, title, text, target, button, style) in plain C#.
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Github.Tormelix.Showcaseview.Targets;

namespace Com.Github.Tormelix.Showcaseview {

	/// <summary>
	/// An overlay on an activity that points at a target with a title and a text, its settings kept
	/// as properties. The Builder creates it, adds it to the activity's decor view and shows it,
	/// and Hide removes it again. The one listener and the events hear each show and hide.
	/// </summary>
	[Register ("com/github/tormelix/showcaseview/ShowcaseView", DoNotGenerateAcw=true)]
	public class ShowcaseView : RelativeLayout, IShowcaseViewApi {

		/// <summary>
		/// Only one listener is kept: a later SetOnShowcaseEventListener replaces it, and null
		/// silences it while the events still fire.
		/// </summary>
		IOnShowcaseEventListener listener;

		public ShowcaseView (Activity activity) : base (activity)
		{
			Activity = activity;
		}

		public Activity Activity { get; }
		public bool IsShowing { get; private set; }
		public string ContentTitle { get; private set; }
		public string ContentText { get; private set; }
		public ITarget Target { get; private set; }
		public int Style { get; private set; }
		public bool MaterialShowcase { get; internal set; }
		public bool ButtonHidden { get; private set; }
		public bool BlocksTouches { get; private set; }
		public bool HideOnTouchOutside { get; private set; }
		public RelativeLayout.LayoutParams ButtonPosition { get; private set; }

		/// <summary>
		/// The listener that replaces the overlay's own button action (hiding); null keeps that action.
		/// </summary>
		public View.IOnClickListener ButtonClickOverride { get; private set; }

		public event EventHandler<ShowcaseViewShowEventArgs> ShowcaseViewShow;
		public event EventHandler<ShowcaseViewHideEventArgs> ShowcaseViewHide;
		public event EventHandler<ShowcaseViewDidHideEventArgs> ShowcaseViewDidHide;

		public virtual void SetOnShowcaseEventListener (IOnShowcaseEventListener p0)
		{
			listener = p0;
		}

		public virtual void Show ()
		{
			// There is no IsShowing check, so each call raises the show listener and event again;
			// Show adds the view nowhere, and Builder.Build adds it first.
			IsShowing = true;
			Visibility = ViewStates.Visible;
			listener?.OnShowcaseViewShow (this);
			ShowcaseViewShow?.Invoke (this, new ShowcaseViewShowEventArgs (this));
		}

		public virtual void Hide ()
		{
			// A second Hide, or a Hide before Show, does nothing, so the hide callbacks run once
			// per shown overlay.
			if (!IsShowing)
				return;
			IsShowing = false;
			// Hide and its event come while the view is still in its parent; DidHide and its event
			// come after it is removed and set to Gone.
			listener?.OnShowcaseViewHide (this);
			ShowcaseViewHide?.Invoke (this, new ShowcaseViewHideEventArgs (this));
			(Parent as ViewGroup)?.RemoveView (this);
			Visibility = ViewStates.Gone;
			listener?.OnShowcaseViewDidHide (this);
			ShowcaseViewDidHide?.Invoke (this, new ShowcaseViewDidHideEventArgs (this));
		}

		public virtual void HideButton ()
		{
			ButtonHidden = true;
		}

		public virtual void ShowButton ()
		{
			ButtonHidden = false;
		}

		public virtual void OverrideButtonClick (View.IOnClickListener p0)
		{
			ButtonClickOverride = p0;
		}

		/// <summary>
		/// The overlay's button pressed: the override's OnClick, else the overlay hides.
		/// </summary>
		public void PerformButtonClick ()
		{
			if (ButtonClickOverride != null)
				ButtonClickOverride.OnClick (this);
			else
				Hide ();
		}

		public virtual void SetTarget (ITarget p0)
		{
			Target = p0;
			// Target, title and text change what is drawn, so their setters call Invalidate; the
			// style, touch and button setters do not.
			Invalidate ();
		}

		public void SetContentTitle (string title)
		{
			ContentTitle = title;
			Invalidate ();
		}

		public void SetContentTitle (Java.Lang.ICharSequence p0)
		{
			// A null sequence gives a null title rather than an exception; SetContentText does the
			// same.
			SetContentTitle (p0?.ToString ());
		}

		public void SetContentText (string text)
		{
			ContentText = text;
			Invalidate ();
		}

		public void SetContentText (Java.Lang.ICharSequence p0)
		{
			SetContentText (p0?.ToString ());
		}

		public virtual void SetStyle (int p0)
		{
			Style = p0;
		}

		public virtual void SetBlocksTouches (bool p0)
		{
			BlocksTouches = p0;
		}

		public virtual void SetHideOnTouchOutside (bool p0)
		{
			HideOnTouchOutside = p0;
		}

		public virtual void SetButtonPosition (RelativeLayout.LayoutParams p0)
		{
			ButtonPosition = p0;
		}

		[Register ("com/github/tormelix/showcaseview/ShowcaseView$Builder", DoNotGenerateAcw=true)]
		public class Builder : Java.Lang.Object {

			/// <summary>
			/// The overlay exists from the Builder's constructor on; each Set call writes into it
			/// at once, and Build hands back that same view.
			/// </summary>
			readonly ShowcaseView showcaseView;

			public Builder (Activity activity)
			{
				showcaseView = new ShowcaseView (activity);
			}

			public virtual Builder SetTarget (ITarget p0)
			{
				showcaseView.SetTarget (p0);
				return this;
			}

			public virtual Builder WithMaterialShowcase ()
			{
				// MaterialShowcase has an internal setter, so outside this assembly only the
				// Builder can turn it on, and nothing turns it off.
				showcaseView.MaterialShowcase = true;
				return this;
			}

			public Builder SetContentTitle (string title)
			{
				showcaseView.SetContentTitle (title);
				return this;
			}

			public Builder SetContentText (string text)
			{
				showcaseView.SetContentText (text);
				return this;
			}

			public virtual Builder SetStyle (int p0)
			{
				showcaseView.SetStyle (p0);
				return this;
			}

			/// <summary>
			/// Puts the overlay over the activity's content and shows it.
			/// </summary>
			public virtual ShowcaseView Build ()
			{
				// The overlay is added before Show, so Hide finds this decor view as the parent to
				// remove it from.
				showcaseView.Activity.DecorView.AddView (showcaseView);
				showcaseView.Show ();
				return showcaseView;
			}
		}
	}
}
