/*
 * ArrayList of warehouse objects filled from database tables. Like the single warehouse class, it
 * has its own cached XmlSerializer and optional gzip compression.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml.Serialization;
namespace TransportEntities
{
    public class warehouses : ArrayList
    {
        public warehouses(DataTable datatable)
            : base()
        {
            foreach (DataRow dr in datatable.Rows)
                Add(new warehouse(dr));
        }

        public warehouses()
            : base()
        {
        }
        /// <summary>
        /// Table 0 gives one warehouse per row, each with a default address that carries only its
        /// id. The address rows of table 1 then replace those addresses by matching address id.
        /// Every address row must match some warehouse, or GetByAddressID throws.
        /// </summary>
        public warehouses(DataTableCollection dataTableCollection)
        {
            foreach (DataRow dr in dataTableCollection[0].Rows)
            {
                this.Add(new warehouse(dr));
            }
            foreach (DataRow dr in dataTableCollection[1].Rows)
            {
                address a = new address(dr);
                this.GetByAddressID(a.Id).Address = a;
            }
        }

        /// <summary>
        /// Linear scan that returns the first warehouse whose address id matches. When none matches
        /// it throws a plain Exception rather than returning null.
        /// </summary>
        public warehouse GetByAddressID(Guid id)
        {
            foreach (warehouse w in this)
                if (w.Address.Id == id)
                    return w;
            throw new Exception("Warehouse by id not found.");
        }
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                // Built on first use. warehouse is listed as an extra type because the ArrayList
                // holds its elements as untyped objects.
                return serialiser ?? (serialiser = new XmlSerializer(typeof(warehouses), new Type[] { typeof(warehouse) }));
            }
        }
        public static warehouses Deserialise(byte[] b, bool compressed)
        {
            System.IO.MemoryStream ms;
            if (compressed)
                ms = new System.IO.MemoryStream(GZipTest.GZipDecompress(b));
            else
                ms = new System.IO.MemoryStream(b);
            return (warehouses)Serialiser.Deserialize(ms);
        }

        public static byte[] Serialise(warehouses ws, bool compressed)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            Serialiser.Serialize(ms, ws);
            byte[] ret;
            if (compressed)
                ret = GZipTest.GZipCompress(ms.ToArray());
            else
                ret = ms.ToArray();
            return ret;
        }



    }
}
