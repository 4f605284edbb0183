/*
 * A list of vehicle objects loaded from a DataTable, which can be searched by Id and converted to
 * and from XML bytes with optional gzip compression.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace TransportEntities
{
	public class vehicles : ArrayList
    {
        public vehicles() { }
        public vehicles(DataTable dtVehicles)
        {
            foreach (DataRow dr in dtVehicles.Rows)
            {
                Add(new vehicle(dr));
            }
        }
        /// <summary>
        /// Linear scan that returns the first vehicle with the Id, or null when none matches.
        /// </summary>
        public vehicle GetByID(Guid id)
        {
            foreach (vehicle v in this)
                if (v.Id == id)
                    return v;

            return null;
        }

         public static vehicles Deserialise(byte[] b, Boolean compressed)
        {
            if (compressed) b = GZipTest.GZipDecompress(b);

            using (MemoryStream ms = new MemoryStream(b)) 
                return (vehicles)Serialiser.Deserialize(ms);
        }
        public static byte[] Serialise(vehicles v, Boolean compressed)
        {
            byte[] b;

            using (MemoryStream ms = new MemoryStream())
            {
                Serialiser.Serialize(ms, v);
                b = ms.ToArray();
            }

            if (compressed) b = GZipTest.GZipCompress(b);

            return b;
        }
        /// <summary>
        /// Created once on first use. vehicle, charges and charge are registered so the untyped
        /// ArrayList contents can be written and read back.
        /// </summary>
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser { get { return serialiser ?? (serialiser = new XmlSerializer(typeof(vehicles), new Type[] { typeof(vehicle), typeof(charges), typeof(charge) })); } }
    }
}
