using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MarcTron.Plugin;
using Plugin.InAppBilling;
using SelsaVik.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelsaVik.Tests
{
    /// <summary>
    /// Serves stubs/server on 127.0.0.1 at a free port, with the catalogue's own address turned
    /// into this one; a test may edit a served JSON before the phone reads it.
    /// </summary>
    public class CatalogueServer
    {
        public static readonly CatalogueServer Instance = new CatalogueServer();

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        public string BaseUrl { get; }

        public Func<string, string, string> Edit { get; set; } = (path, text) => text;

        private CatalogueServer()
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "server")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            _root = Path.Combine(dir, "stubs", "server");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                var file = Path.Combine(_root, path);
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                var body = File.ReadAllBytes(file);
                if (file.EndsWith(".json"))
                {
                    body = Encoding.UTF8.GetBytes(Edit(path, File.ReadAllText(file).Replace("http://127.0.0.1:8404/", BaseUrl)));
                }
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }
    }

    /// <summary>
    /// The app started as the phone starts it, on a new phone (its own PHONE_HOME) that keeps
    /// what it prints; the app's static state is put back as a new process would have it.
    /// </summary>
    public class AppOnPhone : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public Phone.Phone Phone { get; } = new Phone.Phone();

        public string Home { get; }

        public AppOnPhone(bool offline = false, string home = null, Func<string, string, string> edit = null)
        {
            Home = home ?? Directory.CreateTempSubdirectory("phone").FullName;
            Environment.SetEnvironmentVariable("PHONE_HOME", Home);
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", offline ? "1" : null);
            CatalogueServer.Instance.Edit = edit ?? ((path, text) => text);
            ResetStatics();
            Console.SetOut(_output);
            Phone.Start(CatalogueServer.Instance.BaseUrl);
        }

        internal static void ResetStatics()
        {
            SetStatic(typeof(LocallySavedData), "FavoriteListInMemory", null);
            ((IDictionary)GetStatic(typeof(GlobalHelper), "DownloadsInProgress")).Clear();
            ((IDictionary)GetStatic(typeof(GlobalSettings), "AdCountDict")).Clear();
            RemotePackageSettings.PackageConfigurationRoot = null;
            CachableRemoteContentSettings.ContentConfigurationRoot = null;
            PackageConfig.RemotePackageConfigurationVersion = "3";
            SetStatic(typeof(CrossMTAdmob), "<Current>k__BackingField", new MTAdmob());
            SetStatic(typeof(CrossInAppBilling), "<Current>k__BackingField", new InAppBillingImplementation());
        }

        private static object GetStatic(Type type, string name) =>
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);

        private static void SetStatic(Type type, string name, object value) =>
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);

        /// <summary>
        /// Everything printed so far, emptied on each read.
        /// </summary>
        public string Printed()
        {
            var text = _output.ToString();
            _output.GetStringBuilder().Clear();
            return text;
        }

        public string Screen => Phone.LastScreen;

        public string Do(string command)
        {
            Phone.Do(command);
            return Printed();
        }

        /// <summary>
        /// Taps the element on the first screen line that holds the text: that line's number, else
        /// the nearest numbered line above it, or with next the first numbered line below it.
        /// </summary>
        public string Tap(string text, bool next = false)
        {
            var lines = Screen.Split('\n').ToList();
            var at = lines.FindIndex(x => x.Contains(text));
            var numbered = new Regex(@"^\s*#(\d+) ");
            var index = next
                ? lines.FindIndex(at + 1, x => numbered.IsMatch(x))
                : lines.FindLastIndex(at, x => numbered.IsMatch(x));
            return Do("tap " + numbered.Match(lines[index]).Groups[1].Value);
        }

        /// <summary>
        /// Types the text into the feedback editor and submits it from the settings panel.
        /// </summary>
        public string Feedback(string text)
        {
            if (!Screen.Contains("btnSetting"))
            {
                Tap("btnMenuToggle");
            }
            Tap("btnSetting");
            Tap("\"Submit Feedback\"");
            Do($"type {Regex.Match(Screen, @"#(\d+) Editor edtSubmitFeedback").Groups[1].Value} {text}");
            return Tap("\"Submit\"");
        }

        public void Dispose()
        {
            Phone.Dispose();
            Console.SetOut(_console);
        }
    }
}
