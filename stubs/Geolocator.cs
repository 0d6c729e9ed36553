// Stand-in for the package Xam.Plugin.Geolocator (3.x), which NuGet doesn't serve here: a GPS
// device that reads its fix from the setting GEOLOCATOR_FIX ("lat lon" or "lat lon speed", '.'
// decimals) at each request; unset or unreadable, the request fails as a locator without a fix does.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Gps();

        class Gps : IGeolocator
        {
            public double DesiredAccuracy { get; set; }

            public Task<Position> GetPositionAsync(int timeoutMilliseconds)
            {
                string[] fix = (Environment.GetEnvironmentVariable("GEOLOCATOR_FIX") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double[] values = new double[3];
                bool read = fix.Length == 2 || fix.Length == 3;
                for (int i = 0; i < fix.Length && read; i++)
                    read = double.TryParse(fix[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
                if (!read)
                    return Task.FromException<Position>(new TimeoutException("No position fix within " + timeoutMilliseconds + " ms."));
                return Task.FromResult(new Position { Timestamp = DateTimeOffset.Now, Latitude = values[0], Longitude = values[1], Speed = values[2] });
            }
        }
    }
}
