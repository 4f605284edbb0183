/*
 * Models a phone number split into country, area, number and extension, linked to a person by id
 * and optionally by object, with a saved state inherited from entity. Rows loaded from a DataRow
 * start Clean, while new instances start New; most property setters then call updated().
 * FullNumber joins and splits the parts as one space-separated string, and UpdateXml writes the
 * fields back out as attributes on a given node.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Xml;

namespace TransportEntities
{
	[Serializable]
	public class phone : entity
	{
		#region vars
		Guid			personID;
		person			owner;
		string			country;
		string			area;
		string			number;
		string			extension;
		PhoneType		phoneType;
		int				phoneNetwork;
		#endregion

		#region constructors
		public phone ()
		{
			savedState = EntitySavedState.New;
		}
		public phone (PhoneType phoneType, Guid personid) : this (phoneType)
		{
			personID = personid;
		}
		public phone (PhoneType phoneType) : this ()
		{
			this.phoneType = phoneType;
		}
		/// <summary>
		/// Does not chain to this(), so it sets Clean itself. A DBNull in network becomes 0, and
		/// the string columns read DBNull as an empty string, but a DBNull in person_id, phone_id
		/// or type fails its cast.
		/// </summary>
		public phone(DataRow drPhone)
		{
			personID = (Guid)drPhone["person_id"];
			number = drPhone["number"].ToString ();
			extension = drPhone["extension"].ToString(); 
			area = drPhone["area"].ToString(); 
			phoneType = (PhoneType) drPhone["type"]; 
			country = drPhone["country"].ToString(); 
			id = (Guid)drPhone["phone_id"]; 
			phoneNetwork = ((drPhone["network"] != DBNull.Value) ? (int)drPhone["network"] : 0); 
			savedState = EntitySavedState.Clean;
		}
		#endregion

		#region interface

		[XmlIgnore]
		public string FullNumber
		{
			// With area "02", number "5551234" and an empty extension, this yields "02 5551234",
			// because Trim removes the trailing space.
			get {return string.Format("{0} {1} {2}", area, number, extension).Trim (); }
			set
			{
				// Splits on single spaces: one part sets number, two set area and number, three
				// set area, number and extension. Parts not matched keep their old values, and
				// four or more parts change nothing but still reach updated().
				string[] nums = value.Trim().Split(' ');
				if (nums.Length == 1)
					number = nums.GetValue(0).ToString ();
				else if (nums.Length == 2)
				{
					number = nums.GetValue(1).ToString ();
					area = nums.GetValue(0).ToString ();
				}
				else if (nums.Length == 3)
				{
					extension = nums.GetValue(2).ToString ();
					number = nums.GetValue(1).ToString ();
					area = nums.GetValue(0).ToString ();
				}
				updated ();
			}
		}

		[XmlIgnore]
		public person Owner
		{
			get { return owner; }
			set 
			{ 
				owner = value;
				updated ();
				// A null owner leaves the previous personID in place.
				if (value!=null)
					personID = owner.Id;
			}
		}
		/// <summary>
		/// Unlike the other setters, this one does not call updated().
		/// </summary>
		public Guid PersonID
		{
			get { return personID; }
			set { personID = value;}
		}
		public string Area
		{
			get { return area; }
			set { area = value; updated (); }
		}
		public string Extension
		{
			get { return extension; }
			set { extension = value; updated (); }
		}
		public string Number
		{
			get { return number; }
			set { number = value; updated (); }
		}
		public string Country
		{
			get { return country; }
			set { country = value; updated (); }
		}
		public PhoneType PhoneType
		{
			get { return phoneType; }
			set { phoneType = value; updated (); }
		}
		public int PhoneNetwork
		{
			get { return phoneNetwork; }
			set { phoneNetwork = value; updated (); }
		}
		#endregion

		#region operators
		/// <summary>
		/// The object initializer runs after the constructor has set New, so the clone takes this
		/// savedState; id, personID and owner are not carried over.
		/// </summary>
		public phone Clone ()
		{
			return new phone (phoneType) 
			{
			area=	area,
			country=country,
			extension=extension,
			number = number,
			phoneNetwork=phoneNetwork,
			savedState = savedState
			};
		}
		/// <summary>
		/// Type, id and the person link of this instance stay as they are.
		/// </summary>
		public void Copy (phone p)
		{
			area = p.area;
			country = p.country;
			extension =p.extension;
			number = p.number;
			phoneNetwork=p.phoneNetwork;
			savedState = p.savedState;
		}
		public void UpdateXml (XmlNode xmlNode, XmlDocument xmlDoc)
		{	
			XmlAttribute xmlAttributeT = xmlDoc.CreateAttribute("phone_id");
			xmlAttributeT.Value = id.ToString();
			xmlNode.Attributes.Append(xmlAttributeT);

			// person_id is left out for an empty Guid, while every other attribute is always
			// appended; type is written as the enum's integer value.
			if (personID != Guid.Empty)
			{
				xmlAttributeT = xmlDoc.CreateAttribute("person_id");
				xmlAttributeT.Value = personID.ToString();
				xmlNode.Attributes.Append(xmlAttributeT);
			}

			xmlAttributeT = xmlDoc.CreateAttribute("type");
			xmlAttributeT.Value = ((int)phoneType).ToString ();
			xmlNode.Attributes.Append(xmlAttributeT);

			xmlAttributeT = xmlDoc.CreateAttribute("country");
			xmlAttributeT.Value = country;
			xmlNode.Attributes.Append(xmlAttributeT);

			xmlAttributeT = xmlDoc.CreateAttribute("area");
			xmlAttributeT.Value = area;
			xmlNode.Attributes.Append(xmlAttributeT);

			xmlAttributeT = xmlDoc.CreateAttribute("number");
			xmlAttributeT.Value = number;
			xmlNode.Attributes.Append(xmlAttributeT);

			xmlAttributeT = xmlDoc.CreateAttribute("network");
			xmlAttributeT.Value = phoneNetwork.ToString();
			xmlNode.Attributes.Append(xmlAttributeT);

			xmlAttributeT = xmlDoc.CreateAttribute("extension");
			xmlAttributeT.Value = extension;
			xmlNode.Attributes.Append(xmlAttributeT);
		}
		#endregion
	}
}
