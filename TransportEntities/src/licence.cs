/*
 * Represents a licence whose terms (user count, days, licence type and activation date) are held
 * both as fields and as a '#'-separated key string. The data-row constructor either reads the
 * terms from separate columns and rebuilds the key, or reads a single licence_data column,
 * decrypts it with RijndaelSimple and parses the key back into fields. UpdateXml writes the
 * encrypted key under that same attribute name. The end date and remaining days derive from the
 * activation date plus Days. makeDBname turns a user identity into a name that IsValidUser
 * compares against.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Xml;
using TransportEntities;

namespace TransportEntities
{
	public class licence : entity
	{
        private DateTime active_date;
        private int days;
        private int licenceID;
        private LicenceType type;
        private int users;
        private string key;
        private string actualKey;
        private string system_db;
        private string userIdentity;
        /// <summary>
        /// Maps digit 0 to A through digit 9 to J for makeDBname.
        /// </summary>
        char[] letterarray = new char[]{'A','B','C','D','E','F','G','H','I','J'};

        public licence()
		{
		}

		public licence(DataRow datarowLicence)
		{
            // More than one column means the terms are read column by column; otherwise the single
            // licence_data value holds the key.
            if (datarowLicence.ItemArray.Length > 1)
            {
                days = (int)datarowLicence["days"];
                users = (int)datarowLicence["users"];
                userIdentity = datarowLicence["user_identity"].ToString();
                type = (LicenceType)datarowLicence["type"];
                active_date = datarowLicence["active"] != DBNull.Value ? (DateTime)datarowLicence["active"] : DateTime.MinValue;
                if (datarowLicence.Table.Columns.Contains("key"))
                    actualKey = datarowLicence["key"] != DBNull.Value ? datarowLicence["key"].ToString() : string.Empty;
                if (datarowLicence.Table.Columns.Contains("system_db"))
                    system_db = datarowLicence["system_db"] != DBNull.Value ? datarowLicence["system_db"].ToString() : string.Empty;
                // The key layout is users#days#type#date, the order populate reads back. For
                // example, 5 users, 30 days and type 1 give 5#30#1# followed by the date in the f
                // format.
                key = users + "#" + days + "#" + (int)type + "#" + active_date.ToString("f");
            }
            else
            {
                try
                {
                    // If decryption throws, the raw column text is used as the key instead.
                    key = RijndaelSimple.Decrypt(datarowLicence["licence_data"].ToString().Trim());
                }
                catch
                {
                    key = datarowLicence["licence_data"].ToString();
                }
                populate();
            }
            savedState = EntitySavedState.Clean;
        }

        public licence(byte[] bLicence)
        {
            // A constructor cannot replace this, so the fields of the deserialised instance are
            // copied in through Copy.
            using(System.IO.MemoryStream m = new System.IO.MemoryStream(bLicence))
            {
                XmlSerializer s = new XmlSerializer(typeof(licence));
                licence l = (licence)s.Deserialize(m);
                Copy(l);
            }
        }

		public licence(string sLicence)
		{
			// The input needs at least users#days#type. The activation date is set to now before
			// populate and then appended, so 5#30#1 becomes 5#30#1# plus the current time.
			key = sLicence;
            active_date = DateTime.Now;
            populate();
            savedState = EntitySavedState.New;
            key += "#" + active_date.ToString("f");
		}

        public void Activate()
        {
            // Rebuilds the key with the current time but leaves active_date unchanged, so
            // ActiveDate and the date in the key can differ until the key is parsed again.
            key = users + "#" + days + "#" + (int)type + "#" + DateTime.Now.ToString("f");
        }

        public void Copy(licence l)
        {
            active_date = l.active_date;
            actualKey = l.actualKey;
            days = l.days;
            deleted = l.deleted;
            key = l.key;
            licenceID = l.licenceID;
            savedState = l.savedState;
            system_db = l.system_db;
            type = l.type;
            userIdentity = l.userIdentity;
            users = l.users;
        }

        private void populate()
        {
            // Index 0 is users, 1 is days and 2 is type. Fewer than three parts or non-numeric
            // values make GetValue or int.Parse throw. The date part is optional.
            string[] data = key.Split('#');
            days = int.Parse(data.GetValue(1).ToString());
            users = int.Parse(data.GetValue(0).ToString());
            type = (LicenceType)int.Parse(data.GetValue(2).ToString());
            if (data.Length > 3)
                active_date = DateTime.Parse(data.GetValue(3).ToString());
        }

        public string makeDBname(string val)
        {
            string name = string.Empty;
            val = val.Replace("'", "");
            // Each digit becomes its letter and any other character is kept as is; after a
            // non-digit, the name built so far is trimmed. With apostrophes removed, 12a'3 gives
            // BCaD_db.
            for (int i = 0; i < val.Length; i++)
            {
                try
                {
                    name += letterarray[Int32.Parse(val.ToCharArray().GetValue(i).ToString())];
                }
                catch (Exception)
                {
                    name += val.ToCharArray().GetValue(i);
                    name = name.Trim();
                }
            }

            return name + "_db";
        }
        public bool IsValidUser(string dbname)
        {
            // Valid when the given name equals the one derived from UserIdentity. A null
            // UserIdentity makes the Replace call in makeDBname throw.
            return (makeDBname(UserIdentity) == dbname);
        }

		public DateTime ActiveDate
		{
			get
			{
				return active_date;
			}
			set
			{
				active_date = value;
			}
		}

        [XmlIgnore]
        public DateTime DeactiveDate
        {
            get
            {
                // Activation date plus Days; the setter discards any value.
                return active_date.AddDays(days);
            }
            set
            {
            }
        }

        public LicenceType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

		[XmlIgnore]
        public int RemainingDays
        {
            get
            {
                // Counts whole days from activation until the count reaches now, rounding part
                // days up. Activated 2.5 days ago with 30 days gives i = 3 and 27 remaining. A
                // future activation date gives i = 0, and past expiry the result is negative, for
                // example -10 at 40 days in.
                int i = 0;
                while (active_date.AddDays(i) < DateTime.Now)
                {
                    i++;
                }
                return days - i;
            }
            set
            {
            }
        }

        public int UserCount
        {
            get
            {
                return users;
            }
            set
            {
                users = value;
            }
        }

        public int Days
        {
            get
            {
                return days;
            }
            set
            {
                days = value;
            }
        }

        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }


        public string ActualKey
        {
            get
            {
                return actualKey;
            }
            set
            {
                actualKey = value;
            }
        }

        public string UserIdentity
        {
            get
            {
                return userIdentity;
            }
            set
            {
                userIdentity = value;
            }
        }

        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute xmlattributeLicenceData = xmlDoc.CreateAttribute("licence_data");
            // The key is encrypted here, and the single-column data-row constructor decrypts the
            // same attribute.
            xmlattributeLicenceData.Value = RijndaelSimple.Encrypt(key);
            xmlNode.Attributes.Append(xmlattributeLicenceData);

        }

        /// <summary>
        /// Returns true whether or not a person type is given.
        /// </summary>
        public bool AllowedPersonType(TransportEntities.PersonType? personType)
        {
            if (personType.HasValue)
            {
                return true;
            }
            else
                return true;
        }

        #region Networking

        public byte[] Serialise(bool compressed)
        {
            byte[] b = null;
            using (System.IO.MemoryStream m = new System.IO.MemoryStream())
            {
                Serialiser.Serialize(m, this);
                b = m.ToArray();
                // Compression is applied after serialisation, so Deserialise must be called with
                // the same flag.
                if (compressed)
                {
                    b = GZipTest.GZipCompress(b);
                }
            }
            return b;
        }

        public static XmlSerializer Serialiser
        {
            get 
            {
                // Unlike the client and jobSummaries serialisers, a new XmlSerializer is built on
                // each access.
                return new XmlSerializer(typeof(licence));
            }
        }

        public static licence Deserialise(byte[] b, bool compressed)
        {
            if (compressed) b = GZipTest.GZipDecompress(b);
            using (System.IO.MemoryStream m = new System.IO.MemoryStream(b))
            {
                return (licence)Serialiser.Deserialize(m);
            }

        }
        #endregion
    }
}
