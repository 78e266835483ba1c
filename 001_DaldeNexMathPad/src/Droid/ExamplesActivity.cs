/*
 * Lists math problem examples fetched from Global.Api and returns the chosen one to the caller.
 * OnCreate shows a loading message, then DisplayExamples awaits the fetch on a worker thread and
 * binds the results through MathProblemExamplesAdapter, or shows an error text on failure. Each
 * row renders its MathML in a read-only math editor, and tapping a row sets an Ok result carrying
 * that MathML and closes the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Views;
using DaldeNex.ServiceContract;
using Android.Content;
using Android.Support.V7.App;

namespace DaldeNex.MathPad.Droid
{
	[Activity (Label = "MathStudio", Icon="@drawable/icon", NoHistory = true)]
	public class ExamplesActivity : AppCompatActivity
	{
		private ListView _listView;
		private TextView _textViewError;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.Examples);

			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowHomeEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			SetTitle(Resource.String.Examples);

			_listView = FindViewById<ListView> (Resource.Id.listView2);
			_textViewError = FindViewById<TextView>(Resource.Id.textViewError);

			// Not awaited: DisplayExamples is async void and catches its own exceptions, so
			// OnCreate returns while loading continues.
			DisplayExamples ();
		}

		public async void DisplayExamples ()
		{
			try 
			{
				_textViewError.SetText (Resource.String.LoadingMessage);
				_textViewError.Visibility = ViewStates.Visible;
				// The await resumes on the UI context, so the views below can be changed after the
				// fetch.
				var examples = await GetMathProblemExamples ();
				_textViewError.Visibility = ViewStates.Gone;
				_listView.Adapter = new MathProblemExamplesAdapter (this, examples);
			}
			catch(Exception ex) {
				Analytics.OnException ("Unable to load examples", ex);

				_textViewError.Visibility = ViewStates.Visible;
				_textViewError.SetText(Resource.String.ErrorMessage);
			}
		}

		private async Task<IEnumerable<MathProblemExampleDto>> GetMathProblemExamples ()
		{
			// Task.Run keeps the blocking API call off the UI thread.
			return await Task.Run (() => Global.Api.GetMathProblemExamples ());
		}

		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			// Back finishes the activity and still passes the key to the base handler, whose
			// result is returned.
			if (keyCode == Keycode.Back)
			{
				Finish();
			}

			return base.OnKeyDown(keyCode, e);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var itemId = item.ItemId;
			if (itemId == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}

	public class MathProblemExamplesAdapter : BaseAdapter<MathProblemExampleDto> {
		readonly MathProblemExampleDto[] _items;
		readonly Activity _context;
		/// <summary>
		/// Each item's row is built once and kept here, keyed by the item, so GetView ignores
		/// convertView and returns the same view on later calls.
		/// </summary>
		readonly Dictionary<MathProblemExampleDto, View> _views = new Dictionary<MathProblemExampleDto, View> ();

		public MathProblemExamplesAdapter (Activity context, IEnumerable<MathProblemExampleDto> items)
		{
			_context = context;
			_items = items.ToArray();
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override MathProblemExampleDto this [int position] {
			get { return _items[position]; }
		}

		public override int Count {
			get { return _items.Length; }
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var entity = _items[position];

			View view;
			if (_views.TryGetValue (entity, out view))
				return view;

			view = _context.LayoutInflater.Inflate(Resource.Layout.ExamplesItem, null);
			view.SetOnClickListener (null);
			var linearLayout = (LinearLayout)view.FindViewById (Resource.Id.linearLayout1);

			var mathEditor = new MathEditorLayout (_context, true);
			mathEditor.MathEditorView.IsReadOnly = true;
			// GetDimension returns pixels; dividing by density gives a density-independent size,
			// e.g. 36 px at density 2 becomes 18.
			var textSize = _context.Resources.GetDimension(Resource.Dimension.defaultTextSize) / _context.Resources.DisplayMetrics.Density;
			mathEditor.MathEditorView.TextSize = textSize;
			mathEditor.MathEditorView.MathTree = MathTree.ParseMathMl (entity.MathMl);
			linearLayout.AddView (mathEditor);

			_views [entity] = view;

			// The Ok result with the MathMl under "MathProblemExample" goes back to the activity
			// that started this one for a result.
			view.Click += (sender, e) => {
				try
				{
					var resultIntent = new Intent(_context, typeof(MainActivity));
					resultIntent.PutExtra("MathProblemExample", entity.MathMl);
					_context.SetResult(Result.Ok, resultIntent);
					_context.Finish();
				}
				catch(Exception ex) {
					Analytics.OnException("Unable to set result for Examples activity.", ex);
					throw;
				}
			};

			return view;
		}
	}
}
