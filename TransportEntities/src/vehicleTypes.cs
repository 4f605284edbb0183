/*
 * An ArrayList of vehicleType objects, each carrying its own charges, filled from a vehicle type
 * table and a charge table. It can write the unsaved vehicle types and all charges as XML strings,
 * filter out deleted types, flatten the charges into one collection, look types up by id, and
 * round-trip the whole list through a cached XmlSerializer with optional GZip compression.
 */
namespace TransportEntities
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Xml.Serialization;
    using System.Xml;
    using System.IO;

    [Serializable]
    public class vehicleTypes : ArrayList
    {
        public vehicleTypes()
        {
        }

        /// <summary>
        /// dt rows become vehicle types first so the dt1 charges can find them; a charge whose
        /// VehicletypeID matches no type goes onto the new vehicleType that ById returns, which is
        /// not in this list, so that charge is not kept.
        /// </summary>
        public vehicleTypes(DataTable dt, DataTable dt1)
        {
            
            foreach (DataRow dr in dt.Rows)
            {
                vehicleType vt = new vehicleType(dr);              
                this.Add(vt);
            }

            foreach (DataRow dr in dt1.Rows)
            {
                vehicleType vt;
                charge ch = new charge(dr);
                vt = this.ById(ch.VehicletypeID);
                vt.Charges.Add(ch);
            }
        }

        public string ToXML(bool save)
        {

            XmlDocument xmlVehicleTypes = new XmlDocument();

            xmlVehicleTypes.LoadXml("<vehicle_types></vehicle_types>");
            XmlNode xmlNode = null;

            foreach (vehicleType vt in this)
            {
                // Only vehicle types whose Saved is false are written; with none, the result is
                // just the XML declaration and an empty vehicle_types root.
                if (!vt.Saved)
                {
                    xmlNode = xmlVehicleTypes.CreateNode(XmlNodeType.Element, "vehicle_type", "");
                    vt.UpdateXml(xmlNode, xmlVehicleTypes);
                    xmlVehicleTypes.DocumentElement.AppendChild(xmlNode);
                }
            }

            XmlDeclaration xmlDec = xmlVehicleTypes.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement xmlRoot = xmlVehicleTypes.DocumentElement;
            xmlVehicleTypes.InsertBefore(xmlDec, xmlRoot);

            return xmlVehicleTypes.OuterXml;
        }
        
        public string ChargesToXML()
        {
            XmlDocument xmlCharges = new XmlDocument();

            xmlCharges.LoadXml("<charges></charges>");

            XmlNode xmlNode = null;

            // Every charge of every type is written whatever its saved state, and unlike ToXML no
            // XML declaration is added.
            foreach (vehicleType vt in this)
                foreach (charge ch in vt.Charges)
                {
                    xmlNode = xmlCharges.CreateNode(XmlNodeType.Element, "charge", "");
                    ch.UpdateXml(xmlNode, xmlCharges);                    
                    xmlCharges.DocumentElement.AppendChild(xmlNode);
                }

            return xmlCharges.OuterXml;
        }

        public vehicleTypes NotDeleted()
        {
            // Builds a separate list of the types whose Deleted is false, keeping their original
            // order.
            vehicleTypes vts = new vehicleTypes();
            foreach (vehicleType vt in this)
                if (!vt.Deleted)
                    vts.Add(vt);
            return vts;
        }

        public charges GetCharges()
        {
            charges chs = new charges();
            foreach (vehicleType vt in this)
                foreach (charge charge in vt.Charges)                
                    chs.Add(charge);
            return chs;
        }

        public vehicleType ById(Guid id)
        {
            foreach (vehicleType vt in this)
                if (vt.Id == id)
                {
                    return vt;
                }
            // Never returns null: an unknown id gives a newly constructed vehicleType that is not
            // in the list, so callers must compare the returned Id to tell a miss from a hit.
            return new vehicleType();
        }

        public static vehicleTypes Deserialise(byte[] b, bool compressed)
        {
            if (compressed)
                b = GZipTest.GZipDecompress(b);

            using (MemoryStream ms = new MemoryStream(b))
            {
                return (vehicleTypes)vehicleTypes.Serialiser.Deserialize(ms);
            }
        }

        public static byte[] Serialise(vehicleTypes vts, bool compressed)
        {
            byte[] b;
            using (MemoryStream ms = new MemoryStream())
            {
                vehicleTypes.Serialiser.Serialize(ms, vts);
                b = ms.ToArray();
            }
            // Compression runs on the finished byte array after the stream is closed; Deserialise
            // must be called with the same compressed flag.
            if (compressed)
                b = GZipTest.GZipCompress(b);
            return b;
        }

        private static XmlSerializer serialiser;
        [XmlIgnore()]
        public static XmlSerializer Serialiser
        {
            get
            {
                return serialiser ?? (serialiser = new XmlSerializer(typeof(vehicleTypes),
                    new Type[] { typeof(vehicleType), typeof(charges), typeof(charge) }));
            }
        }
    }
}
