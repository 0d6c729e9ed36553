/*
 * Starts the loopback data server once on a free port and points the app at it, then checks which
 * pins appear, in what order, what tapping them shows, and which address a position yields. The
 * data comes from the server's places and caches files.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Plugin.Geolocator.Abstractions;
using Xunit;

namespace GeoSOLVETOR
{
    public class CacheTests
    {
        /// <summary>
        /// A static initializer runs once before the first test here, so every test shares one
        /// server.
        /// </summary>
        static readonly string server = StartServer();

        static string StartServer()
        {
            // Port 0 lets the system choose a free port. The listener is stopped to release the
            // port before HttpListener binds it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server.Start("http://127.0.0.1:" + port + "/");
            return "http://127.0.0.1:" + port;
        }

        [Fact]
        public void BrnoFixPutsTheBrnoCachesOnTheMapInNameOrder()
        {
            AppTests.Start("49.19506 16.60796", server);
            Assert.Equal(49.19506, GeocoderPage.map.VisibleRegion.Center.Latitude);
            Assert.Equal(16.60796, GeocoderPage.map.VisibleRegion.Center.Longitude);
            // The server orders caches by name with ordinal comparison and writes minutes to three
            // decimals, so positions return only approximately. For example, 49.1946 becomes 49°
            // 11.676'; rounding to five decimals absorbs the difference.
            Assert.Equal(new[] { "Brněnská přehrada 49.23 16.517", "Hrad Špilberk 49.1946 16.5997", "Katedrála Petrov 49.191 16.6077", "Lužánky 49.207 16.608", "Vila Tugendhat 49.2072 16.616" },
                GeocoderPage.map.Pins.Select(pin => FormattableString.Invariant($"{pin.Label} {Math.Round(pin.Position.Latitude, 5)} {Math.Round(pin.Position.Longitude, 5)}")));
            Assert.Empty(AppTests.Alerts());
        }

        [Fact]
        public void TappingAPinShowsItsDescriptionOrTheFallback()
        {
            App app = AppTests.Start("49.19506 16.60796", server);
            Host.Run(app, "pin 2");
            Host.Run(app, "pin 5");
            // Pin 2 is the second cache in name order. Pin 5 gets the fallback text in place of a
            // description.
            Assert.Equal(new[] { "[Hrad Špilberk] Keška v parku pod hradbami.", "[Vila Tugendhat] Popis není k dispozici" }, AppTests.Alerts());
        }

        [Fact]
        public void FixFarFromEveryCacheLeavesTheMapEmptyWithoutAlert()
        {
            // Roughly 195 km north of the Brno fix, so the search returns nothing: no pins and no
            // alert.
            AppTests.Start("50.95 16.6", server);
            Assert.Empty(GeocoderPage.map.Pins);
            Assert.Empty(AppTests.Alerts());
        }

        [Fact]
        public void AddressIsTheNearestPlacesOrNone()
        {
            // Calls APICom directly, without starting the app, so the server address and position
            // are set here.
            Environment.SetEnvironmentVariable("GEOSOLVETOR_SERVER", server);
            InfoPage.position = null;
            Assert.Equal("Špilberk 210/1, 662 24 Brno, Česko", new APICom().getAddress(new Position { Latitude = 49.1947, Longitude = 16.599 }));
            // The server answers ZERO_RESULTS when no place lies within 20 km, and getAddress then
            // returns its fallback text.
            Assert.Equal("Data nebyla získána", new APICom().getAddress(new Position { Latitude = 45, Longitude = 10 }));
        }
    }
}
