using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.Content;
using Dating.Droid;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dating.Tests
{
    /// <summary>
    /// Each test starts from a new phone: no preferences, no activities, what it prints captured,
    /// and the web host (stubs/Server) on a free loopback port.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        protected readonly WebHost.Server server;
        protected readonly string host;

        protected PhoneTest()
        {
            Environment.SetEnvironmentVariable("ESSENTIALS_PREFERENCES", Path.Combine(Path.GetTempPath(), "dating-tests-preferences.json"));
            Environment.SetEnvironmentVariable("ESSENTIALS_CONNECTION_PROFILES", null);
            Environment.SetEnvironmentVariable("FACEBOOK_DEFERRED_APPLINK", null);
            Preferences.Clear();
            Context.Activities.Clear();
            Console.SetOut(output);
            var port = FreePort();
            server = new WebHost.Server(port);
            host = $"127.0.0.1:{port}";
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Launches MainActivity as stubs/Device does and waits for App's choice of start page, which
        /// a host that never answers delays by App's HttpClient timeout of 100 s.
        /// </summary>
        protected void Launch(params string[] extras)
        {
            var pages = Pages.Length;
            var context = new Context();
            var intent = new Intent(context, typeof(MainActivity));
            for (var i = 0; i < extras.Length; i += 2)
                intent.PutExtra(extras[i], extras[i + 1]);
            context.StartActivity(intent);
            WaitFor(() => Pages.Length == pages + 3, 110);
        }

        protected string[] Pages
        {
            get
            {
                lock (Console.Out)
                    return output.ToString().Split('\n').Where(line => line.StartsWith("PAGE")).ToArray();
            }
        }

        protected string[] Requests
        {
            get
            {
                lock (server.Lines)
                    return server.Lines.ToArray();
            }
        }

        /// <summary>The record that the web host keeps of this phone.</summary>
        protected Dictionary<string, object> Device
        {
            get
            {
                lock (server.Devices)
                    return server.Devices.GetValueOrDefault(Preferences.Get("uuid", ""), new Dictionary<string, object>());
            }
        }

        protected static ActivityBoss WebActivity => Context.Activities.OfType<ActivityBoss>().Last();

        protected static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                Thread.Sleep(20);
            }
        }

        public void Dispose() => server.Dispose();
    }
}
