/*
 * PathHandler acts as a drawing target that keeps only the Path objects passed to DrawPath, in
 * call order, ignoring paint and every other drawing call. PathData holds a path beside OrigPath
 * and a length, and computes its bounds lazily, recomputing after Path is replaced.
 */
using System.Collections.Generic;
using Android.Graphics;
using XamSvg.Internals;

namespace DaldeNex.MathPad.Droid
{
	internal class PathHandler : IPathHandler {
		public void DrawPath (Path path, Paint paint)
		{
			Paths.Add (path);
		}

		public void DrawOval (RectF rect, Paint paint)
		{
		}

		public void DrawCircle (float cx, float cy, float radius, Paint paint)
		{
		}

		public void DrawLine (float startX, float startY, float stopX, float stopY, Paint paint)
		{
		}

		public void DrawRect (RectF rect, Paint paint)
		{
		}

		public void DrawRoundRect (RectF rect, float rx, float ry, Paint paint)
		{
		}

		public void Concat (Matrix matrix)
		{
		}

		public void BeginRecording (int width, int height)
		{
		}

		public void Save ()
		{
		}

		public void Restore ()
		{
		}

		public void EndRecording ()
		{
		}

		public List<Path> Paths = new List<Path>();
	}

	internal class PathData {
		public Path OrigPath { get; set;}

		private Path _path;
		public Path Path {
			get {
				return _path;
			}
			// Clearing the cached bounds makes Bounds recompute for the new path.
			set {
				_rectF = null;
				_path = value;
			}
		}

		public float PathLength { get; set;}

		private RectF _rectF;
		public RectF Bounds {
			get {
				if (_rectF == null) {
					var rectF = new RectF ();
					Path.ComputeBounds (rectF, true);
					_rectF = rectF;
				}

				return _rectF;
			}
		}
	}
}
