using Android.Graphics;

namespace XamSvg.Internals.Filters
{
    /// <summary>
    /// For a filter chains, each filter may inherit this interface.
    /// </summary>
    public interface ISVGFilterElement
    {
        /// <summary>
        /// Apply operation on the paint.
        /// </summary>
        /// <param name="paint">The paint operating on. It's not allowed to store the instance.</param>
        void Apply(Paint paint);
    }
}
