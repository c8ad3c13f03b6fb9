// Stand-in for the phone and for Xamarin.Forms' Android platform: a renderer and a device are not
// rebuilt, so the app's pages are shown as text and taps are typed commands. It starts the app as
// the Android head does (manifest, App, main page shown), queues alerts, and prints each toast,
// browser open, share, ad and rotation as it happens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SelsaVik;
using SelsaVik.Common;
using SelsaVik.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone : IDisposable
    {
        public const string Help = "commands: tap N | type N TEXT | yes | no | back | wait S | screen | quit";

        private readonly MainThread _mainThread = new MainThread();
        private readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        private Screen _screen = new Screen(null, new AlertArguments[0]);
        private App _app;

        public string LastScreen => _screen.Text;

        /// <summary>
        /// Boots the app on the calling thread, which becomes the main thread, and shows its page.
        /// </summary>
        public void Start(string baseUrl)
        {
            _mainThread.Enter();
            Device.PlatformServices = new PlatformServices(_mainThread);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            ReadManifest(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            if (baseUrl != null)
            {
                PackageConfig.RemotePackageConfigurationBaseUrl = baseUrl;
            }

            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) => _alerts.Add(alert));
            MessagingCenter.Subscribe<MainPage>(this, "rotate", page =>
                Console.WriteLine($"rotate: {(page.SelectedOrientation == 0 ? "portrait" : "landscape")}"));

            _app = new App();
            var navigationPage = (NavigationPage)_app.MainPage;
            navigationPage.Pushed += (sender, e) => Show(e.Page, navigationPage.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault());
            navigationPage.Popped += (sender, e) => Show(navigationPage.CurrentPage, e.Page);
            navigationPage.IsPlatformEnabled = true;
            Show(navigationPage.CurrentPage, null);
            Print();
        }

        /// <summary>
        /// The Android head sets these from the manifest: the app's name, package and version, and
        /// its AdMob application id.
        /// </summary>
        private static void ReadManifest(string path)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(path).Root;
            AppInfo.PackageName = (string)manifest.Attribute("package");
            AppInfo.VersionString = (string)manifest.Attribute(android + "versionName");
            AppInfo.Name = (string)manifest.Element("application").Attribute(android + "label");
            GlobalSettings.AdmobApplicationIdFromManifest = manifest.Descendants("meta-data")
                .Where(x => (string)x.Attribute(android + "name") == "com.google.android.gms.ads.APPLICATION_ID")
                .Select(x => (string)x.Attribute(android + "value"))
                .FirstOrDefault();
        }

        private static void Show(Page shown, Page hidden)
        {
            hidden?.SendDisappearing();
            shown.IsPlatformEnabled = true;
            shown.SendAppearing();
        }

        private void Print()
        {
            _mainThread.Settle(() => _alerts.Count > 0);
            _screen = new Screen(_app.MainPage.Navigation.NavigationStack.Last(), _alerts);
            Console.Write(_screen.Text);
        }

        /// <summary>
        /// Runs one command on the main thread, lets the app settle and prints the screen; false
        /// once the phone is done.
        /// </summary>
        public bool Do(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words.FirstOrDefault() ?? "";
            Console.WriteLine($"> {line.Trim()}");
            switch (command)
            {
                case "quit":
                    return false;
                case "screen":
                    break;
                case "wait" when words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    _mainThread.Pump(TimeSpan.FromSeconds(seconds));
                    break;
                case "yes":
                case "no":
                    if (!Answer(command == "yes"))
                    {
                        Console.WriteLine("no alert is open");
                    }
                    break;
                case "back":
                    if (!_app.MainPage.SendBackButtonPressed())
                    {
                        Console.WriteLine("the app is closed");
                        return false;
                    }
                    break;
                case "tap" when words.Length == 2:
                case "type" when words.Length == 3:
                    if (_alerts.Count > 0)
                    {
                        Console.WriteLine("an alert is open: answer yes or no");
                    }
                    else if (!int.TryParse(words[1], out var number) || !_screen.Numbered.TryGetValue(number, out var element))
                    {
                        Console.WriteLine($"nothing is numbered {words[1]} on the screen");
                    }
                    else if (element.AncestorsAndSelf().Any(x => !x.IsEnabled))
                    {
                        Console.WriteLine($"#{number} is disabled");
                    }
                    else if (command == "type" && element is Editor editor)
                    {
                        editor.Text = words[2];
                    }
                    else if (command == "tap" && element is Button button)
                    {
                        button.SendClicked();
                    }
                    else if (command == "tap" && element is ImageButton imageButton)
                    {
                        imageButton.SendClicked();
                    }
                    else
                    {
                        Console.WriteLine($"#{number} does not take '{command}'");
                    }
                    break;
                default:
                    Console.WriteLine(Help);
                    return true;
            }
            Print();
            return true;
        }

        /// <summary>
        /// Answers the alert shown; a one-button alert answers false whichever is typed.
        /// </summary>
        private bool Answer(bool yes)
        {
            if (_alerts.Count == 0)
            {
                return false;
            }
            var alert = _alerts[0];
            _alerts.RemoveAt(0);
            alert.SetResult(yes && alert.Accept != null);
            return true;
        }

        /// <summary>
        /// Reads commands from the input, one at a time, while the main thread keeps running the
        /// app's timers; the end of the input quits.
        /// </summary>
        public void Run(TextReader input)
        {
            var running = true;
            var reader = new System.Threading.Thread(() =>
            {
                string line;
                while (running && (line = input.ReadLine()) != null)
                {
                    using var done = new System.Threading.ManualResetEventSlim();
                    _mainThread.Post(_ => { try { running = Do(line); } finally { done.Set(); } }, null);
                    done.Wait();
                }
                _mainThread.Post(_ => running = false, null);
            }) { IsBackground = true };
            reader.Start();
            while (running)
            {
                _mainThread.RunOne(System.Threading.Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<MainPage>(this, "rotate");
        }
    }

    internal static class ElementExtensions
    {
        public static IEnumerable<VisualElement> AncestorsAndSelf(this Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual)
                {
                    yield return visual;
                }
            }
        }
    }
}
