/*
 * Stores one lookup item: a description, the id of the lookup it belongs to and an item type.
 * Items are read from a database row, written as XML attributes named like the columns the row
 * constructor reads, and ordered by id.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
namespace TransportEntities
{
    [Serializable]
    public class lookupItem : entity, IComparable
    {
        private Guid lookupId;
        private string desciption;

        private lookupItemType type;

        public lookupItem()
        {
        }

        /// <summary>
        /// Every column is read by index with no existence check; only lookup_item_deleted may be
        /// null, and null counts as not deleted.
        /// </summary>
        public lookupItem(DataRow drLookup)
        {
            desciption = drLookup["description"].ToString();
            id = (Guid)drLookup["lookup_item_id"];
            lookupId = (Guid)drLookup["lookup_id"];
            // Unboxes straight to the enum, so the column must hold a boxed value of the enum's
            // underlying type or this throws InvalidCastException.
            type = (lookupItemType)drLookup["lookup_item_type_id"];
            deleted = drLookup["lookup_item_deleted"] != DBNull.Value && (Boolean)drLookup["lookup_item_deleted"];
        }

        public string Description
        {
            get { return this.desciption; }
            // Only Description calls updated(); changing Type or LookupId is not reported.
            set { this.desciption = value; updated(); }
        }

        public lookupItemType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public Guid LookupId
        {
            get { return lookupId; }
            set { lookupId = value; }
        }

        [XmlIgnore]
        public lookupItem Obj { get { return this; } }

        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute xmlNodeAttrib = xmlDoc.CreateAttribute("lookup_item_id");
            xmlNodeAttrib.Value = this.Id.ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("lookup_item_type_id");
            xmlNodeAttrib.Value = ((int)type).ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("description");
            xmlNodeAttrib.Value = this.desciption;
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("lookup_item_deleted");
            // Deleted is written as "1" or "0", and the type as its integer value, matching what
            // the row constructor reads.
            xmlNodeAttrib.Value = this.deleted ? "1" : "0";
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("lookup_id");
            xmlNodeAttrib.Value = this.lookupId.ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);
        }
        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Ordered by id only; a null or non-lookupItem argument throws ArgumentException.
            if (obj is lookupItem)
            {
                lookupItem l = (lookupItem)obj;
                return this.id.CompareTo(l.id);
            }
            else throw new ArgumentException("object is not a lookupItem");
        }

        #endregion
    }
}
