// Stand-in for the Xamarin.Forms platform (Android or iOS) that hosts the app: platform services
// with a real timer, system resources, alerts printed as "[title] message" and answered, the app's
// pages made live, and the typed commands a user gives instead of touches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace GeoSOLVETOR
{
    /// <summary>
    /// Drives the app from the console: a typed command takes the place of a touch, and each alert
    /// is recorded and answered.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Every alert any page raises, as "[title] message", in arrival order. Timer callbacks run
        /// on thread-pool threads, so writers and readers lock the list.
        /// </summary>
        public static readonly List<string> Alerts = new List<string>();

        static Host()
        {
            // A static constructor runs before Start's first line, so the services are in place
            // before App builds any page.
            Device.PlatformServices = new Platform();
            DependencyService.Register<ISystemResourcesProvider, Resources>();
            // DisplayAlert sends its AlertArguments on this signal; the list serves as the
            // subscriber object.
            MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, alert) =>
            {
                string line = "[" + alert.Title + "] " + alert.Message;
                lock (Alerts)
                    Alerts.Add(line);
                Console.WriteLine(line);
                // Answering true completes the page's awaited DisplayAlert as if the user
                // accepted. Without it, that await never returns.
                alert.SetResult(true);
            });
        }

        public static App Start()
        {
            App app = new App();
            // Assumes MainPage is a TabbedPage; any other page makes the cast below throw. The
            // main page and each tab are marked as shown by a platform.
            app.MainPage.IsPlatformEnabled = true;
            foreach (Page page in ((TabbedPage)app.MainPage).Children)
                page.IsPlatformEnabled = true;
            return app;
        }

        /// <summary>
        /// Runs one command: "show" returns each tab's title and views, "click" presses the
        /// button, "pin N" taps pin N.
        /// </summary>
        public static string Run(App app, string command)
        {
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            StringBuilder text = new StringBuilder();
            // Every command walks all tabs and views. "click" presses every Button found, and "pin
            // N" taps the Nth pin, counted from 1, of each Map. For example, "pin 2" taps Pins[1];
            // a number out of range or not a number taps nothing.
            foreach (Page page in ((TabbedPage)app.MainPage).Children)
            {
                text.AppendLine("== " + page.Title);
                // Each tab must be a ContentPage whose Content is a StackLayout, or the casts
                // throw InvalidCastException.
                foreach (View view in ((StackLayout)((ContentPage)page).Content).Children)
                {
                    if (view is Label label)
                        text.AppendLine(label.Text);
                    else if (view is Button button)
                    {
                        text.AppendLine("[" + button.Text + "]");
                        if (command.Trim() == "click")
                            button.SendClicked();
                    }
                    else if (view is Map map)
                    {
                        // VisibleRegion stays null until MoveToRegion is called, and the region
                        // line is left out until then.
                        if (map.VisibleRegion != null)
                            text.AppendLine("region " + map.VisibleRegion.Center.Latitude + " " + map.VisibleRegion.Center.Longitude + ", span " + map.VisibleRegion.LatitudeDegrees + " " + map.VisibleRegion.LongitudeDegrees);
                        for (int i = 0; i < map.Pins.Count; i++)
                            text.AppendLine("pin " + (i + 1) + ": " + map.Pins[i].Label + " " + map.Pins[i].Position.Latitude + " " + map.Pins[i].Position.Longitude);
                        if (words.Length == 2 && words[0] == "pin" && int.TryParse(words[1], out int n) && n >= 1 && n <= map.Pins.Count)
                            map.Pins[n - 1].SendTap();
                    }
                }
            }
            // Only "show" returns the text, so Program prints nothing for the other commands.
            return command.Trim() == "show" ? text.ToString() : "";
        }

        class Resources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Platform : IPlatformServices
        {
            /// <summary>
            /// The calling thread counts as the main thread, and queued work runs at once on
            /// whatever thread queues it.
            /// </summary>
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public string RuntimePlatform => "Console";
            public void BeginInvokeOnMainThread(Action action) => action();

            /// <summary>
            /// Returns at once. The first callback comes one interval after the start and repeats
            /// while it returns true; with 15 seconds it runs at about 15, 30, 45 seconds, each
            /// time on a thread-pool thread.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Task.Run(async () =>
                {
                    do
                        await Task.Delay(interval);
                    while (callback());
                });
            }

            /// <summary>
            /// The services from here on throw NotSupportedException, so any code path that needs
            /// them fails.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}
