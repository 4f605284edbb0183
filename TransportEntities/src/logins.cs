/*
 * Holds login records in an untyped list and answers queries over them. The list is filled from a
 * DataTable, one login per row. ByKey and ById return the first match or null, and LoginTypeCount
 * counts entries by their user's PersonType. CurrentLogin matches against the string form of
 * cache.currentLogin, and ToXML and SaveItems walk the same list.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Serialization;
using System.Xml;

namespace TransportEntities
{
    public class logins : ArrayList
    {
        public logins(){}
        /// <summary>
        /// Row order is kept: each row becomes one login appended in sequence, and an empty table
        /// gives an empty collection.
        /// </summary>
        public logins(DataTable dtLogins)
        {
            foreach (DataRow dr in dtLogins.Rows)
            {
                this.Add(new login(dr));
            }
        }
        public int LoginTypeCount(PersonType type)
        {
            int count = 0;
            foreach (login log in this)
            {
                if (log.User.PersonType == type) count++;
            }
            return count;
        }
        /// <summary>
        /// Return the login that was used to log in with.
        /// </summary>
        /// <returns></returns>
        [XmlIgnore]
        public login CurrentLogin
        {
            get
            {
                foreach (login log in this)
                {
                    // A deleted login is skipped even when its Key matches, so only a live entry
                    // with the current key is returned; with none, the result is null.
                    if (log.Key == cache.currentLogin.ToString() && !log.Deleted) return log;
                }
                return null;
            }
        }
        public login ByKey(String value)
        {
            foreach (login log in this)
            {
                if (log.Key == value) return log;
            }
            return null;
        }
        public login ById(Guid id)
        {
            foreach (login log in this)
            {
                if (log.Id == id) return log;
            }
            return null;
        }
        public String ToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<logins></logins>");
            foreach (login p in this)
            {
                XmlNode xmlNode = xmlDoc.CreateNode(
                    XmlNodeType.Element,  //The type of node to create.
                    "login",             //The name we give the node.
                    "");                  //The namespace we give the node.
                //add stuff to the node.
                p.UpdateXml(xmlNode, xmlDoc);
                xmlDoc.DocumentElement.AppendChild(xmlNode);
            }
            // The declaration is inserted before the root only after every child is appended, so
            // the output is the ISO-8859-1 declaration, then a logins element with one login child
            // per entry.
            XmlDeclaration declaration = xmlDoc.CreateXmlDeclaration("1.0", "ISO-8859-1", null);
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(declaration, root);
            return xmlDoc.OuterXml;
        }
        public logins SaveItems()
        {
            logins toSave = new logins();
            foreach (login tempLogin in this)
            {
                // Entries are shared, not copied, so changes to a returned login show in this
                // collection too.
                if (!tempLogin.Saved) toSave.Add(tempLogin);
            }
            return toSave;
        }
    }
}
