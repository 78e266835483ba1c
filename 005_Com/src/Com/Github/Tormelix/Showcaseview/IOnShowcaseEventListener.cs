/*
 * Declares the managed form of a Java listener interface, so that the showcase library can call
 * back into .NET code when a showcase is shown, hidden or blocks a touch. Each member's Register
 * attribute pairs a Java method name and JNI signature with a connector on the named invoker type,
 * which the Android runtime uses to route Java calls to the managed implementation.
 */
using System;
using Android.Runtime;

namespace Com.Github.Tormelix.Showcaseview {
	[Register ("com/github/tormelix/showcaseview/OnShowcaseEventListener", "", "Com.Github.Tormelix.Showcaseview.IOnShowcaseEventListenerInvoker")]
	public interface IOnShowcaseEventListener : IJavaObject, IDisposable
	{
		[Register ("onShowcaseViewDidHide", "(Lcom/github/tormelix/showcaseview/ShowcaseView;)V", "GetOnShowcaseViewDidHide_Lcom_github_tormelix_showcaseview_ShowcaseView_Handler:Com.Github.Tormelix.Showcaseview.IOnShowcaseEventListenerInvoker, ShowView")]
		void OnShowcaseViewDidHide (Com.Github.Tormelix.Showcaseview.ShowcaseView p0);
		[Register ("onShowcaseViewHide", "(Lcom/github/tormelix/showcaseview/ShowcaseView;)V", "GetOnShowcaseViewHide_Lcom_github_tormelix_showcaseview_ShowcaseView_Handler:Com.Github.Tormelix.Showcaseview.IOnShowcaseEventListenerInvoker, ShowView")]
		void OnShowcaseViewHide (Com.Github.Tormelix.Showcaseview.ShowcaseView p0);
		[Register ("onShowcaseViewShow", "(Lcom/github/tormelix/showcaseview/ShowcaseView;)V", "GetOnShowcaseViewShow_Lcom_github_tormelix_showcaseview_ShowcaseView_Handler:Com.Github.Tormelix.Showcaseview.IOnShowcaseEventListenerInvoker, ShowView")]
		void OnShowcaseViewShow (Com.Github.Tormelix.Showcaseview.ShowcaseView p0);
		/// <summary>
		/// Unlike the other callbacks, this one receives the blocked MotionEvent rather than the
		/// ShowcaseView, and its JNI signature must stay in step with the Java method.
		/// </summary>
		[Register ("onShowcaseViewTouchBlocked", "(Landroid/view/MotionEvent;)V", "GetOnShowcaseViewTouchBlocked_Landroid_view_MotionEvent_Handler:Com.Github.Tormelix.Showcaseview.IOnShowcaseEventListenerInvoker, ShowView")]
		void OnShowcaseViewTouchBlocked (Android.Views.MotionEvent p0);
	}
}
