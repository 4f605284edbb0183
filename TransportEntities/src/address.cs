/*
 * Holds one postal address with optional map coordinates, and converts it between database rows,
 * comma-separated text, display strings and XML attributes. An address is built one of three ways:
 * empty with the Business type, by splitting a comma-separated string, or from a DataRow, which
 * marks it Clean rather than New. Most property setters call the inherited updated() after storing
 * the value. ToXML wraps UpdateXml's attributes in an addresses root element, and GetVEAddress
 * packs the fields into a single line for geocoding-style lookups.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace TransportEntities
{
    [Serializable()]
    public class address:entity
    {
        private string street;
        private string town;
        private string county;
        private string country;
        private string postcode;
        private string fulladdress;
        private string name;
        private AddressType addressType;
        private Guid personid;
        /// <summary>
        /// Filled from the logitude column and written out as the longitude attribute, so x is the
        /// east-west coordinate.
        /// </summary>
        private double x;
        /// <summary>
        /// Filled from the latitude column and written out as the latitude attribute.
        /// </summary>
        private double y;
        private bool addressbook;

        public address()
        {
            // The text fields start as empty strings, so the != string.Empty checks in LongAddress
            // and FullAddress skip them. name and fulladdress stay null.
            addressType = AddressType.Business;
            this.savedState = EntitySavedState.New;
            street = String.Empty;
            town = String.Empty;
            county = String.Empty;
            country = String.Empty;
            postcode = String.Empty;
        }

        public address(AddressType addressType)
            : this()
        {
            this.addressType = addressType;
        }

        public address(string stringAddress)
            : this()
        {
            // With fewer than four parts, the pieces fill street, town and country in that order.
            // For example, "1 High St, Leeds, UK" gives those three values. postcode and county
            // are never set here, and a null argument throws on Split.
            string[] addressarray = stringAddress.Split(new char[] { ',' });
            if (addressarray.Length > 0)
                street = addressarray.GetValue(0).ToString().Trim();
            if (addressarray.Length > 1)
                town = addressarray.GetValue(1).ToString().Trim();
            if (addressarray.Length > 2)
                country = addressarray.GetValue(2).ToString().Trim();
            // With four or more parts, the first two become a two-line street and the next two
            // become town and country. For example, "Flat 2, 1 High St, Leeds, UK" gives street
            // "Flat 2" plus a newline plus "1 High St", town "Leeds" and country "UK". Any fifth
            // or later part is dropped.
            if (addressarray.Length > 3)
            {
                street = street + System.Environment.NewLine + addressarray.GetValue(1).ToString().Trim();
                town = addressarray.GetValue(2).ToString().Trim();
                country = addressarray.GetValue(3).ToString().Trim();
            }
        }

        /// <summary>
        /// This constructor does not chain to this(), so every field not read from the row keeps
        /// its CLR default. A column missing from the row's table throws ArgumentException, and a
        /// column of an unexpected type throws on the cast.
        /// </summary>
        public address(System.Data.DataRow drAddress)
        {

            personid = (drAddress["person_id"] == DBNull.Value) ? Guid.Empty : (Guid)drAddress["person_id"];
            town = drAddress["town"].ToString();
            street = drAddress["street"].ToString();
            // Stored line breaks are normalised to Environment.NewLine, which is the separator the
            // string constructor, FullAddress and GetVEAddress all use for multi-line streets.
            street = street.Replace("\n", System.Environment.NewLine);
            postcode = drAddress["postcode"].ToString();
            county = drAddress["county"].ToString();
            country = drAddress["country"].ToString();
            addressType = (drAddress["type"] == DBNull.Value) ? AddressType.Business : (AddressType)drAddress["type"];
            id = (drAddress["address_id"] == DBNull.Value) ? Guid.Empty : (Guid)drAddress["address_id"];
            if (!(drAddress["logitude"] == DBNull.Value))
                x = (double)drAddress["logitude"];
            if (!(drAddress["latitude"] == DBNull.Value))
                y = (double)drAddress["latitude"];
            if (!(drAddress["full_address"] == DBNull.Value))
                fulladdress = drAddress["full_address"].ToString();
            if (!(drAddress["address_name"] == DBNull.Value))
                name = drAddress["address_name"].ToString();
            if (!(drAddress["addressbook"] == DBNull.Value))
                addressbook = (bool)drAddress["addressbook"];
            // Marked Clean because the values have just come from storage.
            savedState = EntitySavedState.Clean;
        }

		// Properties
        [XmlIgnore()]
        public string LongAddress
        {
            // Joins the non-empty fields with ", " and then strips the trailing separator. For
            // example, street "1 High St", town "Leeds" and postcode "LS1" build "1 High St,
            // Leeds, LS1, ". Trim removes the final space and TrimEnd removes the comma, giving "1
            // High St, Leeds, LS1".
            get
            {
                System.Text.StringBuilder sbAddress = new System.Text.StringBuilder();
                sbAddress.Append((street != string.Empty) ? street + ", " : string.Empty);
                sbAddress.Append((town != string.Empty) ? town + ", " : string.Empty);
                sbAddress.Append((county != string.Empty) ? county + ", " : string.Empty);
                sbAddress.Append((country != string.Empty) ? country + ", " : string.Empty);
                sbAddress.Append((postcode != string.Empty) ? postcode + ", " : string.Empty);
                return sbAddress.ToString().Trim().TrimEnd(new char[] { ',' });
            }
        }

        [XmlIgnore()]
        public string FullAddress
        {
            // Puts each non-empty field on its own line. Trim removes the last line break, so
            // there is no trailing newline.
            get
            {
                System.Text.StringBuilder sbAddress = new System.Text.StringBuilder();
                sbAddress.Append((street != string.Empty) ? street + System.Environment.NewLine : string.Empty);
                sbAddress.Append((town != string.Empty) ? town + System.Environment.NewLine : string.Empty);
                sbAddress.Append((county != string.Empty) ? county + System.Environment.NewLine : string.Empty);
                sbAddress.Append((country != string.Empty) ? country + System.Environment.NewLine : string.Empty);
                sbAddress.Append((postcode != string.Empty) ? postcode + System.Environment.NewLine : string.Empty);
                return sbAddress.ToString().Trim().TrimEnd(new char[] { ',' });
            }
            // Parses the value exactly like the string constructor, including the four-part
            // two-line street. postcode and county are left unchanged.
            set
            {
                string[] addressarray = value.Split(new char[] { ',' });
                if (addressarray.Length > 0)
                    street = addressarray.GetValue(0).ToString().Trim();
                if (addressarray.Length > 1)
                    town = addressarray.GetValue(1).ToString().Trim();
                if (addressarray.Length > 2)
                    country = addressarray.GetValue(2).ToString().Trim();
                if (addressarray.Length > 3)
                {
                    street = street + System.Environment.NewLine + addressarray.GetValue(1).ToString().Trim();
                    town = addressarray.GetValue(2).ToString().Trim();
                    country = addressarray.GetValue(3).ToString().Trim();
                }
                updated();
            }
        }

        public string Postcode
        {
            get
            {
                return postcode;
            }
            set
            {
                postcode = value;
                updated();
            }
        }

        public string Street
        {
            get
            {
                return street;
            }
            set
            {
                street = value;
                updated();
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                updated();
            }
        }

        public string Town
        {
            get
            {
                return town;
            }
            set
            {
                town = value;
                updated();
            }
        }

        public string Country
        {
            get
            {
                return country;
            }
            set
            {
                country = value;
                updated();
            }
        }

        public string County
        {
            get
            {
                return county;
            }
            set
            {
                county = value;
                updated();
            }
        }

        public AddressType AddressType
        {
            get
            {
                return addressType;
            }
            set
            {
                addressType = value;
            }
        }

        public Guid PersonID
        {
            get
            {
                return personid;
            }
            set
            {
                personid = value;
            }
        }

        public bool Addressbook
        {
            get
            {
                return addressbook;
            }
            set
            {
                addressbook = value;
                updated();
            }
        }

        public double X
        {
			get
			{
				return x;
			}
			set
			{
                x = value;
                updated();
			}
        }

        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
                updated();
            }
        }

        [XmlIgnore()]
        public string LatLong 
        {
             get
            {
                 // Prints x then y with the current culture's number format. Since x comes from
                 // the logitude column, the longitude value comes first, e.g. "-1.5 53.8".
                 return String.Format("{0} {1}",x.ToString(),y.ToString());
	         }
        }

        /// <summary>
        /// When newitem is true, this object keeps its own id, so the copy can be saved as a
        /// separate record. Otherwise it takes the source's id. isDirty is taken from the source
        /// instead of being set by updated().
        /// </summary>
        public void Copy(address oldAddress, bool newitem)
        {
            addressType = oldAddress.addressType;
            country = oldAddress.country;
            county = oldAddress.county;
            personid = oldAddress.personid;
            street = oldAddress.street;
            town = oldAddress.town;
            postcode = oldAddress.postcode;
            x=oldAddress.x;
            y=oldAddress.y;
            if (!newitem)
            {
                id = oldAddress.id;
            }
            isDirty = oldAddress.isDirty;
        }

        public string GetVEAddress()
        {
            System.Text.StringBuilder sbAddress = new System.Text.StringBuilder();
            // Multi-line streets are flattened to comma-separated parts, and only the first two
            // parts are kept. For example, "Flat 2" plus a newline plus "1 High St", with town
            // "Leeds", postcode "LS1" and country "UK", gives "Flat 2, 1 High St, Leeds LS1, UK".
            string s = street.Replace(System.Environment.NewLine, ",");
            string[] arrStreet = s.Split(new char[] { ',' });
            sbAddress.Append((arrStreet.Length > 0) ? arrStreet[0] : "");
            // An empty street splits to one empty part, so no leading ", " is added and the result
            // starts with the town.
            if (sbAddress.Length > 0) sbAddress.Append(", ");
            if (arrStreet.Length > 1)
                sbAddress.Append(arrStreet[1] + ", ");
            sbAddress.Append(town + " " + postcode);
            // Avoids a doubled comma when town and postcode are both empty. For example, street "1
            // High St" alone gives "1 High St,  ", which trims to end in ",", so no separator is
            // added. The final TrimEnd then leaves "1 High St".
            if (!(sbAddress.ToString().Trim().EndsWith(","))) sbAddress.Append(", ");
            sbAddress.Append(country);
            return sbAddress.ToString().Trim().TrimEnd(new char[] { ',' });
        }

        public string ToXML()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<addresses></addresses>");
            // When Saved is true, only the empty addresses root element is returned.
            if (!this.Saved)
            {
                XmlNode node = doc.CreateNode(XmlNodeType.Element, "address", "");
                this.UpdateXml(node, doc);
                doc.DocumentElement.AppendChild(node);
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Writes the fields as attributes on the given node, which must belong to xmlDoc because
        /// the attributes are created from it. type is written as the enum's integer value, and
        /// addressbook is written as "True" or "False".
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute xa = xmlDoc.CreateAttribute("address_id");
            xa.Value = this.id.ToString();
            xmlNode.Attributes.Append(xa);
            XmlAttribute xt = xmlDoc.CreateAttribute("type");
            xt.Value = ((int)this.addressType).ToString();
            xmlNode.Attributes.Append(xt);
            XmlAttribute xc = xmlDoc.CreateAttribute("country");
            xc.Value = this.country;
            xmlNode.Attributes.Append(xc);
            XmlAttribute xco = xmlDoc.CreateAttribute("county");
            xco.Value = this.county;
            xmlNode.Attributes.Append(xco);
            XmlAttribute xp = xmlDoc.CreateAttribute("postcode");
            xp.Value = this.postcode;
            xmlNode.Attributes.Append(xp);
            XmlAttribute xs = xmlDoc.CreateAttribute("street");
            xs.Value = this.street;
            xmlNode.Attributes.Append(xs);
            XmlAttribute xa1 = xmlDoc.CreateAttribute("address_name");
            xa1.Value = this.name;
            xmlNode.Attributes.Append(xa1);
            XmlAttribute xt1 = xmlDoc.CreateAttribute("town");
            xt1.Value = this.town;
            xmlNode.Attributes.Append(xt1);
            XmlAttribute xl = xmlDoc.CreateAttribute("latitude");
            // Numbers are written with the current culture's format, which is the same formatting
            // as LatLong.
            xl.Value = this.y.ToString();
            xmlNode.Attributes.Append(xl);
            XmlAttribute xlo = xmlDoc.CreateAttribute("longitude");
            xlo.Value = this.x.ToString();
            xmlNode.Attributes.Append(xlo);
            XmlAttribute xlb = xmlDoc.CreateAttribute("addressbook");
            xlb.Value = this.addressbook.ToString();
            xmlNode.Attributes.Append(xlb);
            // person_id is written only when an owner is set, so an address with no person has no
            // person_id attribute at all.
            if (this.personid != Guid.Empty)
            {
                XmlAttribute xap = xmlDoc.CreateAttribute("person_id");
                xap.Value = this.personid.ToString();
                xmlNode.Attributes.Append(xap);
            }
        }
    }
}
