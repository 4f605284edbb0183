#region using
using System;
using System.Data;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;
#endregion

namespace TransportEntities
{
	/// <summary>
	/// This object represents the transport type.
	/// </summary>
	[Serializable()]
	public class vehicleType : entity, IComparable
	{
		#region class members
		private int maxPassengers;
		private decimal height;
		private decimal width;
		private decimal length;
		private decimal weight;
		private decimal capacity;
		private byte [] image;
		private string description;
		private charges charges=new charges();
		#endregion
		/// <summary>
		/// Business constructor
		/// </summary>
		public vehicleType()
		{
			// Description starts empty so UpdateXml can call ToString on it.
			description = string.Empty;
		}

		/// <summary>
		/// this is the dataprovider constructor
		/// </summary>
		public vehicleType(DataRow drVehicleType)
		{
			this.populate(drVehicleType);
		}

		#region properties

		/// <summary>
		/// This property is used when loading the selectedItem from a combobox
		/// </summary>
		[XmlIgnore]
		public vehicleType Obj
		{
			// Returns the instance itself so a combobox binding can hand back the whole object as
			// its selected item.
			get
			{
				return this;
			}
		}
		public byte[] Image
		{
			get
			{
				return this.image;
			}
			set
			{
				image = value;
				updated();
			}
		}
		public int MaxPassengers
		{
			get
			{
				return this.maxPassengers;
			}
			set
			{
				maxPassengers = value;
				updated();
			}
		}
		public decimal Capacity
		{
			get
			{
				return this.capacity;
			}
			set
			{
				capacity = value;
				updated();
			}
		}
		public decimal Weight
		{
			get
			{
				return this.weight;
			}
			set
			{
				weight = value;
				updated();
			}
		}
		public decimal Length
		{
			get
			{
				return this.length;
			}
			set
			{
				length = value;
				updated();
			}
		}
		public decimal Height
		{
			get
			{
				return this.height;
			}
			set
			{
				height = value;
				updated();
			}
		}
		public decimal Width
		{
			get
			{
				return this.width;
			}
			set
			{
				width = value;
				updated();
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
				description = value;
				updated();
			}
		}
		public charges Charges
		{
			get
			{
				return this.charges;
			}
			set
			{
				// Unlike the other setters, replacing the price list does not call updated().
				this.charges=value;
			}
		}
		#endregion
		#region IComparable Members

		/// <summary>
		/// Sort the vehicles
		/// </summary>
		public int CompareTo(object obj)
		{
			// Vehicles sort by id only; null or any other type throws ArgumentException.
			if (obj is vehicleType)
			{
				vehicleType comparevehicleType = (vehicleType)(obj);
				return this.id.CompareTo(comparevehicleType.id);
			}
			else
			{
				throw new ArgumentException("object is not a vehicleType");
			}
		}

		#endregion

		#region update xml methods

		/// <summary>
		/// Attribute names match the column names read by populate, including "seating" and
		/// "weigth", so the output can be loaded back from rows with the same names.
		/// </summary>
		public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
		{
			XmlAttribute v_vehicle_type_id=xmlDoc.CreateAttribute("vehicle_type_id");
			v_vehicle_type_id.Value=this.id.ToString();
			xmlNode.Attributes.Append(v_vehicle_type_id);

			XmlAttribute v_capacity=xmlDoc.CreateAttribute("capacity");
			// Capacity is rounded to two places with decimal.Round's banker's rounding, so 12.345
			// becomes 12.34 and 12.355 becomes 12.36.
			v_capacity.Value=decimal.Round(this.capacity,2).ToString(cache.MyCultureInfo); //nn.nnn
			xmlNode.Attributes.Append(v_capacity);

			XmlAttribute v_deleted=xmlDoc.CreateAttribute("deleted");
			v_deleted.Value=this.deleted.ToString();
			xmlNode.Attributes.Append(v_deleted);

			XmlAttribute v_description=xmlDoc.CreateAttribute("description");
			v_description.Value=this.description.ToString();
			xmlNode.Attributes.Append(v_description);

			XmlAttribute v_height=xmlDoc.CreateAttribute("height");
			v_height.Value=this.height.ToString(cache.MyCultureInfo);
			xmlNode.Attributes.Append(v_height);

			XmlAttribute v_length=xmlDoc.CreateAttribute("length");
			v_length.Value=this.length.ToString(cache.MyCultureInfo);
			xmlNode.Attributes.Append(v_length);

			XmlAttribute v_seating=xmlDoc.CreateAttribute("seating");
			v_seating.Value=this.maxPassengers.ToString();
			xmlNode.Attributes.Append(v_seating);

			XmlAttribute v_weigth=xmlDoc.CreateAttribute("weigth");
			v_weigth.Value=this.weight.ToString(cache.MyCultureInfo);
			xmlNode.Attributes.Append(v_weigth);

			XmlAttribute v_width=xmlDoc.CreateAttribute("width");
			v_width.Value=this.width.ToString(cache.MyCultureInfo);
			xmlNode.Attributes.Append(v_width);

			// The image attribute is left out when there is no image, so readers must treat a
			// missing attribute as no picture.
			if (this.image != null)
			{
				XmlAttribute v_image=xmlDoc.CreateAttribute("image");
				v_image.Value=this.image!=null ? Convert.ToBase64String(this.image) : null;
				xmlNode.Attributes.Append(v_image);
			}
		}

		#endregion

		#region populate methode

		private void populate(DataRow dr)
		{
			// Fields are assigned directly rather than through the properties, so loading never
			// calls updated() and the entity stays Clean.
			this.savedState = EntitySavedState.Clean;
			this.capacity = dr["capacity"] != DBNull.Value ? (decimal) dr["capacity"] : 0 ;
			this.deleted = dr["deleted"] != DBNull.Value ? (bool) dr["deleted"] : false ;
			this.description = dr["description"] != DBNull.Value ? (string) dr["description"] : string.Empty ;
			this.height = dr["height"] != DBNull.Value ? (decimal) dr["height"] : 0 ;
			// A null key loads as Guid.Empty; other null columns load as 0, false, an empty string
			// or a null image.
			this.id = dr["vehicle_type_id"] != DBNull.Value ? (Guid) dr["vehicle_type_id"] : Guid.Empty ;
			// The image column holds Base64 text; a value that is not valid Base64 throws
			// FormatException here.
			this.image = dr["image"] != DBNull.Value ? Convert.FromBase64String(dr["image"].ToString()) : null ; 
			this.length = dr["length"] != DBNull.Value ? (decimal) dr["length"] : 0 ;
			this.maxPassengers = dr["seating"] != DBNull.Value ? (int) dr["seating"] : 0 ;
			this.weight = dr["weigth"] != DBNull.Value ? (decimal) dr["weigth"] : 0 ;
			this.width = dr["width"] != DBNull.Value ? (decimal) dr["width"] : 0 ;
		}
		#endregion
		/// <summary>
		/// Set the charge for the full job using the default pricelist.
		/// </summary>
		/// <param name="j">The job</param>
		/// <returns>the job with all charges</returns>
		public job SetCharges(job j, chargeTypes defaultPrice)
		{
			// Each leg with a positive distance gets one new charge appended; other legs are left
			// without a charge, and the same job instance is returned.
			foreach(jobLeg m in j.JobLegs)
			{
				if(m.Distance>0)
				{
					lookup l=cache.Lookups.GetLookupTypeValue("CM");
					charge c=new TransportEntities.charge(l);
					// The charge goes to the contact when it has an id, otherwise to the client.
					if(m.Job.Contact.Id!=Guid.Empty) 
						c.PersonID=m.Job.Contact.Id;
					else
						c.PersonID=m.Job.Client.Id;
					c.JobLegID=m.Id;
					c.JobID=m.JobID;
					if(!this.charges.ApplyCost(c,m,defaultPrice))
					{	// there was no match for the current charge. Apply the default chages
						this.charges.ApplyCost(c,m,defaultPrice);
					}
					m.Charges.Add(c);
				}
			}
			return j;
		}

		/// <summary>
		/// Set the charge for the full job. If a client does not have a default price for a 
		/// zone pair, use the owner's price.
		/// </summary>
		/// <param name="j">The job</param>
		/// <returns>the job with all charges</returns>
		public job SetCharges(job j, chargeTypes defaultPrice, chargeTypes ownerPrice)
		{
			foreach(jobLeg m in j.JobLegs)
			{
				if(m.Distance>0)
				{
					lookup l=cache.Lookups.GetLookupTypeValue("CM");
					charge c=new TransportEntities.charge(l);
					// Here the contact is billed whenever it is not a New entity, which is a
					// different test from the Guid.Empty check in the first overload.
					if(m.Job.Contact.SavedState!=EntitySavedState.New)
						c.PersonID=m.Job.Contact.Id;
					else
						c.PersonID=m.Job.Client.Id;
					c.JobLegID=m.Id;
					c.JobID=m.JobID;
					if(!this.charges.ApplyCost(c,m,ownerPrice))	// try owner first
					{	// there was no match for the current charge. Apply the default chages
						this.charges.ApplyCost(c,m,defaultPrice);
					}
					else
					{	// the owner has an entry for this route. Apply the entry from the owner 
						this.charges.ApplyCost(c,m,ownerPrice);
					}
					m.Charges.Add(c);
				}
			}
			return j;
		}
		/// <summary>
		/// Set the charge for the full job by either miles or minutes, trying the owner's pricelist first.
		/// </summary>
		/// <param name="j">The job</param>
		/// <returns>the job with all charges</returns>
		public job SetCharges(job j, chargeTypes defaultPrice,chargeTypes ownerPrice, DeliveryServiceChargeType dsct)
		{
			foreach(jobLeg m in j.JobLegs)
			{
				// A leg with no distance but positive hours is still charged, even in mileage
				// mode.
				if(m.Distance>0 || m.Hours>0)
				{
					lookup l=cache.Lookups.GetLookupTypeValue("CM");
					// Minute pricing uses the "CT" lookup; every other mode keeps "CM".
					if(dsct==DeliveryServiceChargeType.Minutes)
						l=cache.Lookups.GetLookupTypeValue("CT");
					charge c=new TransportEntities.charge(l);
					if(m.Job.Contact.SavedState!=EntitySavedState.New)
						c.PersonID=m.Job.Contact.Id;
					else
						c.PersonID=m.Job.Client.Id;
					c.JobLegID=m.Id;
					c.JobID=m.JobID;
					// A mode other than Mileage or Minutes still adds the charge, but no cost is
					// applied to it.
					switch(dsct)
					{
						case(DeliveryServiceChargeType.Mileage):
							if(!this.charges.ApplyCost(c,m,ownerPrice))	// try owner first
							{	// there was no match for the current charge. Apply the default chages
								this.charges.ApplyCost(c,m,defaultPrice);
							}
							else
							{	// the owner has an entry for this route. Apply the entry from the owner 
								this.charges.ApplyCost(c,m,ownerPrice);
							}
							break;
						case(DeliveryServiceChargeType.Minutes):
							if(!this.charges.ApplyMinuteCost(c,m,ownerPrice))	// try owner first
							{	// there was no match for the current charge. Apply the default chages
								this.charges.ApplyMinuteCost(c,m,defaultPrice);
							}
							else
							{	// the owner has an entry for this route. Apply the entry from the owner 
								this.charges.ApplyMinuteCost(c,m,ownerPrice);
							}
							break;
					}
					m.Charges.Add(c);
				}
			}
			return j;
		}

		/// <summary>
		/// Returns the vehicle's description.
		/// </summary>
		public override string ToString()
		{
			// Combobox and other display code show the description as the vehicle's text.
			return description;
		}
	}
}
