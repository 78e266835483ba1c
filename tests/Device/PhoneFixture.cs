using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Device;
using MathPad.Tests.EduServer;
using Xunit;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Starts phones (stubs/Device) against the EduServer stand-in of the test run; each phone is a fresh load of the app.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public EduServerFixture Server { get; } = new EduServerFixture();

        /// <summary>
        /// A phone whose app talks to baseUrl (default: the test's server), with a data folder that
        /// a second start can reuse.
        /// </summary>
        public Phone Start(string dataDirectory, string baseUrl = null)
        {
            Environment.SetEnvironmentVariable("EDU_BASE_URL", baseUrl ?? Server.BaseUrl);
            return Phone.Start(dataDirectory);
        }

        /// <summary>
        /// A phone on a fresh data folder, past the welcome popup and the solver tour (whose last step solves 2 × 3).
        /// </summary>
        public Phone StartPastTour()
        {
            var phone = Start(NewDataDirectory());
            Send(phone, "screen", "dialog positive", "tap showcase", "key 9", "key 155", "key 10", "key 66");
            return phone;
        }

        /// <summary>
        /// Runs the commands one after another; returns the screen after the last.
        /// </summary>
        public static string Send(Phone phone, params string[] commands)
        {
            foreach (var command in commands)
            {
                phone.Send(command);
            }
            return phone.Screen;
        }

        private readonly System.Collections.Generic.List<string> _dataDirectories = new System.Collections.Generic.List<string>();

        public string NewDataDirectory()
        {
            var directory = Path.Combine(Path.GetTempPath(), "mathpad-phone-" + Guid.NewGuid().ToString("N"));
            _dataDirectories.Add(directory);
            return directory;
        }

        /// <summary>
        /// A loopback address where nothing listens.
        /// </summary>
        public static string ClosedPortUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EDU_BASE_URL", null);
            Server.Dispose();
            foreach (var directory in _dataDirectories)
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
        }
    }

    /// <summary>
    /// Phones set the process-wide EDU_BASE_URL, so their tests run alone, one after another.
    /// </summary>
    [CollectionDefinition("Device", DisableParallelization = true)]
    public class DeviceCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
