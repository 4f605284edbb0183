/*
 * Holds a list of warehouseLocation items tied to an owner object given at construction; DataTable
 * rows become locations built with that owner. AddItem stamps the owner's Id onto a location as
 * its WarehouseID, while Add appends the location unchanged. ToXML writes a location element only
 * for locations not yet saved.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for warehouseLocations.
	/// </summary>
	[Serializable()]
	public class warehouseLocations : ArrayList 
	{
		
		private object _owner;

		#region Constructors
		public warehouseLocations() : base()
		{
		}
		
		public warehouseLocations(object owner) : this()
		{
			_owner = owner;
		}
		
		public warehouseLocations(DataTable datatableLocations, object owner) : this(owner)
		{
			foreach(DataRow row in datatableLocations.Rows)
				base.Add(new warehouseLocation(_owner, row));
		}

		#endregion
		
		#region Accessors


		public int Add(warehouseLocation value)
		{
			return base.Add(value);
		}

		public int AddItem(warehouseLocation value)
		{
			// The owner must be an entity. With a null or other owner, the as-cast yields null and
			// reading Id throws NullReferenceException.
			value.WarehouseID = (_owner as entity).Id;
			return base.Add(value);
		}

		public warehouseLocation GetByID(Guid id)
		{
			foreach(warehouseLocation _warehouseLocation in this)
				if(_warehouseLocation.Id == id)
					return _warehouseLocation;
			return null;		
		}

		[XmlIgnore()]
		public bool Changed
		{
			get
			{
				// Any location not Clean makes the collection count as changed.
				foreach(warehouseLocation _warehouseLocation in this)
					if(_warehouseLocation.SavedState != EntitySavedState.Clean)
						return true;
				return false;
			}
		}

		/// <summary>
		/// The returned collection has no owner, so AddItem on it throws.
		/// </summary>
		public warehouseLocations GetLocationsByWarehouseID(Guid id)
		{
			warehouseLocations _locations = new warehouseLocations();
			foreach(warehouseLocation _warehouseLocation in this)
				if(_warehouseLocation.WarehouseID == id)
					_locations.Add(_warehouseLocation);
			return _locations;
		}
		#endregion

		#region Methods

		#region ToXML
		public string ToXML() 
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<locations></locations>");

			XmlNode node;
			// When every location is saved, the root locations element comes back with no
			// children.
			foreach(warehouseLocation _warehouseLocation in this)
				if(!_warehouseLocation.Saved)
				{
					node = doc.CreateNode(XmlNodeType.Element,"location","");
					_warehouseLocation.UpdateXml(node,doc);
					doc.DocumentElement.AppendChild(node);
				}

			return doc.OuterXml;
		}
		#endregion

		#region ToXML
		public string ToXML(Guid wareHouseId)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<locations></locations>");

			XmlNode node;
			foreach(warehouseLocation _warehouseLocation in this)
				if(!_warehouseLocation.Saved)
				{
					node = doc.CreateNode(XmlNodeType.Element,"location","");
					_warehouseLocation.UpdateXml(node,doc);
					doc.DocumentElement.AppendChild(node);
				}

			return doc.OuterXml;
		}
		#endregion

		#endregion
	}
}
