/*
 * Binds a Java drawing interface that renders a showcase highlight into a Bitmap, erases it, and
 * draws the Bitmap onto a Canvas. Every call crosses JNI using the signature in its Register
 * attribute, so changing a member's Java name or parameter types breaks the mapping at runtime
 * rather than at compile time.
 */
using System;
using Android.Runtime;

namespace Com.Github.Tormelix.Showcaseview {
	[Register ("com/github/tormelix/showcaseview/ShowcaseDrawer", "", "Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker")]
	public interface IShowcaseDrawer : IJavaObject, IDisposable
	{
		/// <summary>
		/// The signature (Landroid/graphics/Bitmap;FFF)V means a Bitmap followed by three Java
		/// floats with no return value, and the order of the floats is fixed by the Java method.
		/// </summary>
		[Register ("drawShowcase", "(Landroid/graphics/Bitmap;FFF)V", "GetDrawShowcase_Landroid_graphics_Bitmap_FFFHandler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
		void DrawShowcase (Android.Graphics.Bitmap p0, float p1, float p2, float p3);

		[Register ("drawToCanvas", "(Landroid/graphics/Canvas;Landroid/graphics/Bitmap;)V", "GetDrawToCanvas_Landroid_graphics_Canvas_Landroid_graphics_Bitmap_Handler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
		void DrawToCanvas (Android.Graphics.Canvas p0, Android.Graphics.Bitmap p1);

		[Register ("erase", "(Landroid/graphics/Bitmap;)V", "GetErase_Landroid_graphics_Bitmap_Handler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
		void Erase (Android.Graphics.Bitmap p0);

		/// <summary>
		/// Read-only properties map to Java getters through the Register attribute on the getter.
		/// This one returns a Java float (F), while the two below return ints (I).
		/// </summary>
		float BlockedRadius
		{
			[Register ("getBlockedRadius", "()F", "GetGetBlockedRadiusHandler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
			get;
		}
		int ShowcaseHeight
		{
			[Register ("getShowcaseHeight", "()I", "GetGetShowcaseHeightHandler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
			get;
		}
		int ShowcaseWidth
		{
			[Register ("getShowcaseWidth", "()I", "GetGetShowcaseWidthHandler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
			get;
		}

		[Register ("setBackgroundColour", "(I)V", "GetSetBackgroundColour_IHandler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
		void SetBackgroundColour (int p0);

		[Register ("setShowcaseColour", "(I)V", "GetSetShowcaseColour_IHandler:Com.Github.Tormelix.Showcaseview.IShowcaseDrawerInvoker, ShowView")]
		void SetShowcaseColour (int p0);
	}
}
