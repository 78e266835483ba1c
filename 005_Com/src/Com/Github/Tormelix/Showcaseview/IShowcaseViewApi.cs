/*
 * Exposes the Java control surface for a showcase overlay: showing and hiding it, checking whether
 * it is visible, and setting its text, style, button layout and touch handling. Each call goes
 * through JNI to the Java peer. The connector names resolve against the ShowView assembly, so that
 * name must match the assembly the binding is built into.
 */
using System;
using Android.Runtime;

namespace Com.Github.Tormelix.Showcaseview {
	[Register ("com/github/tormelix/showcaseview/ShowcaseViewApi", "", "Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker")]
	public interface IShowcaseViewApi : IJavaObject, IDisposable
	{
		/// <summary>
		/// Bound as a property because the Java method follows the boolean isX() getter pattern,
		/// with signature ()Z.
		/// </summary>
		bool IsShowing {
			[Register ("isShowing", "()Z", "GetIsShowingHandler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
			get;
		}

		[Register ("hide", "()V", "GetHideHandler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void Hide ();

		[Register ("setBlocksTouches", "(Z)V", "GetSetBlocksTouches_ZHandler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void SetBlocksTouches (bool p0);

		[Register ("setButtonPosition", "(Landroid/widget/RelativeLayout$LayoutParams;)V", "GetSetButtonPosition_Landroid_widget_RelativeLayout_LayoutParams_Handler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void SetButtonPosition (Android.Widget.RelativeLayout.LayoutParams p0);

		/// <summary>
		/// Text setters take Java.Lang.ICharSequence, matching the Java CharSequence parameter, so
		/// a .NET string must be wrapped as a Java string before it is passed.
		/// </summary>
		[Register ("setContentText", "(Ljava/lang/CharSequence;)V", "GetSetContentText_Ljava_lang_CharSequence_Handler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void SetContentText (Java.Lang.ICharSequence p0);

		[Register ("setContentTitle", "(Ljava/lang/CharSequence;)V", "GetSetContentTitle_Ljava_lang_CharSequence_Handler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void SetContentTitle (Java.Lang.ICharSequence p0);

		[Register ("setHideOnTouchOutside", "(Z)V", "GetSetHideOnTouchOutside_ZHandler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void SetHideOnTouchOutside (bool p0);

		[Register ("setStyle", "(I)V", "GetSetStyle_IHandler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void SetStyle (int p0);

		[Register ("show", "()V", "GetShowHandler:Com.Github.Tormelix.Showcaseview.IShowcaseViewApiInvoker, ShowView")]
		void Show ();
	}
}
