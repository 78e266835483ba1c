using Android.Graphics;

namespace XamSvg.Internals
{
    /// <summary>
    /// Path handler interface used when parsing SVGs.
    /// </summary>
    public interface IPathHandler
    {
        /// <summary>
        /// Draws the path.
        /// </summary>
        /// <param name="path">The path to draw.</param>
        /// <param name="paint">The paint to use.</param>
        void DrawPath(Path path, Paint paint);

        /// <summary>
        /// Draws an oval.
        /// </summary>
        /// <param name="rect">The rect parameters.</param>
        /// <param name="paint">The paint to use.</param>
        void DrawOval(RectF rect, Paint paint);

        /// <summary>
        /// Draws a circle.
        /// </summary>
        /// <param name="cx">The cx parameter.</param>
        /// <param name="cy">The cy parameter.</param>
        /// <param name="radius">The circle radius.</param>
        /// <param name="paint">The paint to use.</param>
        void DrawCircle(float cx, float cy, float radius, Paint paint);

        /// <summary>
        /// Draws a line.
        /// </summary>
        /// <param name="startX">The starting x coordinate.</param>
        /// <param name="startY">The starting y coordinate.</param>
        /// <param name="stopX">The end x coordinate.</param>
        /// <param name="stopY">The end y coordinate.</param>
        /// <param name="paint">The paint to use.</param>
        void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint);

        /// <summary>
        /// Draws a rectange.
        /// </summary>
        /// <param name="rect">The rect size and position.</param>
        /// <param name="paint">The paint to use.</param>
        void DrawRect(RectF rect, Paint paint);

        /// <summary>
        /// Draws a rounded rectangle.
        /// </summary>
        /// <param name="rect">The rect size and position.</param>
        /// <param name="rx">The corner rounding x parameter.</param>
        /// <param name="ry">The corner rounding y parameter.</param>
        /// <param name="paint">The paint to use.</param>
        void DrawRoundRect(RectF rect, float rx, float ry, Paint paint);

        /// <summary>
        /// Concats the canvasm, handled by a manipulation of the matrix.
        /// </summary>
        /// <param name="matrix">Matrix.</param>
        void Concat(Matrix matrix);

        /// <summary>
        /// Starts recording drawing primitives.
        /// </summary>
        /// <param name="width">Width of the canvas.</param>
        /// <param name="height">Height of the canvas.</param>
        void BeginRecording(int width, int height);

        /// <summary>
        /// Stops recording drawing primitives.
        /// </summary>
        void EndRecording();

        /// <summary>
        ///Add the current matrix and clip to the Canvas
        /// </summary>
        void Save();

        /// <summary>
        /// Restore the Matrix and clips of the Canvas back to the last save() state.
        /// </summary>
        void Restore();
    }
}
