/*
 * Signs users in and out and saves users, logins, licences and options through stored procedures,
 * keeping the shared static cache in c in step with the database. Most methods open a short-lived
 * connection, let SqlDataAdapter.Fill run one procedure, and pass collections as XML text
 * parameters. After a save of cached data, RefreshCache reloads the cache from sp_load_cache
 * through CacheData. Login and WebLogin check the password, write a new login record, then read
 * the logins back so they return the stored copy. Static CreateDBFile and LoadDBFile write and
 * read the database settings in a local XML file, and the default constructor and the
 * master-database checks rely on c.Databases, which LoadDBFile fills.
 */
using System;
using Config = System.Configuration.ConfigurationSettings;
using System.Xml;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;
using T = TransportEntities;
using c = TransportEntities.cache;

namespace TransportProcesses
{
    /// <summary>
    /// Holds no cached data of its own. Apart from the connection string and the connection kept by
    /// RunCommandScript, all the state it reads and writes lives in the static cache c.
    /// </summary>
    public class LoginManager
    {
        /// <summary>
        /// Opened lazily by RunCommandScript against the master database and kept open in this
        /// field for later calls; no other method uses it.
        /// </summary>
        SqlConnection sqlCon;
        /// <summary>
        /// Application database connection string, used by every method except those that go
        /// through MasterConnectionString.
        /// </summary>
        string connectionString = null;

        public LoginManager()
        {
            // Reads the default database from the cache, so c.Databases must already hold a
            // default entry, for example after LoadDBFile, when this constructor runs.
            connectionString = c.Databases.Default.ConnectionString;
        }

        public LoginManager(string conn)
        {
            // Points this instance at another database; AttachDB, RunCommandScript, DatabaseOK and
            // ServerOK still use the cached default's MasterConnectionString.
            connectionString = conn;
        }

        public bool CheckLogin(T.user user)
        {
            // Only the cached user list is searched, matching on Id, so the answer is only as
            // current as c.Users; the database is not queried.
            foreach (T.user u in c.Users)
            {
                if (u.Id == user.Id)
                    return true;
            }
            return false;
        }

        public T.login Login(string username, string password)
        {
            // Fill opens and closes this connection itself, so it is never opened explicitly; both
            // procedure calls below reuse it.
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_load_users", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                sqlDA.SelectCommand.Parameters.Add("@USERNAME", SqlDbType.VarChar, 50).Value = username;
                sqlDA.Fill(ds);
                // Sign-in succeeds only when exactly one row matches the username and the
                // decrypted stored password equals the given text exactly, with case; zero or
                // several rows, or any difference, fall to the null return.
                if (ds.Tables[0].Rows.Count == 1 && TransportEntities.RijndaelSimple.Decrypt(ds.Tables[0].Rows[0]["password"].ToString()) == password)
                {
                    TransportEntities.login newLogin = new T.login(new T.user(ds.Tables[0].Rows[0]));
                    newLogin.MachineUsername = Environment.UserName;
                    newLogin.Machinename = Environment.MachineName;
                    // The key is taken from the cache's currentLogin value, not from a new Guid as
                    // in WebLogin.
                    newLogin.Key = TransportEntities.cache.currentLogin.ToString();
                    newLogin.SavedState = TransportEntities.EntitySavedState.New;

                    // The procedure takes a collection, so the single login is wrapped in a
                    // one-item logins list.
                    TransportEntities.logins logs = new T.logins();
                    logs.Add(newLogin);

                    sqlDA = new SqlDataAdapter();
                    sqlDA.SelectCommand = new SqlCommand("sp_save_logins", conn);
                    sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                    ds = new DataSet();
                    String xml = logs.ToXML();
                    // The text parameter is sized to the XML's character count; the result set
                    // that Fill returns is not used.
                    sqlDA.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, xml.Length).Value = xml;
                    sqlDA.Fill(ds);
                    
                    // The cache's whole login list is replaced by a fresh read, so the object
                    // returned below is the stored record and not the in-memory newLogin.
                    c.Logins = LoadLogins();

                    return c.Logins.ById(newLogin.Id); // by id: every login made by one process (the web service) shares its key
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Uses the same password check as Login, but the key is a fresh Guid, only three person
        /// types may sign in, and the cache's Logins are left unchanged.
        /// </summary>
        public T.login WebLogin(string username, string password)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_load_users", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                sqlDA.SelectCommand.Parameters.Add("@USERNAME", SqlDbType.VarChar, 50).Value = username;
                sqlDA.Fill(ds);
                if (ds.Tables[0].Rows.Count == 1 && TransportEntities.RijndaelSimple.Decrypt(ds.Tables[0].Rows[0]["password"].ToString()) == password)
                {
                    TransportEntities.login newLogin = new T.login(new T.user(ds.Tables[0].Rows[0]));
                    newLogin.MachineUsername = Environment.UserName;
                    newLogin.Machinename = Environment.MachineName;
                    // A new Guid on each call gives every web login its own key, and that key is
                    // how the record is found again after saving.
                    newLogin.Key = Guid.NewGuid().ToString();

                    // Any person type other than Client, Application_Owner or Staff throws here,
                    // after the password check but before anything is saved.
                    if (newLogin.User.PersonType != TransportEntities.PersonType.Client
                        && newLogin.User.PersonType != TransportEntities.PersonType.Application_Owner
                        && newLogin.User.PersonType != TransportEntities.PersonType.Staff)
                        throw new Exception("Only clients can login.");

                    TransportEntities.logins logs = new T.logins();
                    logs.Add(newLogin);

                    sqlDA = new SqlDataAdapter();
                    sqlDA.SelectCommand = new SqlCommand("sp_save_logins", conn);
                    sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                    ds = new DataSet();
                    String xml = logs.ToXML();
                    sqlDA.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, xml.Length).Value = xml;
                    sqlDA.Fill(ds);

                    // Reads all logins from the database and picks the one with this key; the list
                    // it comes from is not kept in the cache.
                    return LoadLogins().ByKey(newLogin.Key);
                }
            }
             // Reached when the username does not match exactly one row or the password differs.
             return null;
        }
        public bool IsAdmin(string username, string password)
        {
            foreach (T.user u in c.Users)
            {
                // Compares Username and Password directly with the cached values and also requires
                // the Administrator flag; no database call is made.
                if (u.Username == username && u.Password == password && u.Administrator)
                    return true;
            }
            return false;
        }
        public bool RefreshCache()
        {
            // Reads CacheData, which runs sp_load_cache, and hands the DataSet to the cache; the
            // bool returned is whatever c.Refresh reports.
            return c.Refresh(CacheData);
        }
        /// <summary>
        /// Every read of this property opens a connection and runs sp_load_cache again, so read it
        /// once and keep the result rather than reading it repeatedly.
        /// </summary>
        public DataSet CacheData
        {
            get
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    SqlDataAdapter sqlDA = new SqlDataAdapter();
                    sqlDA.SelectCommand = new SqlCommand("sp_load_cache", conn);
                    sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                    DataSet ds = new DataSet();
                    sqlDA.Fill(ds);
                    return ds;
                }
            }
        }

        public bool Logout()
        {
            // With no current login this returns false without any database call. Otherwise Delete
            // is called on the cached current login, and SaveLogins writes the whole cached list
            // and refreshes the cache.
            if (c.Logins.CurrentLogin != null)
            {
                c.Logins.CurrentLogin.Delete();
                return SaveLogins();
            }
            else
                return false;
        } 
        public bool SaveUsers()
        {
            // Writes every cached user, then reloads the cache so that it reflects what the
            // database stored.
            SaveUsers(c.Users);
            return RefreshCache();
        }
        /// <summary>
        /// Adds or updates only  specified users in database 
        /// </summary>
        public void SaveUsers(T.users u)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_save_users", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                // Users are serialised with the same ToXML(false) form that SaveOptions uses.
                String xml = u.ToXML(false);
                sqlDA.SelectCommand.Parameters.Add("@USERS", SqlDbType.Text, xml.Length).Value = xml;
                sqlDA.Fill(ds);
                // After the save, users not already in the cache are appended, matched by Id, so a
                // new user is found by CheckLogin without a full refresh. A cached user with the
                // same Id is left as it was, not replaced.
                foreach (T.user user in u)
                {
                    if (c.Users.GetByID(user.Id) == null)
                        c.Users.Add(user);
                }
            }
        }

        /// <summary>
        /// Writes a single login without touching or refreshing the cache.
        /// </summary>
        public void SaveLogin(T.login savelogin)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                T.logins logs = new T.logins();
                logs.Add(savelogin);
                DataSet ds = new DataSet();
                
                sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_save_logins", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                String xml = logs.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, xml.Length).Value = xml;
                sqlDA.Fill(ds);
            }
        }

        /// <summary>
        /// Writes every cached login, including one Logout has just deleted, and returns the result
        /// of the cache refresh that follows.
        /// </summary>
        public bool SaveLogins()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_save_logins", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                String xml = c.Logins.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, xml.Length).Value = xml;
                sqlDA.Fill(ds);
                return RefreshCache();
            }
        }
        /// <summary>
        /// Sends the cached licence list and then refreshes. The overload that takes a list saves
        /// only that list and does not refresh.
        /// </summary>
        public bool SaveLicences()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {

                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_save_licences", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                String xml = c.Licences.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@LICENCES", SqlDbType.Text, xml.Length).Value = xml;
                sqlDA.Fill(ds);
                return RefreshCache();
            }
        }
        /// <summary>
        /// Saves all option data in one call to sp_save_options, with each part as its own XML text
        /// parameter, twelve in total, and then reloads the cache.
        /// </summary>
        public bool SaveOptions()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_save_options", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                // The boolean passed to ToXML differs by collection (false for users and lookups,
                // true for vehicle types), so keep each call's flag when editing.
                String xml = c.Users.ToXML(false);
                sqlDA.SelectCommand.Parameters.Add("@USERS", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.Licences.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@LICENCES", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.Logins.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.Backups.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@BACKUPS", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.AppOwner.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@APP_OWNER", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.AppOwner.Addresses.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@APP_OWNER_ADDRESS", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.AppOwner.Phones.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@APP_OWNER_PHONES", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.Lookups.ToXML(false);
                sqlDA.SelectCommand.Parameters.Add("@LOOKUPS", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.AppInfo.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@appdata", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.VehicleTypes.ToXML(true);
                sqlDA.SelectCommand.Parameters.Add("@vehicleType", SqlDbType.Text, xml.Length).Value = xml;
                // Vehicle type charges and lookup items go as parameters of their own, separate
                // from their parent lists.
                xml = c.VehicleTypes.ChargesToXML();
                sqlDA.SelectCommand.Parameters.Add("@vehicleTypecharges", SqlDbType.Text, xml.Length).Value = xml;
                xml = c.Lookups.ItemsToXML(false);
                sqlDA.SelectCommand.Parameters.Add("@lookupitems", SqlDbType.Text, xml.Length).Value = xml;
                
                // With CommandType.StoredProcedure the parameters are bound by name, so the order
                // in which they are added does not matter.
                sqlDA.Fill(ds);
                return RefreshCache();
            }
        }
        public bool RunPendingBackups(int backupcount)
        {
            return true;
        }
        /// <summary>
        /// Creates or overwrites the settings file in the user's Personal folder, writing one DB
        /// element per cached database and the sound option. The return value only reports whether
        /// the file exists afterwards.
        /// </summary>
        public static bool CreateDBFile()
        {
            // LoadDBFile reads the same path, so the two must change together.
            string xmlFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "melsalio_setup.xml");

            // Create an XML data file with XmlTextWriter
            System.Xml.XmlTextWriter textWriter = new XmlTextWriter(xmlFile, null);
            // Write to the file
            textWriter.WriteStartElement("Config");
            textWriter.WriteStartElement("DBS");
            foreach (T.database db in c.Databases)
            {
                textWriter.WriteStartElement("DB");
                textWriter.WriteAttributeString("database", db.Databasename);
                textWriter.WriteAttributeString("servername", db.Servername);
                // Flags are written as "1" or "0", and LoadDBFile turns them back into bools by
                // comparing with "1".
                textWriter.WriteAttributeString("is_active", db.IsActive ? "1" : "0");
                // Authentication is stored as the enum's integer, but LoadDBFile maps only "1" to
                // SQL and any other text to Intergrated. The attribute name is spelled the same
                // way in both methods and must stay that way.
                textWriter.WriteAttributeString("autnentication", ((int)db.Authentication).ToString());
                textWriter.WriteAttributeString("is_webdb", db.IsWebDB ? "1" : "0");
                textWriter.WriteAttributeString("id", db.Id.ToString());
                textWriter.WriteAttributeString("username", db.Username);
                // Password and key are encrypted on write; LoadDBFile decrypts them and falls back
                // to the raw text when decryption fails.
                textWriter.WriteAttributeString("password", TransportEntities.RijndaelSimple.Encrypt(db.Password));
                textWriter.WriteAttributeString("secKey", TransportEntities.RijndaelSimple.Encrypt(db.SecKey));
                textWriter.WriteEndElement();
            }            
            textWriter.WriteEndElement();
            textWriter.WriteElementString("Sound", c.UserOption.SoundOn ? "1" : "0");
            textWriter.WriteEndElement();
            textWriter.Flush();
            textWriter.Close();
            // The writer is closed before the check, so the file is complete when Exists runs.
            return System.IO.File.Exists(xmlFile);
        }
        public static bool LoadDBFile()
        {
            string localxmlfile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "melsalio_setup.xml");

                // When the file is missing nothing in the cache changes and false is returned.
                if (System.IO.File.Exists(localxmlfile))
                {
                    //read XML document
                    //with XPathDocument class
                    XPathDocument doc =
                     new XPathDocument(localxmlfile);

                    //create a navigator object for current XML document
                    //this object can be considered as something similar SqlDataReader
                    XPathNavigator nav = doc.CreateNavigator();
                    #region databases
                    //select data from xml document
                    //with XPath expression and move navigator on DB elemenys
                    string path = @"/Config/DBS/DB";
                    XPathNodeIterator node = nav.Select(path);
                    // The list is cleared only after the file is found, so every database then
                    // comes from the file, and a file with no DB elements leaves the list empty.
                    c.Databases.Clear();
                    while (node.MoveNext())
                    {
                        T.database newdb = new T.database();
                        // XPathNavigator.GetAttribute returns an empty string for a missing
                        // attribute, so absent settings become empty strings or false rather than
                        // errors.
                        newdb.Databasename = node.Current.GetAttribute("database", string.Empty).ToString();
                        newdb.Servername = node.Current.GetAttribute("servername", string.Empty).ToString();
                        newdb.IsActive = node.Current.GetAttribute("is_active", string.Empty).ToString() == "1" ? true : false;
                        // For example, autnentication="1" gives SQL, while "0", "2" or a missing
                        // attribute gives Intergrated.
                        newdb.Authentication = node.Current.GetAttribute("autnentication", string.Empty).ToString() == "1" ? TransportEntities.dbConnectionTypes.SQL : TransportEntities.dbConnectionTypes.Intergrated;
                        newdb.IsWebDB = node.Current.GetAttribute("is_webdb", string.Empty).ToString() == "1" ? true : false;
                        newdb.Username = node.Current.GetAttribute("username", string.Empty).ToString();
                        try
                        {
                            // A missing or malformed id makes the Guid constructor throw, and the
                            // catch keeps whatever Id the new object started with.
                            newdb.Id = new Guid(node.Current.GetAttribute("id", string.Empty));
                        }
                        catch
                        {
                        }

                        try
                        {
                            // If the stored text cannot be decrypted, the raw attribute text
                            // becomes the password instead, so unencrypted values still load.
                            newdb.Password = TransportEntities.RijndaelSimple.Decrypt(node.Current.GetAttribute("password", string.Empty).ToString());
                        }
                        catch
                        {
                            newdb.Password = node.Current.GetAttribute("password", string.Empty).ToString();
                        }
                        try
                        {
                            // The key follows the same fallback to raw text as the password.
                            newdb.SecKey = TransportEntities.RijndaelSimple.Decrypt(node.Current.GetAttribute("secKey", string.Empty).ToString());
                        }
                        catch
                        {
                            newdb.SecKey = node.Current.GetAttribute("secKey", string.Empty).ToString();
                        }
                        c.Databases.Add(newdb);
                    }
                    #endregion

                    //read sound
                    path = @"/Config/Sound";
                    node = nav.Select(path);
                    c.UserOption.SoundOn = node.Current.Value == "0" ? false : true;
                }
            // Returns whether the file exists, which here means whether the settings were read.
            return System.IO.File.Exists(localxmlfile);
        }
        /// <summary>
        /// Copies a database file into the server's data folder, next to master's data file, then
        /// attaches it under dbname and runs sp_clean_db. Everything goes through the default
        /// database's master connection except CleanDB.
        /// </summary>
        public void AttachDB(string dbname, string dbpath)
        {
            using (SqlConnection conn = new SqlConnection(c.Databases.Default.MasterConnectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_helpdb", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                sqlDA.SelectCommand.Parameters.Add("@dbname", SqlDbType.VarChar, 128).Value = "master";
                sqlDA.Fill(ds);
                // sp_helpdb called with a name returns the database details in the first table and
                // its files in the second; the first file row is taken as master's data file.
                string target = ds.Tables[1].Rows[0]["filename"].ToString();
                // For example, ...\DATA\master.mdf with dbname "Transport" becomes
                // ...\DATA\Transport.mdf. String.Replace is case sensitive, so the text must
                // appear exactly as "master.mdf" for the name to change.
                target = target.Replace("master.mdf", dbname + ".mdf");
                // File.Copy without overwrite throws if the target already exists, so attaching an
                // existing name stops here.
                System.IO.File.Copy(dbpath, target);
                dbpath = target;
                // Gives ...\DATA\Transport_log.ldf for the example above; any existing file of
                // that name is deleted so that the attach starts from the data file alone.
                string target_log = target.Replace(dbname + ".mdf", dbname + "_log.ldf");
                if (System.IO.File.Exists(target_log))
                    System.IO.File.Delete(target_log);
                sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_attach_single_file_db", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;

                ds = new DataSet();

                sqlDA.SelectCommand.Parameters.Add("@dbname", SqlDbType.VarChar, 128).Value = dbname;
                sqlDA.SelectCommand.Parameters.Add("@physname", SqlDbType.VarChar, 260).Value = dbpath;
                sqlDA.Fill(ds);
                // CleanDB uses this instance's connectionString, not the master connection, so
                // that string must already name the database just attached.
                CleanDB();
            }
        }
        /// <summary>
        /// Runs arbitrary SQL text on the master connection held in sqlCon. The connection is
        /// created and opened on first use and reopened if it was closed. It returns true whenever
        /// no exception occurs, because a failing command throws from ExecuteNonQuery.
        /// </summary>
        public bool RunCommandScript(string strCmd)
        {
            if (sqlCon == null)
            {
                sqlCon = new SqlConnection();
                sqlCon.ConnectionString = c.Databases.Default.MasterConnectionString;
                sqlCon.Open();
            }
            SqlCommand sqlCom = new SqlCommand();
            if (sqlCon.State != ConnectionState.Open)
                sqlCon.Open();
            sqlCom.Connection = sqlCon;
            // An empty script is skipped but still leaves the connection open. A null strCmd
            // throws here.
            if (strCmd.Length > 0)
            {
                sqlCom.CommandText = strCmd;
                sqlCom.ExecuteNonQuery();
            }
            return true;
        }
        /// <summary>
        /// Runs sp_clean_db on the application database and ignores any result.
        /// </summary>
        public void CleanDB()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_clean_db", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                sqlDA.Fill(ds);
            }
        }
        public bool DatabaseOK
        {
            get
            {
                // True when sp_helpdb on master accepts the default database's name. SQL Server
                // raises an error for an unknown database, and any exception, including one from a
                // missing default entry, gives false.
                try
                {
                    using (SqlConnection conn = new SqlConnection(c.Databases.Default.MasterConnectionString))
                    {
                        SqlDataAdapter sqlDA = new SqlDataAdapter();
                        sqlDA.SelectCommand = new SqlCommand("sp_helpdb", conn);
                        sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                        DataSet ds = new DataSet();
                        sqlDA.SelectCommand.Parameters.Add("@dbname", SqlDbType.VarChar, 128).Value = c.Databases.Default.Databasename;
                        sqlDA.Fill(ds);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        public bool ServerOK
        {
            // Asks only about master, so this shows that the server answers on the master
            // connection string, not that the application database exists.
            get
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(c.Databases.Default.MasterConnectionString))
                    {

                        SqlDataAdapter sqlDA = new SqlDataAdapter();
                        sqlDA.SelectCommand = new SqlCommand("sp_helpdb", conn);
                        sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                        DataSet ds = new DataSet();
                        sqlDA.SelectCommand.Parameters.Add("@dbname", SqlDbType.VarChar, 128).Value = "master";
                        sqlDA.Fill(ds);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Reads licences straight from the database, from the first result table, and does not
        /// update the cache.
        /// </summary>
        public T.licences GetLicences()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_load_licences", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                sqlDA.Fill(ds);
                return new T.licences(ds.Tables[0]);
            }
        }
        /// <summary>
        /// Saves the given list as it is, with no cache refresh, unlike the parameterless overload.
        /// </summary>
        public void SaveLicences(T.licences saveLicences)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_save_licences", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                string xml = saveLicences.ToXML();
                sqlDA.SelectCommand.Parameters.Add("@LICENCES", SqlDbType.Text, xml.Length).Value = xml;
                sqlDA.Fill(ds);
            }
        }
        /// <summary>
        /// Builds a new list from the first result table. Callers decide whether to store it in the
        /// cache, as Login does and WebLogin does not.
        /// </summary>
        public T.logins LoadLogins()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_load_logins", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                sqlDA.Fill(ds);
                return new T.logins(ds.Tables[0]);
            }
        }
        /// <summary>
        /// Finds a user by name without checking any password; returns null unless exactly one row
        /// matches.
        /// </summary>
        public T.user LoadUser(string username)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = new SqlCommand("sp_load_users", conn);
                sqlDA.SelectCommand.CommandType = CommandType.StoredProcedure;
                DataSet ds = new DataSet();
                sqlDA.SelectCommand.Parameters.Add("@USERNAME", SqlDbType.VarChar, 50).Value = username;
                sqlDA.Fill(ds);
                if (ds.Tables[0].Rows.Count == 1)
                    return new T.user(ds.Tables[0].Rows[0]);
                else
                    return null;
            }
        }
    }
}
