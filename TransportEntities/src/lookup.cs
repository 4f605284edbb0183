/*
 * Represents one named, coded entry of a lookup list, identified by a Guid and a lookupTypes
 * value. An entry is either loaded from a row or created new. The Name, Description and Code
 * setters call updated(), UpdateXml writes the entry as attributes, and CompareTo orders entries
 * by id.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections.Generic;

namespace TransportEntities
{
    /// <summary>
    /// Summary description for lookups.
    /// </summary>
	[Serializable]
    public class lookup : entity, IComparable
    {
		/// <summary>
		/// Reads a stored entry. A DBNull system column counts as a system entry. The entry counts
		/// as deleted only when login_deleted holds a date later than DateTime.MinValue.
		/// </summary>
		public lookup(DataRow drLookup) {
			name=drLookup["name"].ToString();
			desciption=drLookup["description"].ToString();
			id=(Guid)drLookup["lookup_id"];
			type=(lookupTypes)drLookup["lookup_type_id"];
            code = drLookup["code"].ToString();
            system = drLookup["system"] == DBNull.Value || (bool)drLookup["system"];
			inUse=true;
            deleted = drLookup["login_deleted"] != DBNull.Value && (DateTime)drLookup["login_deleted"] > DateTime.MinValue;
		}
		
		/// <summary>
		/// Chains to the parameterless constructor for an empty code and the New state. It then
		/// names the entry after its type: the word New, a space, and the type's name.
		/// </summary>
		public lookup(lookupTypes type):this(){
			this.type = type;
			name = "New " + type.ToString();
			desciption = type.ToString();
			system=false;
		}
		
		public lookup(){
			code = string.Empty;
			savedState = EntitySavedState.New;
		}
		string name;
		string desciption;
        bool inUse;
		bool system;
		string  code;
		lookupTypes type;
		private List<lookupItem> items = new List<lookupItem>();

		public string Name
		{
			get{ return name;}
			set{ name = value; updated();}
		}

		public string Description
		{
			get{ return desciption;}
			set{desciption=value;updated();}
		}

		public lookupTypes Type
		{
			get{ return type;}
			set{ type=value;}
		}
		
		public List<lookupItem> Items
		{
			get{ return items;}
			set{ items = value;}
		}
		public bool System
		{
			get{ return system;}
			set{ system = value;}
		}
		
        public string Code
        {
            get { return code; }
            set { code = value; updated(); }
        }

		[System.Xml.Serialization.XmlIgnore]
		public lookup Obj{
			get{ return this;}
		}

		/// <summary>
		/// Copies only code, description and name. The id, type, system flag and items stay
		/// unchanged, and updated() is not called.
		/// </summary>
		public void Copy(lookup l){
			code=l.code;
			desciption = l.Description;
			name = l.name;
		}

		/// <summary>
		/// Writes the type as its integer value and the deleted and system flags as 1 or 0.
		/// </summary>
		public void UpdateXml(XmlNode xmlNode,XmlDocument xmlDoc)
		{
			
			XmlAttribute xmlAttId = xmlDoc.CreateAttribute("lookup_id");
			xmlAttId.Value=this.id.ToString();
			xmlNode.Attributes.Append(xmlAttId);

			XmlAttribute xmlAttlookuptypeid = xmlDoc.CreateAttribute("lookup_type_id");
			xmlAttlookuptypeid.Value=((int)type).ToString();
			xmlNode.Attributes.Append(xmlAttlookuptypeid);

			XmlAttribute xmlAttcode = xmlDoc.CreateAttribute("code");
			xmlAttcode.Value=this.code.ToString();
			xmlNode.Attributes.Append(xmlAttcode);
			
			
			XmlAttribute xmlAttName = xmlDoc.CreateAttribute("name");
			xmlAttName.Value=this.name.ToString();
			xmlNode.Attributes.Append(xmlAttName);

			XmlAttribute xmlAttdescription = xmlDoc.CreateAttribute("description");
			xmlAttdescription.Value=this.desciption;
			xmlNode.Attributes.Append(xmlAttdescription);

			XmlAttribute xmlAttdeleted = xmlDoc.CreateAttribute("deleted");
			xmlAttdeleted.Value= deleted ? "1" : "0";
			xmlNode.Attributes.Append(xmlAttdeleted);

            XmlAttribute xmlAttSystem = xmlDoc.CreateAttribute("system");
            xmlAttSystem.Value = system ? "1" : "0";
            xmlNode.Attributes.Append(xmlAttSystem);

			// login_deleted records the moment this XML is written, formatted as yyyy-MM-dd
			// HH:mm:ss, not a time stored on the entry.
			if (deleted){
				XmlAttribute xmlLoginDeletedAtt = xmlDoc.CreateAttribute("login_deleted");
				xmlLoginDeletedAtt.Value=DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss",cache.MyCultureInfo);
				xmlNode.Attributes.Append(xmlLoginDeletedAtt);
			}
		}

        /// returns name
		public override string ToString()
		{
			return this.name;
		}
        #region IComparable Members

        /// <summary>
        /// Orders by the Guid id only, so two entries with different names but the same id compare
        /// as equal. Any argument that is not a lookup, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is lookup)
            {
                lookup l = (lookup)obj;
                return id.CompareTo(l.id);
            }
            else
                throw new ArgumentException("object is not a lookup");
        }

        #endregion
    }
}
