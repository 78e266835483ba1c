// Stand-in for Android's main looper: one UI thread that runs the queued callbacks of AndroidHost against its fake
// clock, a SynchronizationContext on it so that `await` comes back to the UI thread, and the host's notion of
// "the app is idle" (no callback due, no async void method or background fetch in flight).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Runtime
{
	/// <summary>Posts to the UI queue; counts the async void methods that have not finished.</summary>
	public sealed class UiSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state)
		{
			AndroidHost.Post(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (AndroidHost.UiThread == Thread.CurrentThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				AndroidHost.Post(() =>
				{
					try
					{
						d(state);
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
		}

		public override void OperationStarted()
		{
			AndroidHost.BeginBackgroundWork();
		}

		public override void OperationCompleted()
		{
			AndroidHost.EndBackgroundWork();
		}

		public override SynchronizationContext CreateCopy() => this;
	}

	public static partial class AndroidHost
	{
		/// <summary>Set whenever a callback is queued or background work ends; the looper waits on it.</summary>
		static readonly AutoResetEvent Wake = new AutoResetEvent(false);

		static int _backgroundWork;
		static int _baselineBusyWorkers;
		static IDisposable _httpSubscription;

		/// <summary>Something the app waits for (an async void method, a fetch) started; the looper waits for it in real time.</summary>
		public static void BeginBackgroundWork()
		{
			Interlocked.Increment(ref _backgroundWork);
		}

		public static void EndBackgroundWork()
		{
			Interlocked.Decrement(ref _backgroundWork);
			Wake.Set();
		}

		static int BusyWorkers
		{
			get
			{
				ThreadPool.GetMaxThreads(out var max, out _);
				ThreadPool.GetAvailableThreads(out var available, out _);
				return max - available;
			}
		}

		/// <summary>True while async void methods, HTTP requests or thread-pool work of the app are unfinished.</summary>
		public static bool BackgroundWorkInFlight =>
			Volatile.Read(ref _backgroundWork) > 0 || ThreadPool.PendingWorkItemCount > 0 || BusyWorkers > _baselineBusyWorkers;

		/// <summary>Makes the calling thread the UI thread: the looper's SynchronizationContext, HTTP requests counted as background work.</summary>
		public static void InstallUiThread()
		{
			UiThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
			_baselineBusyWorkers = BusyWorkers;
			_httpSubscription = DiagnosticListener.AllListeners.Subscribe(new HttpListenerObserver());
		}

		/// <summary>Ends the counting of HTTP requests (the phone is switched off).</summary>
		public static void UninstallUiThread()
		{
			_httpSubscription?.Dispose();
			_httpSubscription = null;
		}

		/// <summary>The due time of the earliest queued callback, or null.</summary>
		public static long? NextDueMillis
		{
			get
			{
				lock (_lock)
				{
					long? next = null;
					foreach (var c in _uiQueue)
					{
						if (next == null || c.DueMillis < next)
						{
							next = c.DueMillis;
						}
					}
					return next;
				}
			}
		}

		/// <summary>Runs the earliest callback that is due (first posted first among equals); false when none is due.</summary>
		public static bool RunNextDue()
		{
			QueuedCallback next = null;
			lock (_lock)
			{
				foreach (var c in _uiQueue)
				{
					if (c.DueMillis <= _clockMillis && (next == null || c.DueMillis < next.DueMillis))
					{
						next = c;
					}
				}
				if (next == null)
				{
					return false;
				}
				_uiQueue.Remove(next);
			}
			next.Action();
			return true;
		}

		/// <summary>
		/// The looper on the UI thread: runs what is due; while background work is in flight waits for it in real time
		/// (at most realTimeout); when all is quiet moves the clock to the next due callback, up to untilMillis.
		/// Exceptions of callbacks go to onError (an app crash on a phone) and the loop goes on. advanceToEnd: the clock
		/// ends at untilMillis (a wait), else at the last callback run.
		/// </summary>
		public static void RunUntilIdle(long untilMillis, bool advanceToEnd, TimeSpan realTimeout, Action<Exception> onError)
		{
			var watch = Stopwatch.StartNew();
			var sawWork = true;
			while (watch.Elapsed < realTimeout)
			{
				try
				{
					if (RunNextDue())
					{
						continue;
					}
				}
				catch (Exception ex)
				{
					onError(ex);
					continue;
				}
				if (BackgroundWorkInFlight)
				{
					sawWork = true;
					Wake.WaitOne(5);
					continue;
				}
				if (sawWork)
				{
					// What just finished may post its result a moment later (a continuation, RunOnUiThread).
					sawWork = false;
					Wake.WaitOne(20);
					continue;
				}
				var next = NextDueMillis;
				if (next == null || next > untilMillis)
				{
					break;
				}
				lock (_lock)
				{
					_clockMillis = Math.Max(_clockMillis, next.Value);
				}
			}
			if (advanceToEnd)
			{
				lock (_lock)
				{
					_clockMillis = Math.Max(_clockMillis, untilMillis);
				}
			}
		}

		/// <summary>Counts the app's HTTP requests in flight (HttpClient's diagnostic events) as background work.</summary>
		sealed class HttpListenerObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			public void OnNext(DiagnosticListener listener)
			{
				if (listener.Name == "HttpHandlerDiagnosticListener")
				{
					listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
				}
			}

			public void OnNext(KeyValuePair<string, object> value)
			{
				if (value.Key == "System.Net.Http.Request")
				{
					BeginBackgroundWork();
				}
				else if (value.Key == "System.Net.Http.Response")
				{
					EndBackgroundWork();
				}
			}

			public void OnCompleted()
			{
			}

			public void OnError(Exception error)
			{
			}
		}
	}
}
