// Stand-in for Mono.Android's Android.Widget types: text, image, layout and list views with plain state; adapters
// whose GetView builds the rows; Toast recorded for the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public enum TranscriptMode
	{
		Disabled = 0,
		Normal = 1,
		AlwaysScroll = 2,
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class TextView : View
	{
		string _text = "";

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value ?? "";
				Invalidate();
			}
		}

		public ICharSequence TextFormatted
		{
			get { return new Java.Lang.String(_text); }
			set { Text = value?.ToString(); }
		}

		public void SetText(int resid)
		{
			Text = Resources.GetString(resid);
		}

		public IMovementMethod MovementMethod { get; set; }
		public virtual string Hint { get; set; }
		public virtual float TextSize { get; set; } = 14f;
		public virtual Color CurrentTextColor { get; private set; } = Color.Black;
		public virtual Typeface Typeface { get; private set; }

		public virtual void SetTextColor(Color color)
		{
			CurrentTextColor = color;
		}

		public virtual void SetTypeface(Typeface tf, TypefaceStyle style)
		{
			Typeface = Typeface.Create(tf, style);
		}

		public override string ToString() => Text;
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
			Focusable = true;
			FocusableInTouchMode = true;
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Focusable = true;
			FocusableInTouchMode = true;
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			Clickable = true;
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Bitmap ImageBitmap { get; private set; }
		public int ImageResource { get; private set; }

		public virtual void SetImageBitmap(Bitmap bm)
		{
			ImageBitmap = bm;
			ImageResource = 0;
			Invalidate();
		}

		public virtual void SetImageResource(int resId)
		{
			ImageResource = resId;
			ImageBitmap = null;
			Invalidate();
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
			Clickable = true;
		}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
		}
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual bool Indeterminate { get; set; }
	}

	public abstract class AbsSeekBar : ProgressBar
	{
		protected AbsSeekBar(Context context) : base(context)
		{
		}

		protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class RatingBar : AbsSeekBar
	{
		public RatingBar(Context context) : base(context)
		{
		}

		public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual float Rating { get; set; }
		public virtual int NumStars { get; set; } = 5;

		/// <summary>A touch sets the stars up to the finger, in whole stars, as with stepSize 1.</summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled || Width <= 0)
			{
				return false;
			}
			// Whole stars come from the touch position here, unlike Android's RatingBar, whose
			// default step size is half a star.
			Rating = System.Math.Min(NumStars, (float)System.Math.Ceiling(e.GetX() * NumStars / Width));
			return true;
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context)
		{
		}

		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int ScrollX { get; private set; }
		public int ScrollY { get; private set; }

		/// <summary>
		/// Any offset is stored as given in this stub, unlike Android's HorizontalScrollView, which
		/// clamps the scroll position to the range of its content.
		/// </summary>
		public virtual void ScrollTo(int x, int y)
		{
			ScrollX = x;
			ScrollY = y;
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context)
		{
		}

		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual Orientation Orientation { get; set; }
		public GravityFlags Gravity { get; private set; }

		public virtual void SetGravity(GravityFlags gravity)
		{
			Gravity = gravity;
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		/// <summary>Stacks the children along the orientation, each at its measured size.</summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Children are stacked from the padding corner at their measured size, and margins,
			// gravity and weight are all ignored here, unlike Android's LinearLayout, which
			// applies all of them when placing children.
			int x = PaddingLeft, y = PaddingTop;
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				if (child.Visibility == ViewStates.Gone)
				{
					continue;
				}
				child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
				if (Orientation == Orientation.Vertical)
				{
					y += child.MeasuredHeight;
				}
				else
				{
					x += child.MeasuredWidth;
				}
			}
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(int width, int height, float weight) : base(width, height)
			{
				Weight = weight;
			}

			public GravityFlags Gravity { get; set; }
			public float Weight { get; set; }
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// No relative rules exist in this stub, so children are not arranged by their
			// LayoutParams rules as Android's RelativeLayout arranges them.
			base.OnLayout(changed, l, t, r, b);
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int w, int h) : base(w, h)
			{
			}
		}
	}

	// ---- adapters and list views

	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public interface ISpinnerAdapter : IAdapter
	{
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		protected BaseAdapter()
		{
		}

		/// <summary>Raised by NotifyDataSetChanged; list views rebuild their rows on it.</summary>
		public event EventHandler DataSetChanged;

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual void NotifyDataSetChanged()
		{
			DataSetChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter()
		{
		}

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position) => ArrayAdapter.ToJavaObject(this[position]);
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly Context _context;
		readonly int _resource;
		readonly int _textViewResourceId;
		protected readonly List<object> Items;

		public ArrayAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects)
			: this(context, resource, textViewResourceId, objects.Cast<object>())
		{
		}

		protected ArrayAdapter(Context context, int resource, int textViewResourceId, IEnumerable<object> objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = textViewResourceId;
			Items = objects.ToList();
		}

		public int DropDownViewResource { get; private set; }

		public override int Count => Items.Count;
		public override Java.Lang.Object GetItem(int position) => ToJavaObject(Items[position]);
		public override long GetItemId(int position) => position;

		public virtual void SetDropDownViewResource(int resource)
		{
			DropDownViewResource = resource;
		}

		/// <summary>Inflates the row layout and puts the item's ToString() into its TextView (a bare TextView without a layout).</summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? new LayoutInflater(_context).Inflate(_resource, parent, false);
			var textView = view == null ? new TextView(_context)
				: _textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(_textViewResourceId);
			textView.Text = Items[position]?.ToString();
			return view ?? textView;
		}

		internal static Java.Lang.Object ToJavaObject(object item)
		{
			switch (item)
			{
				case null:
					return null;
				case Java.Lang.Object o:
					return o;
				case string s:
					return new Java.Lang.String(s);
				case int i:
					return i;
			}
			return new Java.Lang.String(item.ToString());
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
			: base(context, textViewResourceId, 0, objects.Cast<object>())
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
			: base(context, resource, textViewResourceId, objects.Cast<object>())
		{
		}

		public virtual int GetPosition(T item) => Items.IndexOf(item);
	}

	public abstract class AdapterView : ViewGroup
	{
		int _selection = -1;

		protected AdapterView(Context context) : base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>The adapter as IAdapter (ListView and Spinner expose it typed).</summary>
		internal abstract IAdapter RawAdapter { get; }

		public virtual Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null)
			{
				return false;
			}
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		public virtual void SetSelection(int position)
		{
			_selection = position;
		}

		public virtual int SelectedItemPosition => _selection < 0 && RawAdapter != null && RawAdapter.Count > 0 ? 0 : _selection;

		public virtual Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? GetItemAtPosition(SelectedItemPosition) : null;

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	public class ListView : AdapterView
	{
		IListAdapter _adapter;

		public ListView(Context context) : base(context)
		{
		}

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual IListAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter is BaseAdapter old)
				{
					old.DataSetChanged -= OnDataSetChanged;
				}
				_adapter = value;
				if (_adapter is BaseAdapter adapter)
				{
					adapter.DataSetChanged += OnDataSetChanged;
				}
				_rowsDirty = true;
				Invalidate();
			}
		}

		internal override IAdapter RawAdapter => _adapter;

		public virtual TranscriptMode TranscriptMode { get; set; }
		public virtual bool StackFromBottom { get; set; }

		bool _rowsDirty;

		void OnDataSetChanged(object sender, EventArgs e)
		{
			_rowsDirty = true;
			Invalidate();
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			EnsureRows();
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		internal override void DrawCore(Canvas canvas)
		{
			EnsureRows();
			base.DrawCore(canvas);
		}

		/// <summary>The rows are the adapter's GetView results, built again (at the next measure or draw) after a data change.</summary>
		public void EnsureRows()
		{
			if (!_rowsDirty)
			{
				return;
			}
			_rowsDirty = false;
			RemoveAllViews();
			if (_adapter == null)
			{
				return;
			}
			// Every item gets a row, built with a null convertView and kept as a child, unlike
			// Android's ListView, which builds rows only for the visible part and passes recycled
			// views back as convertView.
			for (int i = 0; i < _adapter.Count; i++)
			{
				var row = _adapter.GetView(i, null, this);
				if (row != null)
				{
					AddView(row);
				}
			}
		}
	}

	public class Spinner : AdapterView
	{
		public Spinner(Context context) : base(context)
		{
		}

		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual ISpinnerAdapter Adapter { get; set; }

		internal override IAdapter RawAdapter => Adapter;
	}

	public class Toast : Java.Lang.Object
	{
		Toast(Context context, string text, ToastLength duration)
		{
			Text = text;
			Duration = duration;
			View = new TextView(context) { Text = text };
		}

		public string Text { get; }
		public ToastLength Duration { get; }
		public virtual View View { get; set; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

		public virtual void Show()
		{
			// Show only adds the text to the host's list, unlike Android, which puts the toast on
			// screen for the chosen duration.
			Android.Runtime.AndroidHost.Toasts.Add(Text);
		}
	}
}
