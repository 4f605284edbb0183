/*
 * Represents a route: ids for a driver, vehicle, vehicle type and master route, a name, a start
 * date and the job legs it holds. It is filled from a data row by populate and written back by
 * UpdateXml under the same column and attribute names. Guid.Empty and DateTime.MinValue stand for
 * absent values in both directions. Every property setter except Jobs calls updated after storing
 * its value.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Xml;
using TransportEntities;

namespace TransportEntities
{
	/// <summary>
	/// A route consists of 1 or more jobLegs
	/// 
	/// </summary>
	public class route : entity
	{
		/// <summary>
		/// vehicletype is neither read by populate nor written by UpdateXml, so it is only set
		/// through VehicleType and otherwise stays Guid.Empty.
		/// </summary>
		private Guid driver,vehicle,vehicletype,master;
		private string description = string.Empty;
		private DateTime routeDate;
		private jobLegs routejobs = new jobLegs();


		public route()
		{
			// A fresh id is assigned here. The data-row constructors chain to this one and then
			// overwrite it with the row's id.
			this.id = Guid.NewGuid();
			this.driver = Guid.Empty;
			this.vehicle = Guid.Empty;
			this.master = Guid.Empty;
			this.description = string.Empty;
			this.routeDate = DateTime.MinValue;
		}

		public route(DataTableCollection dtcRoute):this()
		{
			this.populate(dtcRoute[0].Rows[0]);
		}

		public route(DataRow dr):this()
		{
			this.populate(dr);
		}

		private void populate(DataRow dr)
		{
			// Null columns become Guid.Empty or DateTime.MinValue. route_route_id has no such
			// check, so a null or malformed id throws.
			this.driver = dr["route_driver_id"] != System.DBNull.Value? new Guid(dr["route_driver_id"].ToString()):Guid.Empty;
			this.vehicle = dr["route_vehicle_id"] != System.DBNull.Value? new Guid(dr["route_vehicle_id"].ToString()):Guid.Empty;
			// Parsed with the current culture, while UpdateXml writes yyyy-MM-dd HH:mm:ss using
			// cache.MyCultureInfo.
			this.routeDate = dr["route_start_date"] != System.DBNull.Value? DateTime.Parse(dr["route_start_date"].ToString()):DateTime.MinValue;
			this.master = dr["route_master_id"] != System.DBNull.Value? new Guid(dr["route_master_id"].ToString()):Guid.Empty;
			this.description = dr["route_name"] != System.DBNull.Value? dr["route_name"].ToString():string.Empty;
			this.id = new Guid(dr["route_route_id"].ToString());
		}

		public void UpdateXml(XmlNode xmlNode,XmlDocument xmlDoc)
		{
			XmlAttribute xmlattributeRouteID = xmlDoc.CreateAttribute("route_route_id");
			xmlattributeRouteID.Value =this.id.ToString();
			xmlNode.Attributes.Append(xmlattributeRouteID);

			XmlAttribute xmlattributeRouteName = xmlDoc.CreateAttribute("route_name");
			xmlattributeRouteName.Value =this.description;
			xmlNode.Attributes.Append(xmlattributeRouteName);

			// Driver, vehicle, master and start date are written only when set, matching the
			// defaults populate uses for null columns.
			if(this.driver != Guid.Empty)
			{
				XmlAttribute xmlattributeRouteDriverID = xmlDoc.CreateAttribute("route_driver_id");
				xmlattributeRouteDriverID.Value =this.driver.ToString();
				xmlNode.Attributes.Append(xmlattributeRouteDriverID);
			}

			if(this.vehicle != Guid.Empty)
			{
				XmlAttribute xmlattributeRouteVehicleID = xmlDoc.CreateAttribute("route_vehicle_id");
				xmlattributeRouteVehicleID.Value =this.vehicle.ToString();
				xmlNode.Attributes.Append(xmlattributeRouteVehicleID);
			}

			if(this.master != Guid.Empty)
			{
				XmlAttribute xmlattributeRouteMasterID = xmlDoc.CreateAttribute("route_master_id");
				xmlattributeRouteMasterID.Value =this.master.ToString();
				xmlNode.Attributes.Append(xmlattributeRouteMasterID);
			}

			if(this.routeDate!= DateTime.MinValue)
			{
				XmlAttribute xmlattributeRouteRouteDate= xmlDoc.CreateAttribute("route_start_date");
				xmlattributeRouteRouteDate.Value = this.routeDate.ToString("yyyy-MM-dd HH:mm:ss", TransportEntities.cache.MyCultureInfo);
				xmlNode.Attributes.Append(xmlattributeRouteRouteDate);
			}

		}

		public Guid Vehicle
		{
			get
			{
				return this.vehicle;
			}
			set
			{
				this.vehicle = value;
				this.updated();
			}
		}

		public Guid Driver
		{
			get
			{
				return this.driver;
			}
			set
			{
				this.driver = value;
				this.updated();
			}
		}

		public Guid Master
		{
			get
			{
				return this.master;
			}
			set
			{
				this.master = value;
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
		public DateTime Start
		{
			get
			{
				return this.routeDate;
			}
			set
			{
				this.routeDate = value;
				this.updated();
			}
		}
		
		public vehicleType VehicleType
		{
			get
			{
				// Resolved from cache.VehicleTypes on each read; only the id is stored on the
				// route.
				return TransportEntities.cache.VehicleTypes.ById(this.vehicletype);
				
			}
			set
			{
				// A null value throws here because its Id is read.
				this.vehicletype = value.Id;
				this.updated();
			}
		}

	    public jobLegs Jobs
	    {
	        get
	        {
	            return this.routejobs;
	        }
            set
            {
                // Replaces the list without calling updated, unlike the other setters.
                this.routejobs = value;
            }
	    }


	}
}
