using Android.Graphics;

namespace XamSvg.Internals.Filters
{
	/// <summary>
	/// Gaussian blur filter. Uses BlurMaskFilter.Blur.Normal
	/// </summary>
	public class SVGFilterElementGaussianBlur : ISVGFilterElement
    {
        #region Members

		/// <summary>
		/// BlurMaskFilter instance
		/// </summary>
        private BlurMaskFilter mBlurMaskFilter;

        #endregion

        #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pStandardDeviation">X and Y standard deviation</param>
		public SVGFilterElementGaussianBlur(float pStandardDeviation)
		{
			//  Android: Normal: Increase the standard deviation by a factor of two
			var lRadius = pStandardDeviation * 2.0f;

			//  Create BlurMaskFilter
			this.mBlurMaskFilter = new BlurMaskFilter(lRadius, BlurMaskFilter.Blur.Normal);
		}

        #endregion

        #region ISVGFilterElement Members

		/// <summary>
		/// Applies the filter to the given Paint object.
		/// </summary>
        public void Apply(Paint pPaint)
        {
            //  Set BlurMaskFilter
            pPaint.SetMaskFilter(this.mBlurMaskFilter);
        }

        #endregion
    }
}
