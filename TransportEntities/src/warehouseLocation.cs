/*
 * Represents a storage location in a warehouse, optionally nested under a master location, with
 * its own stock item list. A new location is named "New Location", is owned by the warehouse type
 * and starts in the New state; one loaded from a DataRow starts Clean. UpdateXml writes all fields
 * as attributes, and CompareTo orders locations by id.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization; 


namespace TransportEntities
{
	/// <summary>
	/// Summary description for warehouseLocation.
	/// </summary>
	[Serializable]
	public class warehouseLocation : entity, IComparable
	{
		private stockItems stockItems;
		private string description;
		private Guid warehouseID; 
		private Guid parentID;
		private string owner_type;
		private object _owner;
	
		private int stockCount;


		public warehouseLocation()
		{
			description = "New Location";
			savedState = EntitySavedState.New;
			stockItems = new stockItems(this);
			owner_type = typeof(warehouse).ToString();
		
			warehouseID = Guid.Empty;
			parentID = Guid.Empty;
			stockCount = 0;
		}

      		

		/// <summary>
		/// Runs the defaults first, then replaces the owner type with the full name of the owner's
		/// runtime type; a null owner throws.
		/// </summary>
		public warehouseLocation(object owner):this()
		{
			_owner = owner;
			owner_type = owner.GetType().ToString();
		}

		/// <summary>
		/// Does not chain to the default constructor, so it sets every field itself. warehouse_id,
		/// location_id and description are required, while stock_count is read only when that
		/// column exists and stays 0 otherwise.
		/// </summary>
		public warehouseLocation(object owner, DataRow drLocation)
		{
			
			_owner = owner;
			warehouseID = (Guid)drLocation["warehouse_id"];
			id = (Guid)drLocation["location_id"];
			description = drLocation["description"].ToString();
			if(drLocation.Table.Columns.Contains("stock_count"))
				stockCount = (int)drLocation["stock_count"];

			// A null owner_type or master_id falls back to the warehouse type name or Guid.Empty,
			// the same values a new location gets.
			this.owner_type = drLocation["owner_type"] == System.DBNull.Value ? typeof(warehouse).ToString() : drLocation["owner_type"].ToString();

			this.parentID = drLocation["master_id"] == System.DBNull.Value ? Guid.Empty : (Guid)drLocation["master_id"];

				
			stockItems = new stockItems(this);
			savedState = EntitySavedState.Clean;
		}


		/// <summary>
		/// Warehouse id the location belongs to
		/// </summary>
		public Guid WarehouseID
		{
			// WarehouseID, MasterID, StockCount and StockItems do not call updated() when set,
			// unlike Description and Owner_Type.
			get
			{
				return this.warehouseID;
			}
			set
			{
				this.warehouseID = value;
			}
		}

		/// <summary>
		/// If the location is a child of another location this is the master location
		/// </summary>
		public Guid MasterID
		{
			get
			{
				return this.parentID;
			}
			set
			{
				this.parentID = value;
			}
		}

		public int StockCount
		{
			get
			{
				return this.stockCount;
			}
			set
			{
				this.stockCount = value;
			}
		}


		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
				this.updated();
			}
		}

		public string Owner_Type
		{
			get
			{
				return this.owner_type;
			}
			set
			{
				this.owner_type = value;
				this.updated();
			}
		}
	
		[System.Xml.Serialization.XmlArrayItem(typeof(stockItem),ElementName="StockItems")] 
		public stockItems StockItems
		{
			get
			{
				return this.stockItems;
			}
			set
			{
				this.stockItems = value;
			}
		}



		public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
		{
			XmlAttribute aLocationId = xmlDoc.CreateAttribute("location_id");
			aLocationId.Value = id.ToString();
			xmlNode.Attributes.Append(aLocationId);

			XmlAttribute aWarehouseId = xmlDoc.CreateAttribute("warehouse_id");
			aWarehouseId.Value = warehouseID.ToString();
			xmlNode.Attributes.Append(aWarehouseId);


			XmlAttribute aDescription = xmlDoc.CreateAttribute("description");
			aDescription.Value = description.ToString();
			xmlNode.Attributes.Append(aDescription);

			XmlAttribute aDeleted = xmlDoc.CreateAttribute("deleted");
			aDeleted.Value = deleted == true ? "1" : "0";
			xmlNode.Attributes.Append(aDeleted);

			// master_id is always written, as the Guid.Empty string when the location has no
			// parent.
			XmlAttribute aMasterId = xmlDoc.CreateAttribute("master_id");
			aMasterId.Value = parentID.ToString();
			xmlNode.Attributes.Append(aMasterId);

			XmlAttribute ownerType = xmlDoc.CreateAttribute("owner_type");
			ownerType.Value = owner_type.ToString();
			xmlNode.Attributes.Append(ownerType);
		}

		#region IComparable interface
		/// <summary>
		/// Orders by the Guid id alone, so locations with equal ids compare as equal; any other
		/// object type throws ArgumentException.
		/// </summary>
		public int CompareTo(object obj) 
			{ 
				if(obj is warehouseLocation) 
				{ 
					warehouseLocation otherArr = (warehouseLocation)obj; 
					return this.id.CompareTo(otherArr.id); 
				} 
				else 
					throw new ArgumentException("object is not a warehouseLocation"); 
		}
		#endregion
	}
}
