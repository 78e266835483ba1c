// Stand-in for the phone: its display. Runs a measure, layout and draw pass, then writes what the screen shows as
// plain text: the activity, the visible views in tree order, what custom views drew, the open dialog, the showcase
// overlay, toasts, snackbars, notifications and intents sent to other apps.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Graphics;
using Android.InputMethodServices;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Com.Github.Tormelix.Showcaseview;

namespace Device
{
	sealed class ScreenPrinter
	{
		const int ScreenWidth = 720;
		const int ScreenHeight = 1280;

		readonly ActivityStack _stack;
		readonly StringBuilder _out = new StringBuilder();

		public ScreenPrinter(ActivityStack stack)
		{
			_stack = stack;
		}

		/// <summary>The top activity's open dialog (a dialog lives in its activity's window, also when made with a wrapper of it).</summary>
		public static Dialog OpenDialog(Activity top) => AndroidHost.ShownDialogs.LastOrDefault(d => d.IsShowing && (Owner(d.Context) == top || !(Owner(d.Context) is Activity)));

		static Android.Content.Context Owner(Android.Content.Context context)
		{
			while (!(context is Activity) && context is Android.Content.ContextWrapper wrapper && wrapper.BaseContext != null)
			{
				context = wrapper.BaseContext;
			}
			return context;
		}

		/// <summary>The view and every view under it, in tree order.</summary>
		public static IEnumerable<View> Descendants(View root)
		{
			if (root == null)
			{
				yield break;
			}
			yield return root;
			if (root is ViewGroup group)
			{
				for (int i = 0; i < group.ChildCount; i++)
				{
					foreach (var view in Descendants(group.GetChildAt(i)))
					{
						yield return view;
					}
				}
			}
		}

		public string Print()
		{
			var activity = _stack.Top;
			if (activity == null)
			{
				_out.AppendLine("home screen (the app is closed)");
			}
			else
			{
				var title = activity.Title ?? activity.GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
				_out.AppendLine("activity: " + activity.GetType().Name + " \"" + title + "\"");
				DrawPass(activity.DecorView, ScreenWidth, ScreenHeight);
				Walk(activity.DecorView, 1);
			}
			var dialog = OpenDialog(activity);
			if (dialog != null)
			{
				_out.AppendLine("dialog:" + (dialog.DialogTitle != null ? " " + Quote(dialog.DialogTitle) : "") + (dialog.Message != null ? " " + Quote(dialog.Message) : ""));
				if (dialog.View != null)
				{
					DrawPass(dialog.View, ScreenWidth * 9 / 10, ScreenHeight / 2);
					Walk(dialog.View, 2);
				}
				_out.AppendLine("  buttons:" + string.Concat(dialog.Buttons.OrderBy(b => -b.Key).Select(b => " [" + ButtonName(b.Key) + ": " + b.Value.Key + "]")));
			}
			foreach (var toast in AndroidHost.Toasts)
			{
				_out.AppendLine("toast: " + toast);
			}
			AndroidHost.Toasts.Clear();
			foreach (var snackbar in Snackbar.Shown)
			{
				_out.AppendLine("snackbar: " + snackbar.Text + (snackbar.ActionText != null ? " [" + snackbar.ActionText + "]" : ""));
			}
			Snackbar.Shown.Clear();
			foreach (var notification in AndroidHost.Notifications)
			{
				_out.AppendLine("notification: " + notification.Title + ": " + notification.Text);
			}
			foreach (var opened in _stack.Opened)
			{
				_out.AppendLine("opened: " + opened);
			}
			_stack.Opened.Clear();
			return _out.ToString();
		}

		static string ButtonName(int which) => which == Dialog.ButtonPositive ? "positive" : which == Dialog.ButtonNegative ? "negative" : "neutral";

		static void DrawPass(View root, int width, int height)
		{
			root.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
			root.Layout(0, 0, width, height);
			root.Draw(new Canvas());
		}

		void Walk(View view, int depth)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return;
			}
			var line = Describe(view);
			if (line != null)
			{
				_out.Append(' ', depth * 2).AppendLine(line);
				depth++;
			}
			if (view is NavigationView navigation)
			{
				foreach (var header in navigation.HeaderViews.Where(h => h.Parent != navigation))
				{
					Walk(header, depth);
				}
			}
			if (view is ViewGroup group)
			{
				for (int i = 0; i < group.ChildCount; i++)
				{
					Walk(group.GetChildAt(i), depth);
				}
			}
		}

		static string Name(View view) => view.Id > 0 ? AppResources.GetName(view.Id) ?? view.Id.ToString() : null;

		static string Quote(string text) => "\"" + text + "\"";

		/// <summary>One line for a view worth showing, else null (plain layouts without text).</summary>
		static string Describe(View view)
		{
			var name = Name(view);
			var prefix = name == null ? "" : name + " ";
			switch (view)
			{
				case ShowcaseView showcase:
					return "showcase: " + Quote(showcase.ContentTitle) + " " + Quote(showcase.ContentText)
						+ (TargetName(showcase) is string target ? " target " + target : "") + (showcase.ButtonHidden ? "" : " [button]");
				case EditText edit:
					return prefix + "edit " + Quote(edit.Text) + (edit.Text.Length == 0 && !string.IsNullOrEmpty(edit.Hint) ? " hint " + Quote(edit.Hint) : "");
				case Button button:
					return prefix + "button " + Quote(button.Text) + (button.Enabled ? "" : " (disabled)");
				case TextView text:
					return text.Text.Length == 0 && name == null ? null : prefix + Quote(text.Text);
				case RatingBar rating:
					return prefix + "rating " + rating.Rating + "/" + rating.NumStars;
				case KeyboardView keyboard:
					return prefix + "keyboard " + (keyboard.Keyboard == null ? "" : AppResources.GetName(keyboard.Keyboard.XmlLayoutResId) + ":"
						+ string.Concat(keyboard.Keyboard.Keys.Select(k => " " + (k.Label ?? (k.Codes.Count > 0 ? "#" + k.Codes[0] : "?")))));
				case ListView list:
					return prefix + "list, " + (list.Adapter?.Count ?? 0) + " rows";
				case NavigationView navigation:
					var items = Enumerable.Range(0, navigation.Menu.Size()).Select(i => navigation.Menu.GetItem(i)).Where(i => i.IsVisible);
					return prefix + "menu:" + string.Concat(items.Select(i => " " + (AppResources.GetName(i.ItemId) ?? i.ItemId.ToString()) + " " + Quote(i.TitleFormatted?.ToString())));
				case Android.Gms.Ads.BaseAdView ad:
					return ad.IsLoaded ? prefix + "banner" : null;
				case ViewGroup group:
					return IsAppView(view) ? prefix + view.GetType().Name : null;
			}
			var canvas = new Canvas();
			view.Draw(canvas);
			var drawn = Drawn(canvas);
			if (drawn.Any(d => d != "□"))
			{
				return prefix + view.GetType().Name + " drew: " + string.Join(" ", drawn);
			}
			var image = (view as ImageView)?.ImageBitmap;
			var imageText = image != null ? " image " + image.Width + "x" + image.Height : "";
			if (name == null && (view as ImageView)?.ImageResource > 0)
			{
				// An image the app adds in code (a rating star), by its drawable's name.
				return view.GetType().Name + " " + AppResources.GetName(((ImageView)view).ImageResource);
			}
			return name != null && (view.Clickable || IsAppView(view) || image != null) ? prefix + view.GetType().Name + imageText : null;
		}

		/// <summary>The texts in drawing order, with a horizontal line (a fraction bar) as "—", an empty box as "□" (a caret alone is no drawing),
		/// an arc as a parenthesis and a bitmap as "ⓘ@X,Y" (its top left corner in the view).</summary>
		static List<string> Drawn(Canvas canvas)
		{
			var drawn = new List<string>();
			string lastRect = null;
			foreach (var operation in canvas.Operations)
			{
				var parts = operation.Split(' ');
				if (parts[0] == "text")
				{
					drawn.Add(operation.Substring(parts[0].Length + parts[1].Length + 2));
				}
				else if (parts[0] == "line" && parts[1].Split('-', ',') is var xy && xy.Length == 4 && xy[1] == xy[3] && xy[0] != xy[2])
				{
					drawn.Add("—");
				}
				else if (parts[0] == "rect" && operation != lastRect)
				{
					drawn.Add("□");
				}
				else if (parts[0] == "arc")
				{
					// Angles run clockwise from 3 o'clock: an arc whose middle lies left of its centre is "(".
					var middle = (float.Parse(parts[2], CultureInfo.InvariantCulture) + float.Parse(parts[3], CultureInfo.InvariantCulture) / 2) * System.Math.PI / 180;
					drawn.Add(System.Math.Cos(middle) < 0 ? "(" : ")");
				}
				else if (parts[0] == "bitmap")
				{
					drawn.Add("ⓘ@" + parts[1]);
				}
				lastRect = parts[0] == "rect" ? operation : null;
			}
			return drawn;
		}

		static bool IsAppView(View view) => !view.GetType().Namespace.StartsWith("Android", System.StringComparison.Ordinal);

		/// <summary>The id of the target view, or for a point the keyboard key under it ("key 2").</summary>
		static string TargetName(ShowcaseView showcase)
		{
			if (showcase.Target is Com.Github.Tormelix.Showcaseview.Targets.PointTarget point)
			{
				var location = new int[2];
				var keyboard = Descendants(showcase.RootView).OfType<KeyboardView>().FirstOrDefault(k => k.Visibility == ViewStates.Visible);
				keyboard?.GetLocationInWindow(location);
				var key = keyboard?.Keyboard.Keys.FirstOrDefault(k => point.Point.X - location[0] >= k.X && point.Point.X - location[0] < k.X + k.Width
					&& point.Point.Y - location[1] >= k.Y && point.Point.Y - location[1] < k.Y + k.Height);
				return key != null ? "key " + key.Label : null;
			}
			var field = typeof(Com.Github.Tormelix.Showcaseview.Targets.ViewTarget).GetField("view", BindingFlags.Instance | BindingFlags.NonPublic);
			return showcase.Target is Com.Github.Tormelix.Showcaseview.Targets.ViewTarget && field.GetValue(showcase.Target) is View target ? Name(target) : null;
		}
	}
}
