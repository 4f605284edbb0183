/*
 * A list of chargeType entries loaded from a DataTable, which can be filtered by region, vehicle
 * type or delivery service and priced against stock actions or vehicle types. The filter methods
 * return new chargeTypes lists holding the same chargeType objects, so they can be chained, for
 * example GetByRegion followed by GetByService. Serialise and Deserialise round-trip the list
 * through a shared XmlSerializer, optionally gzip-compressed through GZipTest; the compressed flag
 * must match on both ends.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities
{
    [Serializable]
    public class chargeTypes : ArrayList
    {

        public chargeTypes() { }
        public chargeTypes(DataTable dtCharges)
        {
            foreach (DataRow dr in dtCharges.Rows)
            {
                Add(new chargeType(dr));
            }
        }
        
        /// <summary>
        /// Each chargeType writes its own content into a fresh charge_type element under a
        /// charge_types root. An empty list yields just the empty root element.
        /// </summary>
        public string ToXML()
        {
            XmlDocument xmlD = new XmlDocument();
            xmlD.LoadXml("<charge_types></charge_types>");
            XmlNode xmlN;

            foreach (chargeType ct in this)
            {
                xmlN = xmlD.CreateNode(XmlNodeType.Element, "charge_type", "");
                ct.UpdateXml(xmlN, xmlD);
                xmlD.DocumentElement.AppendChild(xmlN);

            }

            return xmlD.OuterXml;

        }
        /// <summary>
        /// Adds the Cost of every charge type that matches each action, so one action matching two
        /// charge types adds both, and one charge type is added once per matching action. For
        /// example, two actions that each match a 5.00 charge give 10.00, and no matches give 0.
        /// </summary>
        public decimal GetActionsCost(stockActions sas)
        {
            decimal rate = 0;

            foreach (stockAction a in sas)
                foreach (chargeType t in this)
                {
                    if (t.IsMatch(a)) rate += t.Cost;
                }

            return rate;
        }

        public chargeTypes GetByRegion(lookup l)
        {
            chargeTypes cts = new chargeTypes();
            foreach (chargeType ct in this)
                if (ct.Region.Id == l.Id) cts.Add(ct);

            return cts;

        }
        /// <summary>
        /// Guid.Empty works as a wildcard here and in GetByService: passing it returns a copy of
        /// the whole list.
        /// </summary>
        public chargeTypes GetByVehicleType(Guid id)
        {
            chargeTypes cts = new chargeTypes();
            foreach (chargeType ct in this)
                if (ct.VehicleTypeId.Id == id || id == Guid.Empty) cts.Add(ct);

            return cts;
        }
        public chargeTypes GetByService(Guid id)
        {
            chargeTypes cts = new chargeTypes();
            foreach (chargeType ct in this)
                if (ct.DeliveryService.Id == id || id == Guid.Empty) cts.Add(ct);

            return cts;
        }
        /// <summary>
        /// Returns the Cost of the first Mileage entry for the vehicle type, matching the mode
        /// against the enum name as a string. The result is 0 when there is no such entry, the same
        /// as a zero-cost charge.
        /// </summary>
        public decimal GetVehicleMileageCost(vehicleType v)
        {
            foreach (chargeType ct in this)
            {
                if (ct.VehicleTypeId.Id == v.Id && ct.Mode == DeliveryServiceChargeType.Mileage.ToString())
                    return ct.Cost;
            }

            return 0;
        }
        public decimal GetVehicleMinuteCost(vehicleType v)
        {
            foreach (chargeType ct in this)
            {
                if (ct.VehicleTypeId.Id == v.Id && ct.Mode == DeliveryServiceChargeType.Minutes.ToString())
                    return ct.Cost;
            }

            return 0;
        }
        /// <summary>
        /// Returns the entry itself rather than its cost, or null when the vehicle type has no
        /// MinMileage entry.
        /// </summary>
        public chargeType GetVehicleMinMileage(vehicleType v)
        {
            foreach (chargeType ct in this)
            {
                if (ct.VehicleTypeId.Id == v.Id && ct.Mode == DeliveryServiceChargeType.MinMileage.ToString())
                    return ct;
            }

            return null;
        }

        [XmlIgnore]
        public chargeTypes NotDeleted
        {
            get
            {
                chargeTypes cts = new chargeTypes();
                
                foreach (chargeType ct in this)
                    if (!ct.Deleted)
                        cts.Add(ct);

                return cts;
            }
        }

        public static chargeTypes Deserialise(byte[] b, Boolean compressed)
        {
            if (compressed) 
                b = GZipTest.GZipDecompress(b);

            using (MemoryStream ms = new MemoryStream(b)) 
                return (chargeTypes)Serialiser.Deserialize(ms);
        }
        public static byte[] Serialise(chargeTypes l, Boolean compressed)
        {
            byte[] b;

            using (MemoryStream ms = new MemoryStream())
            {
                Serialiser.Serialize(ms, l);
                b = ms.ToArray();
            }

            if (compressed) b = GZipTest.GZipCompress(b);

            return b;
        }
        /// <summary>
        /// Built once on first use and then reused. chargeType and charge are registered as extra
        /// types so the serializer can handle the untyped ArrayList elements.
        /// </summary>
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser { get { return serialiser ?? (serialiser = new XmlSerializer(typeof(chargeTypes), new Type[] { typeof(chargeType), typeof(charge) })); } }

    }
    public class NameOrder : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            return (new System.Collections.CaseInsensitiveComparer()).Compare(((chargeType)x).Description, ((chargeType)y).Description);
        }
    }
    public class CostOrder : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            // CaseInsensitiveComparer applies case folding only to strings, so these decimal Cost
            // values are compared numerically.
            return (new System.Collections.CaseInsensitiveComparer()).Compare(((chargeType)x).Cost, ((chargeType)y).Cost);
        }
    }
    /// <summary>
    /// Sorts address objects by FullAddress, ignoring case.
    /// </summary>
    public class addressFullAddressOrder : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            return (new System.Collections.CaseInsensitiveComparer()).Compare(((address)x).FullAddress, ((address)y).FullAddress);
        }
    }
}
