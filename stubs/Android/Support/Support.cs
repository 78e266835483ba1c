// Stand-in for the Xamarin Android Support libraries (v4, v7 AppCompat, Design): AppCompatActivity with its action bar,
// drawer and navigation views, Snackbar, FileProvider and ContextCompat as plain CLR state.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Activity
	{
	}
}

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
	}

	public class FileProvider : ContentProvider
	{
		public FileProvider()
		{
		}

		/// <summary>A content Uri naming the authority and the file's path.</summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			// This builds the Uri straight from the file's absolute path and never fails, unlike
			// the support library's FileProvider, which maps the file through the paths declared
			// for the authority and throws for a file outside them.
			return Android.Net.Uri.Parse("content://" + authority + "/" + file.AbsolutePath.TrimStart('/'));
		}
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

		public DrawerLayout(Context context) : base(context)
		{
		}

		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public bool IsDrawerOpen { get; private set; }

		public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

		/// <summary>
		/// Listeners are only kept here and never called, unlike the support library's
		/// DrawerLayout, which calls them as a drawer slides, opens and closes.
		/// </summary>
		public virtual void AddDrawerListener(IDrawerListener listener)
		{
			_listeners.Add(listener);
		}

		public virtual void OpenDrawers()
		{
			IsDrawerOpen = true;
		}

		public virtual void CloseDrawers()
		{
			var wasOpen = IsDrawerOpen;
			IsDrawerOpen = false;
			if (wasOpen)
			{
				DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(this));
			}
		}

		public class DrawerClosedEventArgs : EventArgs
		{
			public DrawerClosedEventArgs(View drawerView)
			{
				DrawerView = drawerView;
			}

			public View DrawerView { get; }
		}

		public interface IDrawerListener : IJavaObject
		{
		}
	}

	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context)
		{
		}

		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public event EventHandler Refresh;

		public virtual bool Refreshing { get; set; }
		public int[] ColorSchemeColors { get; private set; }

		public virtual void SetColorSchemeColors(params int[] colors)
		{
			ColorSchemeColors = colors;
		}

		/// <summary>The pull-to-refresh gesture: shows the spinner and raises Refresh.</summary>
		public void PerformRefresh()
		{
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}
	}
}

namespace Android.Support.V7.View
{
	public class ContextThemeWrapper : ContextWrapper
	{
		/// <summary>
		/// The theme id is only stored, unlike AppCompat's ContextThemeWrapper, which applies that
		/// theme to the wrapped context.
		/// </summary>
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
		{
			ThemeResId = themeResId;
		}

		public int ThemeResId { get; }
		public override Android.Content.Res.Resources Resources => BaseContext.Resources;
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}

namespace Android.Support.V7.App
{
	using Android.Support.V4.App;
	using Android.Support.V4.Widget;
	using Android.Support.V7.Widget;

	public abstract class ActionBar : Java.Lang.Object
	{
		public abstract void Hide();
		public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
		public abstract void SetDisplayShowHomeEnabled(bool showHome);

		public virtual void SetHomeButtonEnabled(bool enabled)
		{
		}
	}

	/// <summary>The action bar's state: shown or hidden, the home button.</summary>
	internal class PlainActionBar : ActionBar
	{
		public bool IsShowing { get; private set; } = true;
		public bool HomeAsUp { get; private set; }

		public override void Hide()
		{
			IsShowing = false;
		}

		public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			HomeAsUp = showHomeAsUp;
		}

		public override void SetDisplayShowHomeEnabled(bool showHome)
		{
		}
	}

	public class AppCompatActivity : FragmentActivity
	{
		readonly PlainActionBar _actionBar = new PlainActionBar();

		public AppCompatActivity()
		{
		}

		public Toolbar SupportToolbar { get; private set; }

		/// <summary>
		/// This only stores the toolbar, and SupportActionBar stays a separate object, unlike
		/// AppCompat, which makes the toolbar act as the activity's action bar.
		/// </summary>
		public virtual void SetSupportActionBar(Toolbar toolbar)
		{
			SupportToolbar = toolbar;
		}

		/// <summary>As in AppCompat: a window whose title feature was removed has no action bar.</summary>
		public virtual ActionBar SupportActionBar => TitleFeatureRemoved ? null : _actionBar;
	}

	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
		}

		public virtual bool DrawerIndicatorEnabled { get; set; } = true;

		/// <summary>
		/// This does nothing, unlike the real toggle, which updates its indicator to match whether
		/// the drawer is open.
		/// </summary>
		public virtual void SyncState()
		{
		}
	}

	public class AlertDialog : Dialog
	{
		public AlertDialog(Context context) : base(context)
		{
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog;

			public Builder(Context context)
			{
				_dialog = new AlertDialog(context);
			}

			public virtual Builder SetTitle(int titleId)
			{
				_dialog.DialogTitle = _dialog.Context.GetString(titleId);
				return this;
			}

			public virtual Builder SetTitle(string title)
			{
				_dialog.DialogTitle = title;
				return this;
			}

			public virtual Builder SetMessage(string message)
			{
				_dialog.Message = message;
				return this;
			}

			public virtual Builder SetView(Android.Views.View view)
			{
				_dialog.View = view;
				return this;
			}

			public virtual Builder SetCancelable(bool cancelable)
			{
				_dialog.SetCancelable(cancelable);
				return this;
			}

			public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(Dialog.ButtonPositive, _dialog.Context.GetString(textId), handler);
			}

			public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(Dialog.ButtonNegative, _dialog.Context.GetString(textId), handler);
			}

			public virtual Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(Dialog.ButtonNeutral, _dialog.Context.GetString(textId), handler);
			}

			Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.Buttons[which] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
				return this;
			}

			/// <summary>
			/// Every call returns the same dialog, unlike the real builder, which makes a new
			/// dialog on each Create.
			/// </summary>
			public virtual AlertDialog Create() => _dialog;

			public virtual AlertDialog Show()
			{
				_dialog.Show();
				return _dialog;
			}
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class CoordinatorLayout : ViewGroup
	{
		public CoordinatorLayout(Context context) : base(context)
		{
		}

		public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class FloatingActionButton : ImageButton
	{
		public FloatingActionButton(Context context) : base(context)
		{
		}

		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class NavigationView : FrameLayout
	{
		IOnNavigationItemSelectedListener _listener;

		public NavigationView(Context context) : base(context)
		{
		}

		public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>The drawer's menu; the layout reader fills it from the menu XML.</summary>
		public virtual IMenu Menu { get; } = new Menu();

		/// <summary>The header views; the layout reader adds the app:headerLayout view here.</summary>
		public List<Android.Views.View> HeaderViews { get; } = new List<Android.Views.View>();

		public int CheckedItemId { get; private set; }

		public virtual Android.Views.View GetHeaderView(int index) => index < HeaderViews.Count ? HeaderViews[index] : null;

		/// <summary>
		/// This only records the id, unlike the real NavigationView, which also marks that menu
		/// item as checked.
		/// </summary>
		public virtual void SetCheckedItem(int id)
		{
			CheckedItemId = id;
		}

		public virtual void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener)
		{
			_listener = listener;
		}

		/// <summary>A tap on a menu item, as the device delivers it.</summary>
		public bool PerformItemSelected(int id)
		{
			var item = Menu.FindItem(id);
			return item != null && _listener != null && _listener.OnNavigationItemSelected(item);
		}

		public interface IOnNavigationItemSelectedListener : IJavaObject
		{
			bool OnNavigationItemSelected(IMenuItem menuItem);
		}
	}

	public sealed class Snackbar : Java.Lang.Object
	{
		public const int LengthIndefinite = -2;
		public const int LengthShort = -1;
		public const int LengthLong = 0;

		Snackbar(Android.Views.View view, string text, int duration)
		{
			View = view;
			Text = text;
			Duration = duration;
		}

		public Android.Views.View View { get; }
		public string Text { get; }
		public int Duration { get; }
		public string ActionText { get; private set; }
		public Action<Android.Views.View> ActionHandler { get; private set; }
		public bool IsShown { get; private set; }

		/// <summary>Every snackbar that was shown, for the device to print and press.</summary>
		public static List<Snackbar> Shown { get; } = new List<Snackbar>();

		public static Snackbar Make(Android.Views.View view, int resId, int duration) => new Snackbar(view, view.Resources.GetString(resId), duration);

		public Snackbar SetAction(string text, Action<Android.Views.View> clickHandler)
		{
			ActionText = text;
			ActionHandler = clickHandler;
			return this;
		}

		/// <summary>
		/// The snackbar stays shown and listed here until Shown is cleared, unlike the real
		/// Snackbar, which hides itself after its duration.
		/// </summary>
		public void Show()
		{
			IsShown = true;
			Shown.Add(this);
		}
	}
}
