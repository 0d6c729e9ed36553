/*
 * Runs the app as the console host does, with the fix and server address taken from the variables
 * GEOLOCATOR_FIX and GEOSOLVETOR_SERVER, and checks the tabs, the alerts Host recorded and what
 * "show" prints. Start resets the shared static state before each app, because pages, the alert
 * list and environment variables all outlive a single test. Parallel runs are turned off for the
 * same reason. The default server, loopback port 1, refuses connections, so requests to it fail.
 */
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GeoSOLVETOR
{
    public class AppTests
    {
        /// <summary>
        /// Starts the app as example/ does, with the given fix and server settings.
        /// </summary>
        public static App Start(string fix, string server = "http://127.0.0.1:1")
        {
            // The geolocator reads this variable at each request, so changing it later, as the
            // timer test does, changes the next fix. Null removes the variable, and every request
            // then fails.
            Environment.SetEnvironmentVariable("GEOLOCATOR_FIX", fix);
            Environment.SetEnvironmentVariable("GEOSOLVETOR_SERVER", server);
            // These statics survive from one App to the next; clearing them keeps an earlier
            // test's fix and pins out of this one.
            InfoPage.position = null;
            GeocoderPage.map.Pins.Clear();
            lock (Host.Alerts)
                Host.Alerts.Clear();
            return Host.Start();
        }

        /// <summary>
        /// Copies the list under the same lock Host takes, so alerts that timer threads add can't
        /// change it while it is read.
        /// </summary>
        public static string[] Alerts()
        {
            lock (Host.Alerts)
                return Host.Alerts.ToArray();
        }

        [Fact]
        public void OpensWithMapAndInfoTabs()
        {
            var tabs = ((TabbedPage)Start("49.19506 16.60796").MainPage).Children;
            Assert.Equal(new[] { "Map", "Info" }, tabs.Select(page => page.Title));
            Assert.IsType<GeocoderPage>(tabs[0]);
            Assert.IsType<InfoPage>(tabs[1]);
        }

        [Fact]
        public void WhereAmIShowsThePositionOrAnError()
        {
            // Without a fix, the click ends in an error alert; with one, the alert shows
            // latitude/longitude.
            App app = Start(null);
            Host.Run(app, "click");
            Assert.StartsWith("[Error Message] ", Alerts().Last());

            app = Start("49.19506 16.60796");
            Host.Run(app, "click");
            Assert.Equal("[Naše adresa je] 49.19506/16.60796", Alerts().Last());
        }

        [Fact]
        public void MapTabReportsAMissingFixAndARefusedRequestAndGoesOn()
        {
            App app = Start(null);
            // Starting the app alone raises exactly one alert. With a fix but a refused server,
            // the map is still centred on the fix with a 0.01 degree span.
            Assert.StartsWith("[Message Received] ", Assert.Single(Alerts()));

            app = Start("49.19506 16.60796");
            Assert.StartsWith("[Error Messagee] ", Assert.Single(Alerts()));
            Assert.Contains("region 49.19506 16.60796, span 0.01 0.01", Host.Run(app, "show"));
        }

        [Fact]
        public void InfoRefreshesTheFixEveryFifteenSeconds()
        {
            App app = Start(null);
            // Sixteen seconds covers one 15-second timer tick. After the fix changes, the next
            // tick must fill the Info labels with the new time, latitude, longitude and speed.
            Thread.Sleep(16000);
            Assert.Contains(Alerts(), alert => alert.StartsWith("[Error Message] "));

            Environment.SetEnvironmentVariable("GEOLOCATOR_FIX", "50.08 14.42 2.5");
            Thread.Sleep(16000);
            string info = Host.Run(app, "show").Split("== Info")[1];
            Assert.Matches(@"^\s+Timestamp:\n.*\d\d:\d\d:\d\d.*\nLatitude:\n50.08\nLongitude:\n14.42\nSpeed:\n2.5\n$", info.Replace("\r", ""));
        }
    }
}
