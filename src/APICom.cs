/*
 * Queries two XML web services for a position: one turns it into a formatted address, the other
 * lists caches within 100 km. Both build their request through url, so the GEOSOLVETOR_SERVER
 * setting can redirect either one, and both read the reply with a forward-only XmlReader. getCachs
 * keeps the latest lon, lat, name, id and desc texts it has read. Each new cache start tag, and
 * the end of the stream, turns those texts into a Cach. souradniceToDouble converts the
 * degree-minute coordinate text into decimal degrees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Plugin.Geolocator.Abstractions;

namespace GeoSOLVETOR
{
    class APICom
    {
        /// <summary>
        /// Returns the text of the first formatted_address element. Replace(',', '.') keeps the
        /// coordinates in dotted form when the current culture writes decimals with a comma.
        /// </summary>
        public string getAddress(Position position)
        {
            //Dotaz na lokaci
            using (XmlReader reader = XmlReader.Create(url("https://maps.googleapis.com/maps/api/geocode/xml?&address=" + position.Latitude.ToString().Replace(',', '.') + "," + position.Longitude.ToString().Replace(',', '.'))))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement() && reader.Name.Equals("formatted_address") )
                    {
                        // Read moves past the start tag to the next node, normally the element's
                        // text, whose Value is returned trimmed.
                        if (reader.Read())
                            return reader.Value.Trim();
                    }
                }
            }

            // Reached only when the response has no formatted_address element.
            return "Data nebyla získána";
        }

        public List<Cach> getCachs(Position position)
        {
            List<Cach> cachs = new List<Cach>();
            // The first cache start tag has no earlier record to flush, so it only clears this
            // flag.
            bool firstEntry = true;
            string lon = null;
            string lat = null;
            string name = null;
            string id = null;
            string desc = null;

            //převod z dec na deg, min, dec
            int latDegrees = (int)position.Latitude;
            // Conversion truncates rather than rounds, e.g. latitude 50.75 gives latDegrees 50 and
            // latMinutes 45, and seconds are dropped, so the search centre is up to one minute
            // off.
            int latMinutes = (int)((position.Latitude - latDegrees) * 60);
            int lonDegrees = (int)position.Longitude;
            int lonMinutes = (int)((position.Longitude - lonDegrees) * 60);

            // The query fixes the N and E hemisphere flags, a 100 km radius, at most 500 results
            // and sorting by name.
            using (XmlReader reader = XmlReader.Create(url("http://www.opencaching.cz/search.php?searchto=searchbydistance&showresult=1&output=XML&sort=byname&f_inactive=1&latNS=N&lat_h=" + latDegrees + "&lat_min=" + latMinutes + "&lonEW=E&lon_h=" + lonDegrees + "&lon_min=" + lonMinutes + "&distance=100&unit=km&count=500")))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "cache":
                                // Emits the fields gathered for the previous cache. They are never
                                // reset, so a cache lacking an element reuses the previous cache's
                                // value, and a non-numeric id makes Convert.ToInt32 throw out of
                                // the whole method.
                                if (!firstEntry)
                                    cachs.Add(new Cach(souradniceToDouble(lon), souradniceToDouble(lat), name, Convert.ToInt32(id), desc));
                                firstEntry = false;
                                break;

                            case "lon":
                                // As in getAddress, Read steps from the start tag onto its text
                                // node; the same pattern repeats for each field below.
                                if (reader.Read())
                                    lon = reader.Value.Trim();
                                break;

                            case "lat":
                                if (reader.Read())
                                    lat = reader.Value.Trim();
                                break;

                            case "name":
                                if (reader.Read())
                                    name = reader.Value.Trim();
                                break;
                            case "id":
                                if (reader.Read())
                                    id = reader.Value.Trim();
                                break;
                            case "desc":
                                if (reader.Read())
                                    desc = reader.Value.Trim();
                                break;
                        }

                    }
                }
            }
            // Flushes the last record, since no later cache element closes it; with zero caches
            // there is none.
            if (!firstEntry)
                cachs.Add(new Cach(souradniceToDouble(lon), souradniceToDouble(lat), name, Convert.ToInt32(id), desc));
            return cachs;
        }
        /// <summary>
        /// The setting GEOSOLVETOR_SERVER, when set, replaces the scheme and host of the address.
        /// </summary>
        private static string url(string address)
        {
            string server = Environment.GetEnvironmentVariable("GEOSOLVETOR_SERVER");
            return String.IsNullOrEmpty(server) ? address : server.TrimEnd('/') + new Uri(address).PathAndQuery;
        }

        /// <summary>
        /// The degrees are the second space-separated token before the degree sign, and the minutes
        /// are the text after it with apostrophes removed. For example, N 50° 30.000' gives 50 +
        /// 30/60 = 50.5.
        /// </summary>
        private double souradniceToDouble(string souradnice)
        {
            String[] parts = souradnice.Split('°');
            double stupne = Convert.ToDouble(parts[0].Split(' ')[1]);
            parts[1] = parts[1].Replace('\'', ' ');
            parts[1] = parts[1].Trim();

            double minuty = Convert.ToDouble(parts[1], CultureInfo.InvariantCulture);
            return stupne + (minuty / 60);
        }

       

      
    }
}
