// Stand-in for OxyPlot.Xamarin.Android's PlotView: a view holding the (real OxyPlot.Core) PlotModel.
using OxyPlot;

namespace OxyPlot.Xamarin.Android
{
	public class PlotView : global::Android.Views.View
	{
		public PlotView(global::Android.Content.Context context) : base(context)
		{
		}

		public PlotView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PlotModel Model { get; set; }
	}
}
