/*
 * Binds a Java interface whose single member returns an Android Point, read through JNI as the
 * Point property by way of getPoint().
 */
using System;
using Android.Runtime;

namespace Com.Github.Tormelix.Showcaseview.Targets {
	[Register ("com/github/tormelix/showcaseview/targets/Target", "", "Com.Github.Tormelix.Showcaseview.Targets.ITargetInvoker")]
	public interface ITarget : IJavaObject, IDisposable
	{
		Android.Graphics.Point Point {
			[Register ("getPoint", "()Landroid/graphics/Point;", "GetGetPointHandler:Com.Github.Tormelix.Showcaseview.Targets.ITargetInvoker, ShowView")]
			get;
		}
	}
}
