/*
 * Keeps people in an untyped list, loads them and their addresses from DataTables, and replaces or
 * appends people by Id. Addresses have to be loaded after the people rows, because each address is
 * attached through GetByID to a person already in the list. ToXML sends only people not yet saved,
 * and the static Serialiser with the GZip helpers turns the list into bytes and back.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml.Serialization;
using System.IO;

namespace TransportEntities
{
    [Serializable]
    public class people : ArrayList
    {
        public people() : base() { }

        public people(DataTable datatablePeople)
        {
            foreach (DataRow dr in datatablePeople.Rows)
            {
                Add(new person(dr));
            }
        }

        /// <summary>
        /// An address whose PersonID matches no person makes GetByID return null, so the Addresses
        /// call throws a NullReferenceException.
        /// </summary>
        public void LoadAddresses(DataTable datatablePeopleAddresses)
        {
            address a;
            foreach (DataRow dr in datatablePeopleAddresses.Rows)
            {
                a = new address(dr);
                GetByID(a.PersonID).Addresses.Add(a);
            }
        }
        
        /// <summary>
        /// A linear scan that returns the first match, or null.
        /// </summary>
        public person GetByID(Guid id)
        {
            foreach (person p in this)
            {
                if (p.Id == id)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Scans the whole list and keeps the last index with the same Id. That entry is replaced
        /// at the same position, so the order is kept; otherwise the person is appended.
        /// </summary>
        public void AddPerson(person ps)
        {
            int exists = -1;
            int count = 0; 
            while (count < Count)
            {
                if ((this[count] as person).Id == ps.Id)
                    exists = count;
                else
                {
                }

                count++;
            }

            if (exists != -1)
            {
                //update it with the new entity
                RemoveAt(exists);
                Insert(exists, ps);                
            }
            else
                Add(ps);
        }

        /// <summary>
        /// Only people whose Saved flag is false are written, so an all-saved list gives an empty
        /// people element.
        /// </summary>
        public string ToXML()
        {
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.LoadXml("<people></people>");

            System.Xml.XmlNode xmlNode;
            foreach (person p in this)
            {
                if (!p.Saved)
                {
                    xmlNode = xdoc.CreateNode(System.Xml.XmlNodeType.Element, "person", "");
                    p.UpdateXml(xmlNode, xdoc);
                    xdoc.DocumentElement.AppendChild(xmlNode);
                }
            }

            return xdoc.OuterXml;
        }

        public static people Deserialise(byte[] b, bool compressed)
        {
            if (compressed)
                b = GZipTest.GZipDecompress(b);

            using (MemoryStream mem = new MemoryStream(b))
            {
                return (people)Serialiser.Deserialize(mem);
            }
        }

        public static byte[] Serialise(people p, bool compressed)
        {
            byte[] b;
            using (MemoryStream mem = new MemoryStream())
            {
                Serialiser.Serialize(mem, p);
                b = mem.ToArray();
            }

            if (compressed)
                b = GZipTest.GZipCompress(b);

            return b;
        }

        private static XmlSerializer serialiser;
        [XmlIgnore()]
        public static XmlSerializer Serialiser
        {
            get
            {
                return serialiser ?? (serialiser = new XmlSerializer(typeof(people), new Type[] { typeof(person) }));
            }
        }

    }
}
