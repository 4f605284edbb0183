/*
 * Stores a named point, given by longitude and latitude, and the person it belongs to. It
 * serialises to and from XML byte arrays that can be gzip-compressed. Serialise writes the XML and
 * then optionally compresses it, and Deserialise must be given the same compressed flag to reverse
 * it.
 */
using System;
using System.Data;
using System.Xml.Serialization;
namespace TransportEntities
{
    [Serializable]
    public class location
    {
        private double longitude;
        private double latitude;
        private Guid personID;
        private string description;
        private PersonType ownerType;

        public location()
        {
            this.longitude = 0.0;
            this.latitude = 0.0;
            this.personID = Guid.Empty;
            this.description = string.Empty;
            this.ownerType = PersonType.Unknown;
        }
        /// <summary>
        /// Missing columns fall back to defaults: longitude 0.0, latitude 52.0, an empty person id
        /// and an empty description. Coordinates are read through ToString and double.Parse, so
        /// they are parsed with the thread's current culture. The owner type is never read from the
        /// row and stays Unknown.
        /// </summary>
        public location(DataRow drLocation)
        {
            this.longitude = drLocation["location_longitude"] != DBNull.Value ? double.Parse(drLocation["location_longitude"].ToString()) : 0.0;
            this.latitude = drLocation["location_latitude"] != DBNull.Value ? double.Parse(drLocation["location_latitude"].ToString()) : 52.0;
            this.personID = drLocation["person_id"] != DBNull.Value ? (Guid)drLocation["person_id"] : Guid.Empty;
            this.description = drLocation["description"] != DBNull.Value ? drLocation["description"].ToString() : string.Empty;
            this.ownerType = PersonType.Unknown;
        }
        /// <summary>
        /// Each access builds a new XmlSerializer; nothing is cached here.
        /// </summary>
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                return new XmlSerializer(typeof(location));
            }
        }
        /// <summary>
        /// The bytes are gunzipped first when compressed is true, so the flag must match the one
        /// used by Serialise.
        /// </summary>
        public static location Deserialise(byte[] b,bool compressed)
        {
            System.IO.MemoryStream ms;
            if (compressed)
                ms = new System.IO.MemoryStream(GZipTest.GZipDecompress(b));
            else
                ms = new System.IO.MemoryStream(b);
            return (location)Serialiser.Deserialize(ms);
        }

        /// <summary>
        /// Writes the whole XML into memory first and then, if asked, gzips the complete buffer.
        /// </summary>
        public static byte[] Serialise(location l,bool compressed)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            Serialiser.Serialize(ms, l);
            byte[] ret;
            if (compressed) 
                ret = GZipTest.GZipCompress(ms.ToArray());
            else
                ret = ms.ToArray();
                return ret;
        }

        public PersonType OwnerType
        {
            get { return ownerType; }
            set { ownerType = value; }
        }
        /// <summary>
        /// Location Description usually Postcode.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public Guid PersonID
        {
            get { return personID; }
            set { personID = value; }
        }
        /// <summary>
        /// Usually Longitude
        /// </summary>
        public double Longitude
        {
            get { return longitude; }
            set { longitude = value; }
        }
        /// <summary>
        /// Usually Latitude.
        /// </summary>
        public double Latitude
        {
            get { return latitude; }
            set { latitude = value; }
        }
    }
}
