using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using caltarix.Device;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace caltarix.Tests
{
    /// <summary>
    /// Base of the tests: the replacement server (started once for the run, on a free port of 127.0.0.1) and a
    /// stand-in phone with its own storage, which starts the app through MainActivity as Android does.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static readonly Lazy<string> server = new Lazy<string>(StartServer);

        protected readonly string Dir = Directory.CreateTempSubdirectory("caltarix-test").FullName;
        protected Phone Phone;

        protected AppTest()
        {
            var host = server.Value;
            Environment.SetEnvironmentVariable("CALTARIX_GOOGLEAPIS", host);
            Environment.SetEnvironmentVariable("CALTARIX_FANART", host);
            Environment.SetEnvironmentVariable("CALTARIX_OFFLINE", null);
        }

        /// <summary>Starts the app; firstTime false starts it as after an earlier Entra.</summary>
        protected string Start(bool firstTime = true)
        {
            Environment.SetEnvironmentVariable("CALTARIX_STORAGE", Dir);
            if (!firstTime)
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("FIRST_TIME", true);
            Phone = new Phone { Storage = Dir, Pictures = Path.Combine(Dir, "Pictures"), Output = TextWriter.Null };
            return Phone.Start();
        }

        /// <summary>Starts the app past the tutorial and opens a tab ("tab_gioca" ...).</summary>
        protected string StartOn(string tab)
        {
            Start(false);
            Do("tap Entra");
            return Do("tap " + tab);
        }

        protected string Do(params string[] lines)
        {
            string output = "";
            foreach (var line in lines)
                output += Phone.Do(line);
            return output;
        }

        /// <summary>Runs the phone until the condition holds (on the UI thread), at most the given seconds.</summary>
        protected void Until(Func<bool> condition, double seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!Phone.OnUi(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting on the phone");
                Phone.Run(TimeSpan.FromMilliseconds(100));
            }
        }

        /// <summary>Runs the phone until its screen shows the text, at most the given seconds; returns the screen.</summary>
        protected string WaitFor(string text, double seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            string screen;
            while (!(screen = Phone.Screen()).Contains(text))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + text + " on\n" + screen);
                Phone.Run(TimeSpan.FromMilliseconds(100));
            }
            return screen;
        }

        /// <summary>The shown page, once it is a T (at most 10 s).</summary>
        protected T Shown<T>() where T : Page
        {
            for (var end = DateTime.Now.AddSeconds(10); !(Phone.Shown is T) && DateTime.Now < end;)
                Phone.Run(TimeSpan.FromMilliseconds(100));
            return Assert.IsType<T>(Phone.Shown);
        }

        /// <summary>The element of the screen with that name or text, once it shows (at most 10 s).</summary>
        protected T Named<T>(string name) where T : Element
        {
            Element found;
            for (var end = DateTime.Now.AddSeconds(10); (found = Phone.Find(name)) == null && DateTime.Now < end;)
                Phone.Run(TimeSpan.FromMilliseconds(100));
            return Assert.IsAssignableFrom<T>(found);
        }

        public void Dispose()
        {
            Phone?.Stop();
            Assert.Empty(Phone?.Crashes ?? Array.Empty<Exception>());
        }

        static string StartServer()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://127.0.0.1:" + port;
            var top = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(top, "caltarix.sln")))
                top = Path.GetDirectoryName(top.TrimEnd('/'));
            var dll = Path.Combine(top, "stubs/Server/bin/Debug/net10.0/caltarix.Server.dll");
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}") { RedirectStandardOutput = true };
            info.Environment["CALTARIX_SERVER_STORE"] = Directory.CreateTempSubdirectory("caltarix-server").FullName;
            var process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            using var client = new HttpClient();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    client.GetAsync(url + "/").Wait();
                    return url;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new InvalidOperationException("the replacement server did not start");
        }
    }
}
