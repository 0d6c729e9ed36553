// Stand-in for the two remote servers GeoSOLVETOR asks, which can't be reached here: the geocoding
// XML API (/maps/api/geocode/xml) and opencaching.cz's search.php with output=XML. It listens on
// loopback and answers from places.txt and caches.txt beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GeoSOLVETOR
{
    public static class Server
    {
        static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers at the prefix, e.g. "http://127.0.0.1:5080/", until the process ends.
        /// </summary>
        public static void Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                    Answer(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        static void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            XElement answer;
            if (context.Request.Url.AbsolutePath == "/maps/api/geocode/xml")
            {
                double[] at = query["address"].Split(',').Select(Number).ToArray();
                string[] place = Read("places.txt").OrderBy(p => Distance(at[0], at[1], p)).FirstOrDefault(p => Distance(at[0], at[1], p) <= 20);
                answer = new XElement("GeocodeResponse", new XElement("status", place == null ? "ZERO_RESULTS" : "OK"),
                    place == null ? null : new XElement("result", new XElement("formatted_address", place[2])));
            }
            else if (context.Request.Url.AbsolutePath == "/search.php")
            {
                double lat = (query["latNS"] == "S" ? -1 : 1) * (Number(query["lat_h"]) + Number(query["lat_min"]) / 60);
                double lon = (query["lonEW"] == "W" ? -1 : 1) * (Number(query["lon_h"]) + Number(query["lon_min"]) / 60);
                answer = new XElement("result", Read("caches.txt")
                    .Where(c => Distance(lat, lon, c) <= Number(query["distance"]))
                    .OrderBy(c => c[3], StringComparer.Ordinal)
                    .Take(int.Parse(query["count"]))
                    .Select(c => new XElement("cache", new XElement("name", c[3]), new XElement("id", c[2]),
                        new XElement("lon", Coordinate(Number(c[1]), "E", "W")), new XElement("lat", Coordinate(Number(c[0]), "N", "S")), new XElement("desc", c[4]))));
            }
            else
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.Close(Encoding.UTF8.GetBytes(answer.ToString()), false);
        }

        /// <summary>
        /// The lines of a data file beside the program, split on ';': latitude, longitude, then texts.
        /// </summary>
        static IEnumerable<string[]> Read(string file)
        {
            return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, file)).Where(line => line.Length > 0).Select(line => line.Split(';'));
        }

        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Great-circle distance in km from lat, lon to the record's position.
        /// </summary>
        static double Distance(double lat, double lon, string[] record)
        {
            double radians = Math.PI / 180, lat2 = Number(record[0]), lon2 = Number(record[1]);
            double a = Math.Pow(Math.Sin((lat2 - lat) * radians / 2), 2) + Math.Cos(lat * radians) * Math.Cos(lat2 * radians) * Math.Pow(Math.Sin((lon2 - lon) * radians / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>
        /// Degrees as opencaching writes them, e.g. "N 49° 11.652'".
        /// </summary>
        static string Coordinate(double degrees, string positive, string negative)
        {
            double minutes = Math.Round(Math.Abs(degrees) * 60, 3);
            return (degrees < 0 ? negative : positive) + " " + (int)(minutes / 60) + "° " + (minutes % 60).ToString("0.000", CultureInfo.InvariantCulture) + "'";
        }
    }
}
