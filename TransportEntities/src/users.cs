/*
 * A list of user entities that loads from a DataTable, searches by id, username, email or person
 * type, and moves to XML. ToXML writes either all users or only unsaved ones, and SaveItems
 * selects the unsaved ones as a list. Serialise and Deserialise send the list through one shared
 * XmlSerializer with optional GZip, and both calls need the same compressed flag.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Data;

namespace TransportEntities
{
    public class users : System.Collections.ArrayList
    {
        public users()
        {
           
        }

        public users(DataTable dtUsers)
        {
            foreach(DataRow dr in dtUsers.Rows)
            {
                this.Add(new user(dr));
            }

        }


        /// <summary>
        /// With save true every user is written; otherwise only users whose Saved is false. The
        /// declaration is inserted before the root after the users are added, so OuterXml starts
        /// with it.
        /// </summary>
        public string ToXML(bool save)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<users></users>");

            XmlNode userNode;

            foreach (user u in this)
            {
                if ((save || !u.Saved))
                {
                    userNode = xmldoc.CreateNode(XmlNodeType.Element, "user", "");
                    u.UpdateXml(userNode, xmldoc);
                    xmldoc.DocumentElement.AppendChild(userNode);
                }
            }

            XmlDeclaration dec = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = xmldoc.DocumentElement;
            xmldoc.InsertBefore(dec, root);

            return xmldoc.OuterXml;
        }

        #region get
        public user GetByID(Guid id)
        {
            foreach (user l in this)
            {
                if (l.Id == id)
                    return l;
            }
            return null;
        }


        /// <summary>
        /// Returns a new list holding the same user objects whose PersonType equals t; no match
        /// gives an empty list.
        /// </summary>
        public users GetByType(PersonType t)
        {
            users usersReturn = new users();

            foreach (user u in this)
            {
                if (u.PersonType == t)
                    usersReturn.Add(u);
            }

            return usersReturn;
        }

        public user GetByPersonID(Guid id)
        {
            foreach (user l in this)
            {
                if (l.Id == id)
                    return l;
            }
            return null;
        }
        /// <summary>
        /// Exact, case-sensitive comparison; returns the first match or null.
        /// </summary>
        public user GetByUsername(string username)
        {
            foreach (user l in this)
            {
                if (l.Username == username)
                    return l;
            }
            return null;
        }

        /// <summary>
        /// Compares both Email and Msguser with the same value and returns the first hit, or null.
        /// </summary>
        public user GetByEmail(string email)
        {
            foreach (user l in this)
            {
                if (l.Email == email || l.Msguser == email)
                    return l;
            }
            return null;
        }

        /// <summary>
        /// Checks only EmailThree.
        /// </summary>
        public user GetByEmail3(string email)
        {
            foreach (user l in this)
            {
                if (l.EmailThree == email)
                    return l;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// The returned list shares the user objects, so edits made through it change this list's
        /// entries too.
        /// </summary>
        public users SaveItems()
        {
            users usersRet = new users();

            foreach (user u in this)
            {
                if (!u.Saved)
                    usersRet.Add(u);
            }

            return usersRet;
        }

        private static XmlSerializer serialiser;
        /// <summary>
        /// Built once and kept, and the extra types listed must include every
        /// type that can appear inside the list or serialisation fails.
        /// </summary>
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                return serialiser ?? (serialiser = new XmlSerializer(typeof(users), new Type[] { typeof(user), typeof(client), typeof(driver), typeof(contact), typeof(charge), typeof(bill),
                    typeof(address), typeof(phone),typeof(jobLeg),typeof(jobSummary),typeof(chargeType)}));
            }
        }

        /// <summary>
        /// Builds the stream over the decompressed bytes when compressed is true, otherwise over
        /// the input as given.
        /// </summary>
        public static users Deserialise(byte[] busers, bool compressed)
        {
            MemoryStream ms;

            if (compressed)
                ms = new MemoryStream(GZipTest.GZipDecompress(busers));
            else
                ms = new MemoryStream(busers);

            return (users)Serialiser.Deserialize(ms);
        }

        /// <summary>
        /// Serialises to memory first and compresses the finished bytes only when compressed is
        /// true.
        /// </summary>
        public static byte[] Serialise(users users, bool compressed)
        {

            MemoryStream ms = new MemoryStream();
            Serialiser.Serialize(ms, users);

            byte[] b;

            if (compressed)
                b = GZipTest.GZipCompress(ms.ToArray());
            else
                b = ms.ToArray();

            return b;
        }        

    }

}
