// Stand-in for the phone: one switched-on phone, living inside its own load context (see Phone). It owns the UI thread,
// loads the app's resources, starts the launcher activity, delivers the user's commands and prints the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.InputMethodServices;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.Github.Tormelix.Showcaseview;
using Firebase.Iid;
using Firebase.Messaging;

namespace Device
{
	/// <summary>
	/// Runs a simulated phone on one dedicated background thread: each public call queues a job on
	/// that thread and blocks until the job returns its text, and an exception inside a job comes
	/// back as a "device error" text. Start must come first, because it creates the activity stack
	/// that Run and Close use; it loads the app's resources, posts the start of the activity marked
	/// as main launcher, and runs the host until idle. Run parses one command, posts it as work,
	/// lets virtual time advance by 5000 ms (or by the amount given to "wait"), and returns the
	/// printed screen with any crashes or command errors gathered meanwhile. Close stops the
	/// activities' timers and then ends the job queue.
	/// </summary>
	public sealed class Session
	{
		/// <summary>Virtual time a command may take at most (endless blink loops stop there).</summary>
		const long BudgetMillis = 5000;
		static readonly TimeSpan RealTimeout = TimeSpan.FromSeconds(30);

		readonly BlockingCollection<Action> _jobs = new BlockingCollection<Action>();
		readonly Thread _uiThread;
		readonly string _dataDirectory;
		readonly List<string> _crashes = new List<string>();
		readonly Assembly _app = typeof(DaldeNex.MathPad.Droid.MainActivity).Assembly;
		ActivityStack _stack;

		public Session(string dataDirectory)
		{
			_dataDirectory = dataDirectory;
			_uiThread = new Thread(() =>
			{
				foreach (var job in _jobs.GetConsumingEnumerable())
				{
					job();
				}
			}) { Name = "UI thread", IsBackground = true };
			_uiThread.Start();
		}

		/// <summary>Switches on: resources, the launcher activity; the screen before any virtual time passed (the splash).</summary>
		public string Start() => OnUiThread(() =>
		{
			AndroidHost.InstallUiThread();
			Context.DataDirectory = _dataDirectory;
			AppResources.Load(_app, null);
			AndroidHost.WebViewLoader = Browser.Load;
			_stack = new ActivityStack();
			var launcher = _app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			AndroidHost.Post(() => _stack.Start(new AndroidHost.StartedActivity { Intent = new Intent(Application.Context, launcher) }));
			AndroidHost.RunUntilIdle(AndroidHost.ClockMillis, false, RealTimeout, Crash);
			return Screen();
		});

		public string Run(string command) => OnUiThread(() =>
		{
			var words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			var until = AndroidHost.ClockMillis + BudgetMillis;
			var wait = false;
			if (words.Length > 0 && words[0] == "wait")
			{
				until = AndroidHost.ClockMillis + long.Parse(words[1]);
				wait = true;
			}
			else if (words.Length > 0 && words[0] != "screen")
			{
				AndroidHost.Post(() =>
				{
					var error = Execute(words);
					if (error != null)
					{
						_crashes.Add("? " + error);
					}
				});
			}
			AndroidHost.RunUntilIdle(until, wait, RealTimeout, Crash);
			return Screen();
		});

		public void Close()
		{
			OnUiThread(() =>
			{
				// Switching off ends the app's process: the timers of its activities stop.
				foreach (var activity in _stack.Created)
				{
					foreach (var field in activity.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(System.Timers.Timer)))
					{
						((System.Timers.Timer)field.GetValue(activity))?.Stop();
					}
				}
				AndroidHost.UninstallUiThread();
				return "";
			});
			_jobs.CompleteAdding();
		}

		string OnUiThread(Func<string> work)
		{
			var result = new TaskCompletionSource<string>();
			_jobs.Add(() =>
			{
				try
				{
					result.SetResult(work());
				}
				catch (Exception ex)
				{
					result.SetResult("device error: " + ex + "\n");
				}
			});
			return result.Task.Result;
		}

		void Crash(Exception ex)
		{
			_crashes.Add("crash: " + ex.GetType().Name + ": " + ex.Message + " at " + ex.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		}

		string Screen()
		{
			var screen = new ScreenPrinter(_stack).Print();
			foreach (var crash in _crashes)
			{
				screen += crash + "\n";
			}
			_crashes.Clear();
			return screen;
		}

		// ---- commands

		/// <summary>Delivers one command; returns an error text for a command the device does not understand.</summary>
		string Execute(string[] words)
		{
			var activity = _stack.Top;
			var argument = words.Length > 1 ? words[1] : null;
			var rest = words.Length > 2 ? words[2] : "";
			switch (words[0])
			{
				case "tap":
				{
					if (argument == "showcase")
					{
						ScreenPrinter.Descendants(activity?.DecorView).OfType<ShowcaseView>().FirstOrDefault(s => s.IsShowing)?.PerformButtonClick();
						return null;
					}
					if (argument == "notification")
					{
						var notification = AndroidHost.Notifications.LastOrDefault();
						if (notification == null)
						{
							return "no notification";
						}
						if (notification.AutoCancel)
						{
							AndroidHost.Notifications.Remove(notification);
						}
						_stack.Start(new AndroidHost.StartedActivity { From = notification.ContentIntent.Context, Intent = notification.ContentIntent.Intent });
						return null;
					}
					var view = FindView(argument);
					if (view == null)
					{
						return "no view " + argument;
					}
					view.PerformClick();
					return null;
				}
				case "type":
				{
					if (!(FindView(argument) is TextView textView))
					{
						return "no text view " + argument;
					}
					textView.RequestFocus();
					// The whole text goes in with one assignment, whereas typing on a phone enters
					// it key by key through the input method.
					textView.Text = rest;
					return null;
				}
				case "key":
				{
					var keyboard = ScreenPrinter.Descendants(activity?.DecorView).OfType<KeyboardView>().FirstOrDefault(k => k.Visibility == ViewStates.Visible);
					if (keyboard?.OnKeyboardActionListener == null)
					{
						return "no keyboard";
					}
					var code = (Keycode)int.Parse(argument);
					if (!keyboard.Keyboard.Keys.Any(k => k.Codes.Contains((int)code)))
					{
						return "no key " + argument + " on this keyboard";
					}
					keyboard.OnKeyboardActionListener.OnPress(code);
					keyboard.OnKeyboardActionListener.OnKey(code, new[] { code });
					keyboard.OnKeyboardActionListener.OnRelease(code);
					return null;
				}
				case "touch":
				{
					var view = FindView(argument);
					var xy = rest.Split(' ');
					if (view == null || xy.Length != 2)
					{
						return "usage: touch ID X Y";
					}
					float x = float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), y = float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture);
					view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
					view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
					return null;
				}
				case "item":
				{
					var view = FindView(argument);
					var position = int.Parse(rest);
					if (view is ListView list)
					{
						list.EnsureRows();
						// A row with its own click handler takes the tap, as on a phone; other rows make an item click.
						if (!list.GetChildAt(position).PerformClick())
						{
							list.PerformItemClick(list.GetChildAt(position), position, list.Adapter.GetItemId(position));
						}
						return null;
					}
					if (view is AdapterView adapterView)
					{
						adapterView.SetSelection(position);
						return null;
					}
					return "no list " + argument;
				}
				case "menu":
				{
					var id = Id(argument);
					var navigation = ScreenPrinter.Descendants(activity?.DecorView).OfType<NavigationView>().FirstOrDefault(n => n.Menu.FindItem(id) != null);
					if (navigation != null)
					{
						navigation.PerformItemSelected(id);
						return null;
					}
					var menu = new Menu();
					activity.OnCreateOptionsMenu(menu);
					activity.OnOptionsItemSelected(menu.FindItem(id) ?? new MenuItem(id));
					return null;
				}
				case "dialog":
				{
					var dialog = ScreenPrinter.OpenDialog(activity);
					if (dialog == null)
					{
						return "no dialog";
					}
					var which = argument == "positive" ? Dialog.ButtonPositive : argument == "negative" ? Dialog.ButtonNegative : Dialog.ButtonNeutral;
					dialog.ClickButton(which);
					return null;
				}
				case "back":
				{
					var dialog = ScreenPrinter.OpenDialog(activity);
					if (dialog != null)
					{
						if (dialog.Cancelable)
						{
							dialog.Cancel();
						}
						return null;
					}
					activity?.OnBackPressed();
					return null;
				}
				case "swipe":
				{
					if (!(FindView(argument) is SwipeRefreshLayout refreshLayout))
					{
						return "no refresh layout " + argument;
					}
					refreshLayout.PerformRefresh();
					return null;
				}
				case "pick":
					return Pick(words.Length > 2 ? argument + " " + rest : argument);
				case "push":
				{
					var serviceType = _app.GetTypes().First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t));
					var service = (FirebaseMessagingService)Activator.CreateInstance(serviceType);
					service.OnMessageReceived(new RemoteMessage(null, words.Length > 2 ? argument + " " + rest : argument));
					return null;
				}
				case "token":
				{
					// The messaging service gives the device a new token and tells the app's instance id service.
					FirebaseInstanceId.DeviceToken = argument;
					var serviceType = _app.GetTypes().First(t => typeof(FirebaseInstanceIdService).IsAssignableFrom(t));
					((FirebaseInstanceIdService)Activator.CreateInstance(serviceType)).OnTokenRefresh();
					return null;
				}
			}
			return "unknown command " + words[0];
		}

		/// <summary>Answers the pending gallery or camera intent with the file: the camera writes to its output, the gallery returns the file's Uri.</summary>
		string Pick(string file)
		{
			var pending = _stack.PendingPick;
			if (pending == null || !File.Exists(file))
			{
				return "nothing to pick, or no file " + file;
			}
			_stack.PendingPick = null;
			var intent = pending.Intent.Action == Intent.ActionChooser ? (Intent)pending.Intent.Extras[Intent.ExtraIntent] : pending.Intent;
			Intent result = null;
			if (intent.Extras.TryGetValue(MediaStoreOutput, out var output) && output is Android.Net.Uri outputUri)
			{
				File.Copy(file, outputUri.LocalPath, true);
			}
			else
			{
				result = new Intent();
				result.SetData(Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(file))));
			}
			((Activity)pending.From).PerformActivityResult(pending.RequestCode.Value, Result.Ok, result);
			return null;
		}

		const string MediaStoreOutput = Android.Provider.MediaStore.ExtraOutput;

		int Id(string name)
		{
			if (name == "home")
			{
				return Android.Resource.Id.Home;
			}
			return int.TryParse(name, out var number) ? number : AppResources.GetId("id", name);
		}

		/// <summary>A view by its id name: in the open dialog first, then the activity (with the drawer's header); "ID:N" is
		/// the activity's N-th shown view with that id (from 0), e.g. a row's view in a list.</summary>
		View FindView(string name)
		{
			var colon = name.IndexOf(':');
			if (colon > 0)
			{
				var nthId = Id(name.Substring(0, colon));
				return ScreenPrinter.Descendants(_stack.Top?.DecorView)
					.Where(v => v.Id == nthId && Shown(v)).ElementAtOrDefault(int.Parse(name.Substring(colon + 1)));
			}
			var id = Id(name);
			if (id == 0)
			{
				return null;
			}
			var dialogView = ScreenPrinter.OpenDialog(_stack.Top)?.View?.FindViewById(id);
			if (dialogView != null)
			{
				return dialogView;
			}
			var decor = _stack.Top?.DecorView;
			return decor?.FindViewById(id)
				?? ScreenPrinter.Descendants(decor).OfType<NavigationView>().SelectMany(n => n.HeaderViews).Select(h => h.FindViewById(id)).FirstOrDefault(v => v != null);
		}

		static bool Shown(View view)
		{
			for (; view != null; view = view.Parent as View)
			{
				if (view.Visibility != ViewStates.Visible)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>The phone's browser for WebView.LoadUrl: fetches loopback addresses only, following redirects itself.</summary>
		static class Browser
		{
			static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

			public static void Load(WebView view, WebViewClient client, string url)
			{
				AndroidHost.BeginBackgroundWork();
				Task.Run(async () =>
				{
					var address = url;
					try
					{
						for (int i = 0; i < 10; i++)
						{
							var current = address;
							AndroidHost.Post(() => client?.OnPageStarted(view, current, null));
							// A WebView on a phone loads any address, but here only loopback
							// addresses are fetched; any other address ends the loop, so the page
							// gets only its started and finished callbacks and no content.
							if (!new Uri(current).IsLoopback)
							{
								break;
							}
							using (var response = await Http.GetAsync(current))
							{
								var location = response.Headers.Location;
								if ((int)response.StatusCode / 100 != 3 || location == null)
								{
									break;
								}
								address = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(current), location).AbsoluteUri;
							}
						}
					}
					catch (Exception)
					{
						// A page that does not load still ends with OnPageFinished, as a browser's error page does.
					}
					finally
					{
						var last = address;
						AndroidHost.Post(() =>
						{
							view.Url = last;
							client?.OnPageFinished(view, last);
						});
						AndroidHost.EndBackgroundWork();
					}
				});
			}
		}
	}
}
