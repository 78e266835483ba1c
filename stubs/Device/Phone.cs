// Stand-in for the phone: switches it on. Each start loads the app, the Android stand-in and the device's session into
// a fresh collectible AssemblyLoadContext, so no static state of an earlier start remains; only strings cross over.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Device
{
	public sealed class Phone : IDisposable
	{
		readonly PhoneLoadContext _context;
		readonly object _session;
		readonly MethodInfo _run;
		readonly MethodInfo _close;

		Phone(string dataDirectory)
		{
			var directory = Path.GetDirectoryName(typeof(Phone).Assembly.Location);
			_context = new PhoneLoadContext(directory);
			var sessionType = _context.LoadFromAssemblyPath(typeof(Phone).Assembly.Location).GetType(typeof(Session).FullName);
			_session = Activator.CreateInstance(sessionType, dataDirectory);
			_run = sessionType.GetMethod(nameof(Session.Run));
			_close = sessionType.GetMethod(nameof(Session.Close));
			Screen = (string)sessionType.GetMethod(nameof(Session.Start)).Invoke(_session, null);
		}

		/// <summary>The screen right after the start, before any time has passed (the splash).</summary>
		public string Screen { get; private set; }

		/// <summary>Starts the app on a phone whose data folder (preferences, account store) is dataDirectory.</summary>
		public static Phone Start(string dataDirectory) => new Phone(dataDirectory);

		/// <summary>Runs one command (tap ID, key CODE, wait MS, ...) and returns the screen after it.</summary>
		public string Send(string command)
		{
			Screen = (string)_run.Invoke(_session, new object[] { command });
			return Screen;
		}

		public void Dispose()
		{
			_close.Invoke(_session, null);
			_context.Unload();
		}

		sealed class PhoneLoadContext : AssemblyLoadContext
		{
			readonly string _directory;

			public PhoneLoadContext(string directory) : base("phone", isCollectible: true)
			{
				_directory = directory;
			}

			protected override Assembly Load(AssemblyName assemblyName)
			{
				var path = Path.Combine(_directory, assemblyName.Name + ".dll");
				return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}
	}
}
