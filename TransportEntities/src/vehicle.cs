/*
 * Represents one vehicle with its registration, state, type, mileage rates, charges and warehouse
 * locations, tracking edits through updated() and savedState. It is built new with defaults, from
 * one row, or from three consecutive tables of a DataTableCollection. SetCharges turns the client
 * mileage rate into per-leg charges on a job, and UpdateXml writes the vehicle's fields as
 * attributes. Serialise and Deserialise round-trip the object through a cached XmlSerializer with
 * optional gzip.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for vehicle.
	/// </summary>
	/// 
	[Serializable()]
	public class vehicle : entity
	{
		private string registration, number, notes;
		private VehicleState state;
		private charges charges;
		private decimal clientMileageCost = new Decimal(0), driverMileageCost = new Decimal(0);
		private vehicleType vehicleType;
		private warehouseLocations warehouseLocations;

		public vehicle()
		{
			// A new vehicle starts in the New state with placeholder registration text, empty
			// strings, Unknown state and zero mileage costs; its charges are created with this
			// vehicle as owner.
			savedState = EntitySavedState.New;
			number = string.Empty;
            this.notes = string.Empty;
			state = VehicleState.Unknown;
			registration = "New Vehicle Reg";
			charges = new charges(this);
			warehouseLocations = new warehouseLocations();
			clientMileageCost = new Decimal(0);
			driverMileageCost = new Decimal(0);
		}

		public vehicle(DataRow drVehicle)
		{			
			// Loads only the row's columns; Charges and WarehouseLocations are not built on this
			// path.
			populate(drVehicle);
		}

		public vehicle(DataTableCollection dtcVehicle, int start)
		{
			// Tables start, start + 1 and start + 2 hold the vehicle, its charges and its
			// warehouse locations; with start = 3 these are tables 3, 4 and 5. The vehicle row is
			// read only when exactly one row is present.
			if (dtcVehicle[start].Rows.Count == 1) populate(dtcVehicle[start].Rows[0]);
			charges = new charges(dtcVehicle[start + 1], this);
			warehouseLocations = new warehouseLocations(dtcVehicle[start + 2], this);
		}

		private void populate(DataRow drVehicle)
		{
			// Columns are cast directly, so state must hold an integer enum value and client and
			// driver must be non-null decimals.
			registration = drVehicle["registration"].ToString();
			number = drVehicle["number"].ToString();
			this.id = (Guid) drVehicle["vehicle_id"];
			this.state = (VehicleState)drVehicle["state"];
			this.deleted = (bool) drVehicle["deleted"];
			this.notes = drVehicle["notes"].ToString();
			this.clientMileageCost = (decimal) drVehicle["client"];
			this.driverMileageCost = (decimal) drVehicle["driver"];
			// A null vehicle_type_id leaves vehicleType null, which ToString tolerates.
			if(drVehicle["vehicle_type_id"] != System.DBNull.Value)
                this.vehicleType = cache.VehicleTypes.ById((Guid) drVehicle["vehicle_type_id"]);
			// Marked Clean because the values came from storage.
			this.savedState = EntitySavedState.Clean;

		}

		public override string ToString()
		{
			// With no type the description part is empty, so registration X1 gives "X1 ()".
			return string.Format("{0} ({1})", registration, (vehicleType == null ? "" :vehicleType.Description));
		}

		public string Registration
		{
			get { return registration; }
			// Each scalar setter marks the entity changed through updated(); the Charges and
			// WarehouseLocations setters do not.
			set { registration = value;	updated(); }
		}

		public string Number
		{
			get { return number; }
			set { number = value; updated(); }
		}

		public string Notes
		{
			get { return notes; }
			set { notes = value; updated(); }
		}

		public charges Charges
		{
			get { return charges; }
			set { charges = value; }
		}

		public warehouseLocations WarehouseLocations
		{
			get { return warehouseLocations; }
			set { warehouseLocations = value; }
		}
		
		[XmlIgnore()]
		public charges VehicleCosts
		{
			get 
			{ 
				// A fresh collection is built on each read, holding only charges whose lookup type
				// is Vehicle_Costs.
				return new charges(charges.GetTypeValues(lookupTypes.Vehicle_Costs), this);
			}
		}

		public VehicleState VehicleState
		{
			get{return state;}
			set{state = value; updated();}
		}

		public vehicleType VehicleType
		{
			get{return vehicleType;}
			set{vehicleType = value; updated();}
		}

		public decimal DriverMileageCost
		{
			get{return driverMileageCost;}
			set{driverMileageCost = value; updated();}
		}


		[XmlIgnore()]
		public string WebDescription
		{
			get
			{
				// The client rate is formatted as currency in cache.MyCultureInfo, so registration
				// X1 at 0.45 gives X1, the formatted amount, then "per mile".
				return registration + " " + clientMileageCost.ToString("c",cache.MyCultureInfo) + " per mile";
			}
		}

		public decimal ClientMileageCost
		{
			get{return clientMileageCost;}
			set{clientMileageCost = value; updated();}
		}

		[XmlIgnore()]
		public bool Changed
		{
			get
			{
				// True if the vehicle itself is not Clean or its charges report a change; Charges
				// must be set.
				if (savedState != EntitySavedState.Clean || Charges.Changed) return true; else return false;
			}
		}

		/// <summary>
		/// Adds one client mileage charge for each leg with positive distance, priced at
		/// clientMileageCost times distance: a rate of 0.50 over 120 gives 60.00. Legs with zero
		/// distance get none, and the job passed in is changed in place and returned.
		/// </summary>
		public job SetCharges(job j, lookups lookups)
		{

			foreach (jobLeg jl in j.JobLegs)
			{
				if (jl.Distance > new decimal(0))
				{
					charge c = new charge(lookups.GetLookupTypeValue("CM"));
					c.JobLegID = jl.Id;
					c.JobID = jl.JobID;
					// The charge is billed to the job's client, so jl.Job and its Client must be
					// set.
					c.PersonID = jl.Job.Client.Id;
					c.Cost = decimal.Multiply(clientMileageCost, jl.Distance);
					j.JobLegs.GetByID(jl.Id).Charges.Add(c);
				}
			}
			return j;
		}


		public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
		{
			
			// vehicleType must be set since its Id is read. Deleted is written as 1 or 0, state as
			// its integer value, and both mileage costs are formatted with cache.MyCultureInfo.
			XmlAttribute att = xmlDoc.CreateAttribute("vehicle_id");
			att.Value = id.ToString();
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("vehicle_type_id");
			att.Value = vehicleType.Id.ToString();
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("registration");
			att.Value = registration;
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("number");
			att.Value = number;
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("deleted");
			att.Value = deleted?"1":"0";
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("state");
			att.Value = ((int) state).ToString();
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("client");
			att.Value = clientMileageCost.ToString(cache.MyCultureInfo);
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("driver");
			att.Value = driverMileageCost.ToString(cache.MyCultureInfo);
			xmlNode.Attributes.Append(att);
			att = xmlDoc.CreateAttribute("notes");
			att.Value = notes;
			xmlNode.Attributes.Append(att);
		}

		#region Serialisers
		public static vehicle Deserialise(byte[] b, bool compressed)
		{
			// The compressed flag must match how Serialise wrote the bytes.
			if (compressed) b = GZipTest.GZipDecompress(b);
			using (MemoryStream stream = new MemoryStream(b))
			{
				return (vehicle) Serialiser.Deserialize(stream); 
			}
		}

		public static byte[] Serialise(vehicle v, bool compressed)
		{
			byte[] binsource;
			using (MemoryStream stream = new MemoryStream())
			{
				Serialiser.Serialize(stream, v);
				binsource = stream.ToArray();
				if (compressed) binsource = GZipTest.GZipCompress(binsource);
			}
			return binsource;					
		}

		private static XmlSerializer serialiser;
		[XmlIgnore()]
		public static XmlSerializer Serialiser
		{
			get
			{
				// Cached on first read; the extra types cover the charge and warehouse location
				// collections held by the vehicle.
				return serialiser ?? (serialiser = new XmlSerializer(typeof(vehicle), 
					new Type[] { typeof(charges), typeof(charge), typeof(warehouseLocations), typeof(warehouseLocation) }));
			}
		}
		#endregion		
	}
}
