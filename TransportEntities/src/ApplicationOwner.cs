/*
 * Serialises an application owner, a kind of person, in one of two ways: as a small XML string of
 * pending changes, or as a byte array through XmlSerializer. ToXML wraps the person in a people
 * root only when it has unsaved changes. Serialise reuses one serializer that all instances share.
 */
using System;
using System.Data ;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for applicationOwner.
	/// </summary>
    [Serializable]
    public class applicationOwner:person
    {
        public applicationOwner()
            : base()
        {
        }

        public applicationOwner(PersonType personType)
            : base(personType)
        {
        }

        public applicationOwner(DataRow drPerson)
            : base(drPerson)
        {
        }

        /// <summary>
        /// Returns a people document that starts with an XML declaration. When savedState is Clean
        /// the root stays empty; otherwise it holds one person element whose content comes from the
        /// inherited UpdateXml.
        /// </summary>
        public string ToXML()
        {
            XmlDocument xmlDoc=new XmlDocument();
            xmlDoc.LoadXml("<people></people>");
            if (savedState != EntitySavedState.Clean)
            {
                XmlNode xmlPerson = xmlDoc.CreateNode(XmlNodeType.Element, "person", "");
                UpdateXml(xmlPerson, xmlDoc);
                xmlDoc.DocumentElement.AppendChild(xmlPerson);

            }

            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(xmldecl, root);
            return xmlDoc.OuterXml;
        }
        /// <summary>
        /// Shared serializer, created on the first Serialise call and reused by every later call.
        /// </summary>
        private static XmlSerializer serialiser;
        public byte[] Serialise()
        {
            byte[] b = null;
            using (MemoryStream ms = new MemoryStream())
            {
                // The extra types tell the serializer which further classes it must handle when it
                // writes the object graph.
                XmlSerializer s = serialiser ?? (serialiser = new XmlSerializer(typeof(applicationOwner), new Type[] { typeof(charge), typeof(bill), typeof(address), typeof(phone), typeof(jobLeg),typeof(lookup),typeof (jobSummary)}));
                s.Serialize(ms, this);
                b = ms.ToArray();
            }
            return b;
        }
    }
}
