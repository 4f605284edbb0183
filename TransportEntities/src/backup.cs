/*
 * A backup record holding a location, a creation time and the login that made it, built either
 * fresh or from a database row. UpdateXml writes the record's own fields as attributes, then
 * passes the same node to the login's UpdateXml.
 */
using System;
using System.Xml;

namespace TransportEntities
{
    [Serializable]
    public class backup: entity
    {
        private string location;
        private DateTime created;
        private login login;


        #region Constructors
        /// <summary>
        /// A new record takes the current login from cache and stamps the current time; the
        /// location text joins month and year without padding, so month 3 and month 12 give names
        /// of different length.
        /// </summary>
        public backup()
        {
            login = cache.Logins.CurrentLogin;
            created = DateTime.Now;
            location = string.Format("New Location {0}{1}", DateTime.Now.Month.ToString(),DateTime.Now.Year.ToString());
        }

        /// <summary>
        /// Reads the backup columns and builds the login from the same row, then marks the record
        /// Clean because it holds exactly the stored values.
        /// </summary>
        public backup(System.Data.DataRow datarowBackup)
        {
            location = datarowBackup["location"].ToString();
            id = (Guid)datarowBackup["backup_id"];
            created = (DateTime)datarowBackup["backup_created"];
            deleted = (bool)datarowBackup["backup_deleted"];
            login = new login(datarowBackup);
            savedState = EntitySavedState.Clean;
        }
        #endregion

        #region get set

        public EntitySavedState SavedState
        {
            get { return savedState; }
        }


        #endregion


        #region IXMLUpdateable Members


        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            
            XmlAttribute xmlId = xmlDoc.CreateAttribute("backup_id");
            xmlId.Value = id.ToString();
            xmlNode.Attributes.Append(xmlId);

            XmlAttribute xmlLocation = xmlDoc.CreateAttribute("location");
            xmlLocation.Value = location.ToString();
            xmlNode.Attributes.Append(xmlLocation);

            XmlAttribute xmlCreated = xmlDoc.CreateAttribute("backup_created");
            // The "f" pattern gives a long date with a short time in the cache's culture, so
            // seconds are not written.
            xmlCreated.Value = created.ToString("f", cache.MyCultureInfo);
            xmlNode.Attributes.Append(xmlCreated);
            
            
            XmlAttribute xmlDeleted = xmlDoc.CreateAttribute("backup_deleted");
            xmlDeleted.Value = deleted ? "1": "0" ;
            xmlNode.Attributes.Append(xmlDeleted);
            
    
            login.UpdateXml(xmlNode, xmlDoc);
        }



        #endregion


        public string Location
        {
            get { return location; }
            set
            {
                updated();
                location = value;
            }
        }


        public login Login
        {
            get { return login; }
            set { }
        }

        public DateTime Created
        {
            get { return created; }
            set { }
        }

    }
}
