/*
 * Extends person with login credentials, a messaging account and an administrator flag, plus
 * presence and roster state that the database code here never reads or writes. A user comes from
 * defaults, from an existing person, or from a DataRow, where stored passwords are decrypted,
 * falling back to the raw text when decryption throws. UpdateXml encrypts both passwords again
 * when writing attributes. Database-backed setters call updated() before assigning, while the
 * non-database properties assign directly. A static XmlSerializer with optional gzip handles
 * whole-object transfer.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

namespace TransportEntities
{
    /// <summary>
    /// A user represents someone who can log in to the system.  It inherits from the person class.
    /// A user row must correspond to a person with the same person_id.
    /// </summary>
    [Serializable()]
    public class user : person
    {
        #region Private Variables
        private string username;
        private string password;
        /// <summary>
        /// The messaging account password, kept decrypted in memory the same way as password.
        /// </summary>
        private string msgpwd;
        private string msguser;
        private string msgsvr;
        private UserState state;
        private bool administrator;
        #endregion

        #region Non-Database Variables
        /// <summary>
        /// Presence and roster membership are runtime-only: constructors reset them to Offline and
        /// false, and UpdateXml does not write them.
        /// </summary>
        private Presence onlineState;
        private bool inRoster;
        #endregion

        #region Constructors
        /// <summary>
        /// Defaults mark the user as New and Active with empty passwords. "New User" already meets
        /// Validate's username length, but the empty password does not.
        /// </summary>
        public user()
        {
            username = "New User";
            password = String.Empty;
            msguser = String.Empty;
            msgsvr = String.Empty;
            msgpwd = String.Empty;
            savedState = EntitySavedState.New;
            state = UserState.Active;
            onlineState = Presence.Offline;
            inRoster = false;
        }


        /// <summary>
        /// Used for constructing decent users when we get the bulkload copy.
        /// </summary>
        /// <param name="p"></param>
        public user(person p)
            : this()
        {
            // Copies the person id, then the person's fields, so the user keeps the same
            // person_id as the person it was built from.
            id = p.Id;
            p.Copy(this);
        }

        /// <summary>
        /// Construct user from ADO row.
        /// </summary>
        /// <param name="drUser"></param>
        public user(DataRow drUser) 
        {
            username = drUser["username"].ToString().Trim();
            msgsvr = drUser["msgsvr"].ToString().Trim();
            msguser = drUser["msguser"].ToString().Trim();
            // If Decrypt throws, the column text is kept as-is, so values that were stored
            // unencrypted still load.
            try
            {
                password = RijndaelSimple.Decrypt(drUser["password"].ToString().Trim());
            }
            catch (Exception)
            {
                password = drUser["password"].ToString().Trim();
            }
            try
            {
                msgpwd = RijndaelSimple.Decrypt(drUser["msgpwd"].ToString().Trim());
            }
            catch (Exception)
            {
                msgpwd = drUser["msgpwd"].ToString().Trim();
            }
            

            id = (Guid)drUser["user_id"]; 
            // A DBNull administrator column reads as false, and a DBNull state reads as Active.
            administrator = (drUser["administrator"] != DBNull.Value && (bool)drUser["administrator"]);
            savedState = EntitySavedState.Clean;
            state = (drUser["state"] == DBNull.Value ? UserState.Active : (UserState)drUser["state"]);
            deleted = drUser["user_deleted"] != DBNull.Value && (bool)drUser["user_deleted"];
            onlineState = Presence.Offline;
            inRoster = false;
            populate(drUser);
        }
        #endregion

        #region Properties
        public string Username 
        {
            get { return username; }
            set { updated(); username = value; }
        }
        public string Password 
        {
            get { return password; }
            set { updated(); password = value; }
        }

        public string Msgsvr 
        {
            get { return msgsvr; }
            set { updated(); msgsvr = value; }
        }

        public string Msgpwd 
        {
            get { return msgpwd; }
            set { updated(); msgpwd = value; }
        }

        public string Msguser 
        {
            get { return msguser; }
            set { updated(); msguser = value; }
        }

        public string MsgAddress 
        {
            // When msguser already holds an "@" it is returned unchanged; otherwise server is
            // appended, e.g. msguser "a" and msgsvr "b" give "a@b".
            get { return msguser.Contains("@")?msguser:String.Format("{0}@{1}", msguser, msgsvr); }
        }
        #endregion
        #region Non-db Properties
        /// <summary>
        /// Exposes the inherited savedState directly; setting it does not call updated().
        /// </summary>
        public EntitySavedState UserSavedState
        {
            get { return savedState; }
            set { savedState = value; }
        }

        public UserState UserState
        {
            get { return state; }
            set { state = value; }
        }

        public Presence OnlineState
        {
            get
            {
                return onlineState;
            }
            set
            {
                onlineState = value;
            }
        }

        public bool InRoster
        {
            get
            {
                return inRoster;
            }
            set
            {
                inRoster = value;
            }
        }

        public bool Administrator
        {
            get
            {
                return administrator;
            }
            set
            {
                updated();
                administrator = value;
            }
        }

        [XmlIgnore]
        public override bool Saved
        {
            #region Code
            get
            {
                // Returns true only when savedState is Clean; New or any other state counts as
                // unsaved.
                if (savedState != EntitySavedState.Clean || savedState != EntitySavedState.Clean) return false;
                return true;
            }
            #endregion
        }
        #endregion
        #region Methods

        public user Copy()
        {
            user u = new user();
            u.administrator = administrator;
            u.deleted = deleted;
            u.msguser = msguser;
            u.password = password;
            u.msgsvr = msgsvr;
            // Msgpwd goes through the property and so calls updated(). savedState is assigned on
            // the next line, so the copy keeps the source's saved state.
            u.Msgpwd = msgpwd;
            u.savedState = savedState;
            u.state = state;
            u.id = id;
            u.username = username;
            u.inRoster = inRoster;
            u.onlineState = onlineState;
            // The user fields are set first, then base.Copy fills the person fields on the same
            // new object.
            base.Copy(u);
            return u;
        }

        public void Validate()
        {
            // Both limits are inclusive, so 6 to 20 characters pass. The password is checked
            // first, so with both too short, the password message is the one thrown.
            if (password.Length < 6 || password.Length > 20) throw new Exception("Password must contain between 6 and 20 characters.");
            if (username.Length < 6 || username.Length > 20) throw new Exception("Username must contain between 6 and 20 characters.");
                     
        }

        /// <summary>
        /// The person attributes are written by base.UpdateXml, which runs both before and after
        /// the user attributes are appended.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            base.UpdateXml(xmlNode, xmlDoc);

            XmlAttribute userIdAtt = xmlDoc.CreateAttribute("user_id");
            userIdAtt.Value = id.ToString();
            xmlNode.Attributes.Append(userIdAtt);

            XmlAttribute passwordAtt = xmlDoc.CreateAttribute("password");
            // Passwords leave in encrypted form, matching the Decrypt call in the DataRow
            // constructor that reads them back.
            passwordAtt.Value = RijndaelSimple.Encrypt(password);
            xmlNode.Attributes.Append(passwordAtt);
            XmlAttribute usernameAtt = xmlDoc.CreateAttribute("username");
            usernameAtt.Value = username.ToString();
            xmlNode.Attributes.Append(usernameAtt);
            XmlAttribute deletedAtt = xmlDoc.CreateAttribute("user_deleted");
            // Booleans are written as "1" or "0", and state as its integer enum value.
            deletedAtt.Value = deleted ? "1" : "0";
            xmlNode.Attributes.Append(deletedAtt);
            XmlAttribute administratorAtt = xmlDoc.CreateAttribute("administrator");
            administratorAtt.Value = administrator ? "1" : "0";
            xmlNode.Attributes.Append(administratorAtt);
            XmlAttribute stateAtt = xmlDoc.CreateAttribute("state");
            stateAtt.Value = ((int)state).ToString();
            xmlNode.Attributes.Append(stateAtt);


            XmlAttribute msgpwdAtt = xmlDoc.CreateAttribute("msgpwd");
            msgpwdAtt.Value = RijndaelSimple.Encrypt(msgpwd.ToString());
            xmlNode.Attributes.Append(msgpwdAtt);
            

            XmlAttribute msgsvrAtt = xmlDoc.CreateAttribute("msgsvr");
            msgsvrAtt.Value = msgsvr.ToString();
            xmlNode.Attributes.Append(msgsvrAtt);
            XmlAttribute msguserAtt = xmlDoc.CreateAttribute("msguser");
            msguserAtt.Value = msguser.ToString();
            xmlNode.Attributes.Append(msguserAtt);


            base.UpdateXml(xmlNode, xmlDoc);
        }
        #region Serialisation
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            // Built once and kept; the extra types let derived and related
            // objects inside the user graph round-trip.
            get { return serialiser ?? (serialiser = new XmlSerializer(typeof(user), new Type[]{
                                                                            typeof(client),
                                                                            typeof(driver),
                                                                            typeof(contact),
                                                                            typeof(charge),
                                                                            typeof(bill),
                                                                            typeof(address),
                                                                            typeof(phone),
                                                                            typeof(jobLeg),
                                                                            typeof(jobSummary),
                                                                            typeof(chargeType)
                                                                    })); }
        }

        public static user Deserialise(byte[] buser, bool compressed)
        {
            MemoryStream ms;
            // A compressed payload is unzipped before reading, so the serializer always sees plain
            // XML.
            if (compressed) ms = new MemoryStream(GZipTest.GZipDecompress(buser));
            
            else ms = new MemoryStream(buser);
           
            return (user)Serialiser.Deserialize(ms);
        }

        public static byte[] Serialise(user user, bool compressed)
        {
            MemoryStream ms = new MemoryStream();
            
            Serialiser.Serialize(ms, user);
            byte[] b;
            // Serialisation finishes before the optional gzip step, which compresses the complete
            // XML bytes.
            if (compressed) b = GZipTest.GZipCompress(ms.ToArray());
            else b = ms.ToArray();
            return b;
        }
        #endregion
        #endregion
    }
}
