/*
 * A list of bill entities with an optional charges list and owning person. It loads either from
 * one table or from a table set in which the second table holds bills and the first holds charges.
 * Changed reports unsaved edits, and ToXML writes only unsaved bills. Serialise and Deserialise
 * send the list through a shared XmlSerializer with optional GZip.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Data;

namespace TransportEntities
{
    [Serializable]
    public class bills : System.Collections.ArrayList
    {
        private person person;
        [XmlIgnore]
        public  charges Charges;
			
		public bills() : base()
        {
        }

        #region get
        [XmlIgnore]
        public bool Changed
        {
            // True as soon as any bill's SavedState is not Clean; an empty list reports false.
            get
            {
                foreach (bill i in this)
                {
                    if (i.SavedState != EntitySavedState.Clean)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Only this constructor sets the person field.
        /// </summary>
        public bills(person p):this()
        {
            person = p;
        }

        public bills(DataTable datatableBills)
        {
            foreach (DataRow dr in datatableBills.Rows)
            {
                Add(new bill(dr));
            }
        }

        /// <summary>
        /// Passes owner to each bill but does not store it on the list.
        /// </summary>
        public bills(System.Data.DataTable datatableBills,person owner)
        {
            foreach (System.Data.DataRow dr in datatableBills.Rows)
            {
                Add(new bill(dr,owner));
            }
        }

        /// <summary>
        /// Table order matters: index 1 is read as bills through the single-table constructor
        /// before index 0 is read into Charges. A collection with fewer than two tables throws.
        /// </summary>
        public bills(System.Data.DataTableCollection datatablecollectionBills) : this(datatablecollectionBills[1])
        {
            this.Charges = new charges(datatablecollectionBills[0]);
        }

        #endregion

        #region get

        public bill ByID(Guid billid)
        {
            foreach (bill b in this)
            {
                if (b.Id == billid)
                    return b;
            }
            return null;
        }
        #endregion


        /// <summary>
        /// Builds a new list of copied bills; Charges and person are not carried over, so the copy
        /// has neither.
        /// </summary>
        public bills Copy()
        {
            bills newbills = new bills();
            foreach (bill b in this)
            {
                newbills.Add(b.Copy());
            }

            return newbills;
        }


        public override int Add(object value)
        {
            return base.Add(value);
        }


        #region Serialise

        /// <summary>
        /// Emits a bills root with one bill element for each bill whose Saved is false.
        /// </summary>
        public string ToXML()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<bills></bills>");

            XmlNode componentsNode;

            foreach (bill n in this)
            {
                if (!n.Saved)
                {
                    componentsNode = xmldoc.CreateNode(XmlNodeType.Element, "bill", "");
                    n.UpdateXml(componentsNode, xmldoc);
                    xmldoc.DocumentElement.AppendChild(componentsNode);
                }
            }

            return xmldoc.OuterXml;
        }

        public static bills Deserialise(byte[] b, bool compressed)
        {
            if (compressed)
                b = GZipTest.GZipDecompress(b);

            using (System.IO.MemoryStream ms = new MemoryStream(b))
            {
                return (bills)Serialiser.Deserialize(ms);
            }
        }

        /// <summary>
        /// Static, taking the list as a parameter; compression is applied after the stream is
        /// closed, to the finished XML bytes.
        /// </summary>
        public static byte[] Serialise(bills l, bool compressed)
        {
            byte[] saveData;
            using (System.IO.MemoryStream ms = new MemoryStream())
            {
                Serialiser.Serialize(ms, l);
                saveData = ms.ToArray();
            }

            if (compressed)
                saveData = GZipTest.GZipCompress(saveData);

            return saveData;
        }

        private static XmlSerializer serialiser;
        /// <summary>
        /// Built once and kept; only bill is registered as an extra type.
        /// </summary>
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                return serialiser ?? (serialiser = new XmlSerializer(typeof(bills), new Type[] { typeof(bill) }));
            }
        }


        #endregion
    }

}
