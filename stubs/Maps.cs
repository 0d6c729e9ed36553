// Stand-in for the package Xamarin.Forms.Maps, which NuGet doesn't serve here: only the members
// GeoSOLVETOR calls. The map draws nothing; it remembers its region and holds its pins.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
    }

    public class Pin : Element
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public event EventHandler Clicked;

        // What the platform's map calls when the user taps the pin.
        public void SendTap()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Map : View
    {
        public bool IsShowingUser { get; set; }
        public MapSpan VisibleRegion { get; private set; }
        public IList<Pin> Pins { get; } = new List<Pin>();

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
