/*
 * Represents a machine login for a user, which can be built fresh, from a DataRow, or from XML
 * bytes. It is written back either as XML attributes or as serialized bytes. New logins take their
 * key from cache.SecKey and start in the New saved state, while rows read from the database start
 * Clean. Validate checks the supplied credentials against the cached user record and also requires
 * cache.Licences to hold more entries than cache.Logins.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Data;


namespace TransportEntities
{
    [Serializable]
    public class login : entity
    {
        private user user;
        private string machinename,
        machineUsername,
        key;
        private DateTime created = DateTime.Now;
 
        public login()
        {
            savedState=EntitySavedState.New;
            key = cache.SecKey;
            deleted = false;
        }
        public login(PersonType personType)
            : this()
        {
        }
        public login(user user)
            : this()
        {
            this.user = user;
        }
        /// <summary>
        /// Chains to the user constructor so that this.user exists before Copy, which writes only
        /// the user Id into it; the rest of the deserialized user is not kept. A fresh
        /// XmlSerializer with no extra types is used here rather than Serialiser.
        /// </summary>
        public login(byte[] blogin)
            : this(new user())
        {
            XmlSerializer xs = new XmlSerializer(typeof(login));

            using (MemoryStream ms = new MemoryStream(blogin))
            {
                login temp = (login)xs.Deserialize(ms);
                if (temp != null)
                    Copy(temp);
            }
        }
        /// <summary>
        /// This constructor does not call this(), so the key comes from the row rather than from
        /// cache.SecKey. A null created value falls back to now and a null id to Guid.Empty. Any
        /// non-null login_deleted value marks the login deleted.
        /// </summary>
        public login(DataRow drLogin)
        {
            key = drLogin["key"].ToString();
            machinename = drLogin["machinename"].ToString();
            machineUsername = drLogin["machine_username"].ToString();
            created = drLogin["login_created"] == DBNull.Value ? DateTime.Now : (DateTime)drLogin["login_created"];
            id = drLogin["login_id"] == DBNull.Value ? Guid.Empty : (Guid)drLogin["login_id"];
            deleted = drLogin["login_deleted"] == DBNull.Value ? false : true;
            this.user = new user(drLogin);
            savedState = EntitySavedState.Clean;
        }
        /// <summary>
        /// Copies field by field. The existing user object is kept and only its Id is replaced, so
        /// both this.user and l.user must be non-null.
        /// </summary>
        public void Copy(login l)
        {
            created = l.created;
            deleted = l.deleted;
            key=l.key;
            id = l.id;
            machinename = l.machinename;
            machineUsername = l.machineUsername;
            savedState = l.savedState;
            this.user.Id = l.user.Id;

        }
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser { get { return serialiser ?? (serialiser = new XmlSerializer(typeof(login), new Type[] { typeof(user) })); } }
        

        /// <summary>
        /// Compressed input is gunzipped before it is read, so the flag must match how Serialise
        /// wrote the bytes.
        /// </summary>
        public static login Deserialise(byte[] buser, Boolean compressed)
        {
            MemoryStream ms;
            if (compressed)
                ms = new MemoryStream(GZipTest.GZipDecompress(buser));
            else
                ms = new MemoryStream(buser);

            return (login)Serialiser.Deserialize(ms);
        }
        public static byte[] Serialise(login l, Boolean compressed)
        {
            MemoryStream ms = new MemoryStream();
            Serialiser.Serialize(ms, l);
            byte[] b;

            if (compressed)
                b = GZipTest.GZipCompress(ms.ToArray());
            else
                b = ms.ToArray();

            return b;
        } 
        /// <summary>
        /// Username and password are compared exactly, including case. The licence check means that
        /// with 3 licences and 3 logins validation fails even for correct credentials, while 3
        /// licences and 2 logins pass.
        /// </summary>
        public bool Validate(string username, string password)
        {
            if (cache.Users.GetByID(this.user.Id).Password == password
                && cache.Users.GetByID(this.user.Id).Username == username
                && cache.Licences.Count > cache.Logins.Count)
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Writes the login fields as attributes on the given node, with deleted as "1"/"0" and
        /// created as yyyy-MM-dd HH:mm:ss in cache.MyCultureInfo. It then lets the user add its own
        /// attributes to the same node. ToString is called on key, machinename and machineUsername,
        /// so all three must be non-null.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute xmlAttribute1 = xmlDoc.CreateAttribute("login_id");
            xmlAttribute1.Value = this.id.ToString();
            xmlNode.Attributes.Append(xmlAttribute1);

            XmlAttribute xmlAttribute2 = xmlDoc.CreateAttribute("key");
            xmlAttribute2.Value = this.key.ToString();
            xmlNode.Attributes.Append(xmlAttribute2);

            XmlAttribute xmlAttribute3 = xmlDoc.CreateAttribute("machinename");
            xmlAttribute3.Value = this.machinename.ToString();
            xmlNode.Attributes.Append(xmlAttribute3);

            XmlAttribute xmlAttribute4 = xmlDoc.CreateAttribute("machine_username");
            xmlAttribute4.Value = this.machineUsername.ToString();
            xmlNode.Attributes.Append(xmlAttribute4);

            XmlAttribute xmlAttributeDeleted = xmlDoc.CreateAttribute("login_deleted");
            xmlAttributeDeleted.Value = this.deleted ? "1" : "0";
            xmlNode.Attributes.Append(xmlAttributeDeleted);

            XmlAttribute xmlAttributeCreated = xmlDoc.CreateAttribute("login_created");
            xmlAttributeCreated.Value = this.created.ToString("yyyy-MM-dd HH:mm:ss", TransportEntities.cache.MyCultureInfo);
            xmlNode.Attributes.Append(xmlAttributeCreated);

            user.UpdateXml(xmlNode, xmlDoc);
        }

        public string Key { get { return key; } set { key = value; } }
        
        public string Machinename { get { return machinename; } set { machinename = value; } }
 
        public string MachineUsername { get { return machineUsername; } set { machineUsername = value; } }
        
        public DateTime Created { get { return created; } set { created = value; } }
        public user User { get { return user; } set { user = value; } }


     
        
    }
}
