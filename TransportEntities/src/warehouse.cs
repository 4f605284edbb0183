/*
 * Models a warehouse with its address, storage locations, job summaries and charge types. It is
 * built either from database rows or as a new object, and round-trips through XmlSerializer with
 * optional gzip. The default constructor creates every child, so the other constructors only
 * replace the parts their data supplies. Changed combines the warehouse's own saved state with the
 * state of its address and locations.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for warehouse.
	/// </summary>
	[Serializable]
	public class warehouse:entity 	{
		warehouseLocations locations;
		jobSummaries jobsummeries;
		address address;
        person manager ;
        string description;
        WarehouseType warehouseType;
        chargeTypes chargeTypes;

        /// <summary>
        /// Creates empty children. The locations collection is given this warehouse as its owner,
        /// and the address starts as a Business address.
        /// </summary>
        public warehouse()
            : base()
        {
            locations = new warehouseLocations(this);
            jobsummeries = new jobSummaries();
            address = new address(TransportEntities.AddressType.Business);
            chargeTypes = new chargeTypes();
        }

        /// <summary>
        /// Table 0 must hold at least one row; its first row supplies the warehouse itself. When
        /// present, the first row of table 1 replaces the default address. The whole tables 2, 3
        /// and 4 replace the locations, job summaries and charge types.
        /// </summary>
        public warehouse(DataTableCollection dtc) : this() {
			populate(dtc[0].Rows[0]);
			if (dtc.Count>1)
				address=new address(dtc[1].Rows[0]);
			if (dtc.Count>2)
				locations=new warehouseLocations(dtc[2],this);
			if (dtc.Count>3)
				jobsummeries=new jobSummaries(dtc[3]);
            if (dtc.Count > 4)
                chargeTypes = new chargeTypes(dtc[4]);
		}
		
		public warehouse(DataRow dr):this(){
			populate(dr);
		}
		
		/// <summary>
		/// Marks the warehouse Clean after copying the row. The address id is set on whichever
		/// address object exists at that moment, so when table 1 later supplies an address, that
		/// new object replaces this one.
		/// </summary>
		private void populate(DataRow dr){
			id=(Guid)dr["warehouse_id"];
			description=dr["description"].ToString();
			warehouseType= (WarehouseType)dr["warehouse_type_id"];
			deleted=(bool)dr["warehouse_deleted"];
			address.Id =(Guid) dr["address_id"];

            savedState = EntitySavedState.Clean;
		}

        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                // Created once and cached. The extra types name the nested classes the serializer
                // must also handle.
                return serialiser ?? (serialiser = new XmlSerializer(typeof(warehouse), new Type[] { typeof(warehouseLocations), typeof(warehouseLocation), typeof(jobSummaries), typeof(jobSummary), typeof(jobLeg), typeof(address), typeof(person), typeof(chargeType) }));
            }
        }
        /// <summary>
        /// The compressed flag must match the one passed to Serialise.
        /// </summary>
        public static warehouse Deserialise(byte[] b,bool compressed)
        {
            System.IO.MemoryStream ms;
            if (compressed)
                ms = new System.IO.MemoryStream(GZipTest.GZipDecompress(b));
            else
                ms = new System.IO.MemoryStream(b);
            return (warehouse)Serialiser.Deserialize(ms);
        }

        public static byte[] Serialise(warehouse w,bool compressed)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            Serialiser.Serialize(ms, w);
            byte[] ret;
            if (compressed)
                ret = GZipTest.GZipCompress(ms.ToArray());
            else
                ret = ms.ToArray();
            return ret;
        }
        [XmlArrayItem(typeof(warehouseLocation), ElementName = "Locations")]
        public TransportEntities.warehouseLocations Locations
        {
            get
            {
                return locations;
            }
            set
            {
                locations = value;
            }
        }
        [XmlArrayItem(typeof(jobSummary), ElementName = "JobSummeries")]
        public TransportEntities.jobSummaries JobSummeries
        {
            get
            {
                return jobsummeries;
            }
            set
            {
                jobsummeries = value;
            }
        }
        [XmlArrayItem(typeof(chargeType), ElementName = "ChargeTypes")]
        public chargeTypes ChargeTypes
        {
            get { return chargeTypes; }
            set { chargeTypes = value; }
        }

        /// <summary>
        /// Job summaries and charge types are not checked, so changes made only there do not make
        /// this true.
        /// </summary>
        [XmlIgnore]
        public bool Changed
        {
            get
            {
                if (savedState != EntitySavedState.Clean ||
                    !address.Saved || locations.Changed)
                    return true;
                else
                    return false;
            }

           
        }

        public string Description
        {
            get { return description; }
            set { description = value; updated(); }
        }

        public TransportEntities.WarehouseType WarehouseType
        {
            get { return warehouseType; }
            set { warehouseType = value; updated(); }
        }

    

      
        public address Address
        {
            get { return address; }
            set { address = value; updated(); }
        }
    }
}
