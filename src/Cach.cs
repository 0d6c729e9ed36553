/*
 * Holds one cache record built by getCachs, with a decimal-degree position, name, numeric id and
 * description, in public mutable fields.
 */
namespace GeoSOLVETOR
{
    class Cach
    {
        public double lon;
        public double lat;
        public string name;
        public int id;
        public string desc;

        public Cach(double lon, double lat, string name, int id, string desc)
        {
            this.lon = lon;
            this.lat = lat;
            this.name = name;
            this.id = id;
            this.desc = desc;
        }
        /// <summary>
        /// Gives zero coordinates and id and null texts.
        /// </summary>
        public Cach()
        {
            this.lon = 0;
            this.lat = 0;
            this.name = null;
            this.id = 0;
            this.desc = null;
        }
    }
}
