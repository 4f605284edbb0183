/*
 * Pairs one address with the charge types whose OwnerId equals that address's Id, and moves lists
 * of these pairs between DataTables, separate address and charge type collections, and XML bytes.
 * LoadTransfers builds the pairs from two tables, GetAddresses and GetChargeTypes split them back
 * apart, and SerialiseList and DeserialiseList round-trip a list through one cached XmlSerializer
 * with optional GZip compression.
 */
namespace TransportEntities
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Data;
    using System.IO;

    [Serializable]
    public class transfer:entity
    {
        private Guid _info;
        private address _address;
        private chargeTypes _chargeTypes;

        public transfer()
        {
            _address = new address();
            _chargeTypes = new chargeTypes();
        }

        /// <summary>
        /// this() first creates an empty address and charge list; the address is then replaced and
        /// only matching charge types are copied into the new list, leaving ct unchanged. _info
        /// starts as the address Id.
        /// </summary>
        public transfer(address a, chargeTypes ct)
            : this()
        {
            _address = a;
            
            _info = a.Id;
            
            foreach (chargeType c in ct)
            {
                if (c.OwnerId == a.Id)
                    _chargeTypes.Add(c);
            }
        }

        [XmlIgnore()]
        public Guid AddressId { get { return _address.Id; } }

        public applicationInfo Info
        {
            get
            {
                // The lookup key is BOOKED_ROUTE formatted with the stored id, and the same id
                // string is passed as the second argument; the setter keeps only value.Id, so a
                // null value throws.
                string strInfoID = _info.ToString();
                string strInfoField = string.Format(applicaionInfos.BOOKED_ROUTE, strInfoID);
                return cache.AppInfo.GetByValueName(strInfoField, strInfoID);
            }
            set
            {
                _info = value.Id;
                updated();
            }
        }

        public address Address
        {
            get { return _address; }
            set { _address = value; updated(); }
        }

        public string Name
        {
            get { return _address.Name; }
            set { _address.Name = value; updated(); }
        }

        public chargeTypes ChargeTypes
        {
            get { return _chargeTypes; }
            set { _chargeTypes = value; updated(); }
        }

        /// <summary>
        /// dtc[0] must hold the addresses and dtc[1] the charge types; one transfer is made per
        /// address, and a charge type whose owner matches no address ends up in none.
        /// </summary>
        public static List<transfer> LoadTransfers(DataTableCollection dtc)
        {
            List<transfer> t = new List<transfer>();

            addresses addys = new addresses(dtc[0]);
            chargeTypes cts = new chargeTypes(dtc[1]);

            foreach (address a in addys)
            {
                t.Add(new transfer(a, cts));
            }
            return t;
        }

        public static addresses GetAddresses(List<transfer> t)
        {
            addresses adds = new addresses();

            foreach (transfer trans in t)
            {
                adds.Add(trans.Address);
            }
            return adds;
        }

        public static chargeTypes GetChargeTypes(List<transfer> t)
        {
            chargeTypes ct = new chargeTypes();

            foreach (transfer trans in t)
            {
                ct.AddRange(trans.ChargeTypes);
            }
            return ct;
        }

        public static byte[] SerialiseList(List<transfer> t, bool compressed)
        {
            byte[] b = null;
            using (MemoryStream ms = new MemoryStream())
            {
                ListSerialiser.Serialize(ms, t);
                b = ms.ToArray();

                if (compressed)
                {
                    b = GZipTest.GZipCompress(b);
                }
            }
            return b;
        }

        private static XmlSerializer listSerialiser;
        public static XmlSerializer ListSerialiser
        {
            get
            {
                // Built on first use and then reused; the extra types tell XmlSerializer about the
                // address and charge classes it meets inside each transfer.
                return listSerialiser ?? (listSerialiser = new XmlSerializer(typeof(List<transfer>), new Type[] 
                    { typeof(address), typeof(chargeTypes), typeof(charge), typeof(chargeType) }));
            }
        }

        public static List<transfer> DeserialiseList(byte[] b, bool compressed)
        {
            // compressed must match the flag SerialiseList was given, otherwise the bytes are read
            // in the wrong form.
            if (compressed)
                b = GZipTest.GZipDecompress(b);

            using (MemoryStream ms = new MemoryStream(b))
            {
                return (List<transfer>)ListSerialiser.Deserialize(ms);
            }
        }
    }
}
