/*
 * Holds one charge record, either loaded from a DataRow or built new in the New state. When
 * loading, any optional link column that is absent or null becomes Guid.Empty. Only the bill,
 * vehicle type, person, description and cost setters call updated(). UpdateXml writes the fields
 * back as attributes on an XML node and leaves out links that are Guid.Empty. ApplyDistanceCost
 * sets the cost from a job leg's distance and the vehicle type's mileage rates.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for charge.
	/// </summary>
	[Serializable]
	public class charge : entity
	{
		private decimal cost;
		private string description;
		/// <summary>
		/// The row constructor and UpdateXml do not touch reference or vatPercent; only Copy
		/// carries them across.
		/// </summary>
		private string reference;
		private lookup type;
		private Guid billID;
		private Guid jobLegID;
		private Guid jobID;
		private Guid personID;
		private decimal vatPercent;
		private Guid vehicleID;
		private Guid vehicletypeID;
       

		/// <summary>
		/// cost, description, charge_id and type are cast directly, so they must be present and
		/// non-null; every other column is optional. The charge ends in the Clean state.
		/// </summary>
		public charge(DataRow drCharge)
		{
			cost =  (decimal)drCharge["cost"];
			description = drCharge["description"].ToString();
			id =  (Guid)drCharge["charge_id"];
			deleted = (drCharge.Table.Columns["charge_deleted"] != null && drCharge["charge_deleted"] != System.DBNull.Value) ? (bool)drCharge["charge_deleted"] : false;
			billID = (drCharge.Table.Columns["bill_id"] != null && drCharge["bill_id"] != System.DBNull.Value) ? (Guid)drCharge["bill_id"] : Guid.Empty;
			// The type column holds a Guid that is resolved to a lookup through the cache rather
			// than kept as the raw id.
			type = cache.Lookups.GetLookupTypeValue((Guid)drCharge["type"]);

			personID = (drCharge.Table.Columns["person_id"] != null && drCharge["person_id"] != System.DBNull.Value) ? (Guid)drCharge["person_id"] : Guid.Empty;
			jobID = (drCharge.Table.Columns["job_id"] != null && drCharge["job_id"] != System.DBNull.Value) ? (Guid)drCharge["job_id"] : Guid.Empty;
			jobLegID = (drCharge.Table.Columns["job_leg_id"] != null && drCharge["job_leg_id"] != System.DBNull.Value) ? (Guid)drCharge["job_leg_id"] : Guid.Empty;

			if(drCharge.Table.Columns["vehicle_type_id"] != null && drCharge["vehicle_type_id"] != System.DBNull.Value)
				vehicletypeID = (Guid)drCharge["vehicle_type_id"];
			else
				vehicletypeID = Guid.Empty;
			vehicleID = (drCharge.Table.Columns["vehicle_id"] != null && drCharge["vehicle_id"] != System.DBNull.Value) ? (Guid)drCharge["vehicle_id"] : Guid.Empty;

			this.savedState = EntitySavedState.Clean;

		}

		/// <summary>
		/// Chains to the parameterless constructor so the charge starts in the New state before its
		/// type is set.
		/// </summary>
		public charge(lookup type):this()
		{
			this.type = type;
		}

		public charge()
		{
			savedState = EntitySavedState.New;
		}

		public Guid BillID
		{
			set
			{
				this.billID = value;
				this.updated();
			}
			get
			{
				return this.billID;
			}
		}

		public Guid VehicletypeID
		{
			get
			{
				return this.vehicletypeID;
			}
			set
			{
				this.vehicletypeID = value;
				this.updated();
			}
		}

		public Guid PersonID
		{
			get
			{
				return this.personID;
			}
			set
			{
				this.personID = value;
				this.updated();
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
				this.updated();
			}
		}

		[XmlIgnore]
		public string CalculatedDescription
		{
			get
			{
				return this.description;
			}
		}

		public decimal Cost
		{
			get
			{
				return this.cost;
			}
			set
			{
				this.cost = value;
				this.updated();
			}
		}

		public lookup Type
		{
			get
			{
				
				return this.type;
			}
			set
			{
				//don't want this to be updated at this point, unless it is completely changed.
				this.type = value;
			}
		}

		[XmlIgnore]
		public string TypeString
		{
			get
			{
				return this.type.Name;
			}
		}

		/// <summary>
		/// Unlike the setters above, JobID, ChargeID, JobLegID and VehicleID assign their fields
		/// without calling updated().
		/// </summary>
		public Guid JobID
		{
			set
			{
				this.jobID = value;
			}
			get
			{
				return this.jobID;
			}
		}

		public Guid ChargeID
		{
			set
			{
				this.id = value;
			}
			get
			{
				return this.id;
			}
		}

		public Guid JobLegID
		{
			set
			{
				this.jobLegID = value;
			}
			get
			{
				return this.jobLegID;
			}
		}
		
		public Guid VehicleID
		{
			set
			{
				this.vehicleID = value;
			}
			get
			{
				return this.vehicleID;
			}
		}


		/// <summary>
		/// Every field, the id included, is copied into a charge made by the parameterless
		/// constructor, so the copy is in the New state whatever the source's state was.
		/// </summary>
		public charge Copy()
		{
			charge charge = new charge();
			charge.billID = this.billID;
			charge.id = this.id;
			charge.cost = this.cost;
			charge.deleted = this.deleted;
			charge.description = this.description;
			charge.jobID = this.jobID;
			charge.jobLegID = this.jobLegID;
			charge.personID = this.personID;
			charge.reference = this.reference;
			charge.type = this.type;
			charge.vatPercent = this.vatPercent;
			charge.vehicleID= this.vehicleID;
			charge.vehicletypeID = this.vehicletypeID;

			return charge;
			
		}

		public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
		{
			XmlAttribute attChargeId = xmlDoc.CreateAttribute("charge_id");
			attChargeId.Value = id.ToString();
			xmlNode.Attributes.Append(attChargeId);

			// Optional link ids are written only when not Guid.Empty, matching how the row
			// constructor turns a missing or null column into Guid.Empty. charge_id, type, cost,
			// description and charge_deleted are always written.
			if(this.vehicleID != Guid.Empty)
			{
				XmlAttribute attVehicleId = xmlDoc.CreateAttribute("vehicle_id");
				attVehicleId.Value = vehicleID.ToString();
				xmlNode.Attributes.Append(attVehicleId);
			}


			if(vehicletypeID != Guid.Empty)
			{
				XmlAttribute attVehicleTypeId = xmlDoc.CreateAttribute("vehicle_type_id");
				attVehicleTypeId.Value = vehicletypeID.ToString();
				xmlNode.Attributes.Append(attVehicleTypeId);
			}


			if(this.jobLegID != Guid.Empty)
			{
				XmlAttribute attJobLegId = xmlDoc.CreateAttribute("job_leg_id");
				attJobLegId.Value = jobLegID.ToString();
				xmlNode.Attributes.Append(attJobLegId);
			}

			if(this.personID != Guid.Empty)
			{
				XmlAttribute attPersonId = xmlDoc.CreateAttribute("person_id");
				attPersonId.Value = personID.ToString();
				xmlNode.Attributes.Append(attPersonId);
			}

			if(jobID != Guid.Empty)
			{
				XmlAttribute attJobId = xmlDoc.CreateAttribute("job_id");
				attJobId.Value = this.JobID.ToString();
				xmlNode.Attributes.Append(attJobId);
			}

			XmlAttribute attType = xmlDoc.CreateAttribute("type");
			attType.Value = type.Id.ToString();
			xmlNode.Attributes.Append(attType);


			XmlAttribute attCost = xmlDoc.CreateAttribute("cost");
			attCost.Value = (cost.ToString(cache.MyCultureInfo));
			xmlNode.Attributes.Append(attCost);

			XmlAttribute attDescription = xmlDoc.CreateAttribute("description");
			attDescription.Value = this.description;
			xmlNode.Attributes.Append(attDescription);
			
			XmlAttribute attDeleted = xmlDoc.CreateAttribute("charge_deleted");
			attDeleted.Value = deleted == true ? "1" : "0";
			xmlNode.Attributes.Append(attDeleted);
			
			if(billID != Guid.Empty)
			{
				XmlAttribute attBillID = xmlDoc.CreateAttribute("bill_id");
				attBillID.Value = this.billID.ToString();
				xmlNode.Attributes.Append(attBillID);
			}

		}

		/// <summary>
		/// Sets personID directly, bypassing the PersonID setter and its updated() call, before
		/// writing the node.
		/// </summary>
		public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc, Guid personID)
		{
			this.personID = personID;
			this.UpdateXml(xmlNode,xmlDoc);
		}

		//returns true if cost was set
		public bool ApplyDistanceCost(chargeTypes ct, jobLeg jl)
		{
			// With a minimum-mileage charge type for the job's vehicle type, the first NumberCount
			// units are covered by its fixed Cost, and only the distance beyond them is charged at
			// the mileage rate. For example, distance 30, NumberCount 10, rate 2 and minimum cost
			// 15 give (30 - 10) * 2 + 15 = 55.
			chargeType minMileage = ct.GetVehicleMinMileage(jl.Job.VehicleType);
			if(minMileage != null)
			{
				decimal actualUnits = (jl.Distance - (decimal)minMileage.NumberCount);
				// A leg shorter than the minimum would give negative units; clamping to 0 leaves
				// just the minimum cost, so distance 5 with the figures above gives 15.
				actualUnits = actualUnits < 0 ? 0 : actualUnits;
				this.Cost = ((decimal.Multiply(ct.GetVehicleMileageCost(jl.Job.VehicleType), actualUnits)) + minMileage.Cost);
			}
			else
			{
				this.Cost = decimal.Multiply(ct.GetVehicleMileageCost(jl.Job.VehicleType) , jl.Distance);
			}

			// Cost is set through the property, so updated() runs in both branches; the result is
			// false only when the computed cost is exactly zero.
			return this.Cost != 0;
		}


	}
}
