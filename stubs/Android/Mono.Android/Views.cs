// Stand-in for Mono.Android's Android.Views types: a plain view tree (ids, visibility, focus, clicks, layout params,
// measure/layout/draw passes that call the overrides), key and touch events, menus, LayoutInflater.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum FocusSearchDirection
	{
		Backward = 1,
		Forward = 2,
		Left = 17,
		Up = 33,
		Right = 66,
		Down = 130,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Top = 48,
		Bottom = 80,
		Center = 17,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
		ShiftOn = 1,
		AltOn = 2,
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
	}

	public enum ScrollbarStyles
	{
		InsideOverlay = 0,
		OutsideOverlay = 33554432,
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public enum Keycode
	{
		Unknown = 0,
		Back = 4,
		Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
		Star = 17,
		Pound = 18,
		A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36, I = 37, J = 38, K = 39, L = 40, M = 41,
		N = 42, O = 43, P = 44, Q = 45, R = 46, S = 47, T = 48, U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54,
		Comma = 55,
		Period = 56,
		Space = 62,
		Enter = 66,
		Del = 67,
		Grave = 68,
		Minus = 69,
		Equals = 70,
		LeftBracket = 71,
		RightBracket = 72,
		Backslash = 73,
		Semicolon = 74,
		Apostrophe = 75,
		Slash = 76,
		At = 77,
		Plus = 81,
		ForwardDel = 112,
		NumpadDivide = 154,
		NumpadMultiply = 155,
		NumpadSubtract = 156,
		NumpadAdd = 157,
		NumpadDot = 158,
		NumpadComma = 159,
		NumpadEnter = 160,
		NumpadEquals = 161,
		NumpadLeftParen = 162,
		NumpadRightParen = 163,
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
		/// <summary>
		/// These are fixed values: no meta keys and no repeats are ever reported, so Shift and held
		/// keys never show. Android's KeyEvent carries both.
		/// </summary>
		public MetaKeyStates Modifiers => MetaKeyStates.None;
		public int RepeatCount => 0;
		public bool IsPrintingKey => UnicodeChar > ' ';

		/// <summary>The character of the virtual key map for the key, 0 for keys that print nothing.</summary>
		public int UnicodeChar
		{
			get
			{
				var code = (int)KeyCode;
				if (code >= (int)Keycode.Num0 && code <= (int)Keycode.Num9)
				{
					return '0' + code - (int)Keycode.Num0;
				}
				if (code >= (int)Keycode.A && code <= (int)Keycode.Z)
				{
					return 'a' + code - (int)Keycode.A;
				}
				switch (KeyCode)
				{
					case Keycode.Star: case Keycode.NumpadMultiply: return '*';
					case Keycode.Pound: return '#';
					case Keycode.Comma: case Keycode.NumpadComma: return ',';
					case Keycode.Period: case Keycode.NumpadDot: return '.';
					case Keycode.Space: return ' ';
					case Keycode.Enter: case Keycode.NumpadEnter: return '\n';
					case Keycode.Minus: case Keycode.NumpadSubtract: return '-';
					case Keycode.Equals: case Keycode.NumpadEquals: return '=';
					case Keycode.LeftBracket: return '[';
					case Keycode.RightBracket: return ']';
					case Keycode.Backslash: return '\\';
					case Keycode.Semicolon: return ';';
					case Keycode.Apostrophe: return '\'';
					case Keycode.Slash: case Keycode.NumpadDivide: return '/';
					case Keycode.At: return '@';
					case Keycode.Plus: case Keycode.NumpadAdd: return '+';
					case Keycode.NumpadLeftParen: return '(';
					case Keycode.NumpadRightParen: return ')';
				}
				return 0;
			}
		}
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float _x;
		float _y;

		MotionEvent(MotionEventActions action, float x, float y)
		{
			Action = action;
			_x = x;
			_y = y;
		}

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			// downTime, eventTime and metaState are dropped here, while Android's MotionEvent
			// keeps them so they can be read back.
			return new MotionEvent(action, x, y);
		}

		public MotionEventActions Action { get; }
		public float GetX() => _x;
		public float GetY() => _y;

		public void OffsetLocation(float deltaX, float deltaY)
		{
			_x += deltaX;
			_y += deltaY;
		}
	}

	public interface IViewParent : IJavaObject
	{
		IViewParent Parent { get; }
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		IMenuItem SetTitle(int title);
		IMenuItem SetTitle(Java.Lang.ICharSequence title);
		IMenuItem SetVisible(bool visible);
		bool IsVisible { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
	}

	public static class IMenuItemExtensions
	{
		public static IMenuItem SetTitle(this IMenuItem self, string title)
		{
			return self.SetTitle(new Java.Lang.String(title));
		}
	}

	public interface IMenu : IJavaObject
	{
		IMenuItem FindItem(int id);
		IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		int Size();
		IMenuItem GetItem(int index);
	}

	/// <summary>A plain menu: items with id, title and visibility, in the order they were added.</summary>
	public class Menu : Java.Lang.Object, IMenu
	{
		readonly List<MenuItem> _items = new List<MenuItem>();

		public IMenuItem FindItem(int id) => _items.Find(i => i.ItemId == id);

		public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
		{
			// groupId and order are ignored, and items keep the order they were added in. Android
			// sorts menu items by order.
			var item = new MenuItem(itemId);
			item.SetTitle(title);
			_items.Add(item);
			return item;
		}

		public int Size() => _items.Count;
		public IMenuItem GetItem(int index) => _items[index];
	}

	public class MenuItem : Java.Lang.Object, IMenuItem
	{
		public MenuItem(int itemId)
		{
			ItemId = itemId;
		}

		public int ItemId { get; }
		public bool IsVisible { get; private set; } = true;
		public Java.Lang.ICharSequence TitleFormatted { get; private set; }

		public IMenuItem SetTitle(int title)
		{
			TitleFormatted = new Java.Lang.String(Resources.System.GetString(title));
			return this;
		}

		public IMenuItem SetTitle(Java.Lang.ICharSequence title)
		{
			TitleFormatted = title;
			return this;
		}

		public IMenuItem SetVisible(bool visible)
		{
			IsVisible = visible;
			return this;
		}
	}

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper()
		{
		}

		public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
		{
			ThemeResId = themeResId;
		}

		public int ThemeResId { get; }
		public override Resources Resources => BaseContext?.Resources ?? base.Resources;
	}

	public class LayoutInflater : Java.Lang.Object
	{
		public LayoutInflater(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		/// <summary>Placeholder until the layout XML reader exists: asks AndroidHost.LayoutInflaterHook, else null.</summary>
		public virtual View Inflate(int resource, ViewGroup root)
		{
			var view = AndroidHost.LayoutInflaterHook?.Invoke(Context, resource, root);
			if (view != null && root != null)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = AndroidHost.LayoutInflaterHook?.Invoke(Context, resource, root);
			if (view != null && root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}
	}

	public class View : Java.Lang.Object
	{
		/// <summary>The one focused view of the device (one window is shown at a time).</summary>
		static View _focused;

		ViewStates _visibility = ViewStates.Visible;
		IOnClickListener _onClickListener;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
		{
		}

		public View(IntPtr javaReference, JniHandleOwnership transfer)
		{
		}

		public Context Context { get; }
		public virtual Resources Resources => Context?.Resources ?? Resources.System;
		public virtual int Id { get; set; } = -1;
		public virtual Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }
		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

		public virtual ViewStates Visibility
		{
			get { return _visibility; }
			set
			{
				_visibility = value;
				Invalidate();
			}
		}

		public virtual bool Enabled { get; set; } = true;
		public virtual bool Clickable { get; set; }
		public virtual bool Focusable { get; set; }
		public virtual bool FocusableInTouchMode { get; set; }
		/// <summary>
		/// This is true only for the focused view itself. Android's HasFocus is also true for any
		/// ancestor that contains the focus.
		/// </summary>
		public virtual bool HasFocus => _focused == this;
		public virtual bool IsFocused => _focused == this;
		public virtual bool DrawingCacheEnabled { get; set; }
		public virtual ScrollbarStyles ScrollBarStyle { get; set; }
		/// <summary>
		/// Each view gets its own new token here. On Android, every view attached to one window
		/// returns that window's token, and a detached view returns null.
		/// </summary>
		public virtual IBinder WindowToken { get; } = new Binder();
		public virtual Animations.Animation Animation { get; private set; }
		public virtual Color BackgroundColor { get; private set; }
		public virtual int BackgroundResource { get; private set; }

		public virtual int PaddingLeft { get; private set; }
		public virtual int PaddingTop { get; private set; }
		public virtual int PaddingRight { get; private set; }
		public virtual int PaddingBottom { get; private set; }

		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public virtual int Width => Right - Left;
		public virtual int Height => Bottom - Top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }

		/// <summary>True once Invalidate was called and no draw pass has run since.</summary>
		public bool IsDirty { get; private set; } = true;

		public event EventHandler Click;

		public virtual void SetOnClickListener(IOnClickListener l)
		{
			_onClickListener = l;
			Clickable = true;
		}

		/// <summary>Raises the click as a tap does: the listener and then the Click handlers.</summary>
		public virtual bool PerformClick()
		{
			var handled = false;
			if (_onClickListener != null)
			{
				_onClickListener.OnClick(this);
				handled = true;
			}
			if (Click != null)
			{
				Click(this, EventArgs.Empty);
				handled = true;
			}
			return handled;
		}

		public View FindViewById(int id) => FindViewTraversal(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public View RootView
		{
			get
			{
				View view = this;
				while (view.Parent is View parent)
				{
					view = parent;
				}
				return view;
			}
		}

		public bool Post(Action action)
		{
			AndroidHost.Post(action, 0, this);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			AndroidHost.Post(action, delayMillis, this);
			return true;
		}

		public bool RequestFocus()
		{
			if (Visibility != ViewStates.Visible)
			{
				return false;
			}
			if (!Focusable)
			{
				// As Android's ViewGroup (FOCUS_BEFORE_DESCENDANTS): a group that takes no focus hands it to a descendant.
				var group = this as ViewGroup;
				for (int i = 0; group != null && i < group.ChildCount; i++)
				{
					if (group.GetChildAt(i).RequestFocus())
					{
						return true;
					}
				}
				return false;
			}
			var previous = _focused;
			if (previous == this)
			{
				return true;
			}
			_focused = this;
			previous?.OnFocusChanged(false, FocusSearchDirection.Down, null);
			OnFocusChanged(true, FocusSearchDirection.Down, null);
			return true;
		}

		public bool RequestFocusFromTouch() => RequestFocus();

		public virtual void ClearFocus()
		{
			if (_focused == this)
			{
				_focused = null;
				OnFocusChanged(false, FocusSearchDirection.Down, null);
			}
		}

		/// <summary>The focused view when it lies in this view's tree, else null.</summary>
		internal View FindFocus()
		{
			for (var view = _focused; view != null; view = view.Parent as View)
			{
				if (view == this)
				{
					return _focused;
				}
			}
			return null;
		}

		protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
		{
		}

		public virtual bool OnCheckIsTextEditor() => false;

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		}

		/// <summary>As Android: a clickable view (a Click handler makes it one) takes the press, and the release clicks it.</summary>
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if ((Clickable || Click != null) && Enabled)
			{
				return e.Action != MotionEventActions.Up || PerformClick();
			}
			return false;
		}

		public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

		public virtual float GetX() => Left;
		public virtual float GetY() => Top;

		public void GetLocationInWindow(int[] outLocation)
		{
			int x = 0, y = 0;
			for (var view = this; view != null; view = view.Parent as View)
			{
				x += view.Left;
				y += view.Top;
			}
			outLocation[0] = x;
			outLocation[1] = y;
		}

		// ---- measure, layout and draw passes

		public static class MeasureSpec
		{
			const int ModeMask = unchecked((int)0xC0000000);

			public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
			OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout(int l, int t, int r, int b)
		{
			var changed = l != Left || t != Top || r != Right || b != Bottom;
			Left = l;
			Top = t;
			Right = r;
			Bottom = b;
			OnLayout(changed, l, t, r, b);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
		}

		/// <summary>The draw pass: the view's own OnDraw, then (for groups) the children.</summary>
		public virtual void Draw(Canvas canvas)
		{
			// The background colour or resource stored on the view is not painted here. Android's
			// Draw fills the background before OnDraw.
			IsDirty = false;
			if (Visibility != ViewStates.Visible)
			{
				return;
			}
			DrawCore(canvas);
		}

		/// <summary>Calls the drawing override; KeyboardView routes it to its public OnDraw slot.</summary>
		internal virtual void DrawCore(Canvas canvas)
		{
			OnDraw(canvas);
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		/// <summary>
		/// This only sets IsDirty and schedules no redraw. Android draws the invalidated view on a
		/// later frame.
		/// </summary>
		public virtual void Invalidate()
		{
			IsDirty = true;
		}

		/// <summary>
		/// This method is empty, as is ForceLayout, so no new measure and layout pass is scheduled.
		/// Android marks the view and its ancestors for one.
		/// </summary>
		public virtual void RequestLayout()
		{
		}

		public virtual void ForceLayout()
		{
		}

		public virtual void SetBackgroundColor(Color color)
		{
			BackgroundColor = color;
		}

		public virtual void SetBackgroundResource(int resid)
		{
			BackgroundResource = resid;
		}

		public virtual void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		/// <summary>
		/// This only stores the animation and nothing runs it. Android plays the animation on the
		/// view.
		/// </summary>
		public virtual void StartAnimation(Animations.Animation animation)
		{
			Animation = animation;
		}

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}
	}

	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> _children = new List<View>();

		protected ViewGroup(Context context) : base(context)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		IViewParent IViewParent.Parent => Parent;

		public int ChildCount => _children.Count;

		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public virtual void AddView(View child)
		{
			AddView(child, -1);
		}

		public virtual void AddView(View child, int index)
		{
			AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
		}

		public virtual void AddView(View child, LayoutParams @params)
		{
			AddView(child, -1, @params);
		}

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			// There is no check for a child that already has a parent. Android throws
			// IllegalStateException, but here the view is re-parented and may sit in two child
			// lists.
			child.LayoutParameters = @params;
			child.Parent = this;
			if (index < 0 || index > _children.Count)
			{
				_children.Add(child);
			}
			else
			{
				_children.Insert(index, child);
			}
			RequestLayout();
			Invalidate();
		}

		public virtual void RemoveView(View view)
		{
			if (_children.Remove(view))
			{
				view.Parent = null;
			}
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in _children)
			{
				child.Parent = null;
			}
			_children.Clear();
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		View _touchTarget;

		/// <summary>
		/// As Android's ViewGroup: a press goes to the topmost visible child under it, in the child's coordinates, and the
		/// child that takes it gets the rest of the gesture; when no child takes it, the group's own OnTouchEvent runs.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// There is no OnInterceptTouchEvent step, so the group cannot take over a gesture from
			// its child as Android's ViewGroup can.
			if (e.Action == MotionEventActions.Down)
			{
				_touchTarget = null;
				for (int i = _children.Count - 1; i >= 0 && _touchTarget == null; i--)
				{
					var child = _children[i];
					if (child.Visibility == ViewStates.Visible && e.GetX() >= child.Left && e.GetX() < child.Right
						&& e.GetY() >= child.Top && e.GetY() < child.Bottom && DispatchToChild(child, e))
					{
						_touchTarget = child;
					}
				}
				if (_touchTarget != null)
				{
					return true;
				}
			}
			else if (_touchTarget != null)
			{
				var target = _touchTarget;
				if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
				{
					_touchTarget = null;
				}
				return DispatchToChild(target, e);
			}
			return OnTouchEvent(e);
		}

		static bool DispatchToChild(View child, MotionEvent e)
		{
			e.OffsetLocation(-child.Left, -child.Top);
			var handled = child.DispatchTouchEvent(e);
			e.OffsetLocation(child.Left, child.Top);
			return handled;
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
			{
				return this;
			}
			foreach (var child in _children)
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Android's ViewGroup leaves measuring children to subclasses. This default measures each
		/// child that is not gone, with AtMost the group's own size.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			foreach (var child in _children)
			{
				if (child.Visibility != ViewStates.Gone)
				{
					child.Measure(MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpecMode.AtMost),
						MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.AtMost));
				}
			}
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		/// <summary>
		/// Android's ViewGroup.OnLayout is abstract. Here each child that is not gone is placed at
		/// the group's origin with its measured size.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			foreach (var child in _children)
			{
				if (child.Visibility != ViewStates.Gone)
				{
					child.Layout(0, 0, child.MeasuredWidth, child.MeasuredHeight);
				}
			}
		}

		internal override void DrawCore(Canvas canvas)
		{
			base.DrawCore(canvas);
			foreach (var child in _children.ToArray())
			{
				// The canvas is neither translated nor clipped to the child's bounds, unlike
				// Android's dispatchDraw, so every child draws in the same coordinates as the
				// group.
				child.Draw(canvas);
			}
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public virtual void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}

namespace Android.Views.Animations
{
	using Android.Animation;

	public abstract class Animation : Java.Lang.Object
	{
		public virtual long Duration { get; set; }
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation(float fromAlpha, float toAlpha)
		{
			FromAlpha = fromAlpha;
			ToAlpha = toAlpha;
		}

		public float FromAlpha { get; }
		public float ToAlpha { get; }
	}

	public interface IInterpolator : ITimeInterpolator
	{
	}

	public class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => input;
	}
}

namespace Android.Views.InputMethods
{
	using Android.OS;

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	public sealed class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// This always answers true and hides nothing. Android returns whether the call actually
		/// hid a soft keyboard.
		/// </summary>
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
	}
}
