/*
 * Holds database connection settings and a list of them. databaseCollection picks a default entry
 * or finds one by id. Each database builds SQL Server style connection strings from its server,
 * its database name, and either integrated or user and password authentication.
 */
using System;

namespace TransportEntities
{
    public class databaseCollection : System.Collections.ArrayList
    {
        /// <summary>
        /// Returns the first entry with IsActive set; if none is active it falls back to the first
        /// entry, and an empty list throws.
        /// </summary>
        public database Default
        {
            get
            {
                foreach (database db in this)
                {
                    if (db.IsActive)
                        return db;
                }
                if (this.Count > 0)
                    return this[0] as database;
                else
                    throw new Exception("No Database Set");
            }
        }

        /// <summary>
        /// Returns the first entry with a matching Id, or null.
        /// </summary>
        public database ById(Guid id)
        {
            foreach (database db in this)
            {
                if (db.Id == id)
                    return db;
            }

            return null;

        }
    }


    [Serializable]
    public class database : entity
    {
        private string servername;
        private string databasename;
        private bool isactive;
        private bool isoffline;
        private bool iswebdb;
        private dbConnectionTypes authentication;
        private string secKey;
        private string username;
        private string password;

        /// <summary>
        /// Defaults: inactive, online, not a web database, integrated authentication, the catalog
        /// transport_db on the local sqlexpress instance, and an empty key, username and password.
        /// </summary>
        public database()
        {
            isactive = false;
            isoffline = false;
            iswebdb = false;
            authentication = dbConnectionTypes.Intergrated;
            databasename = "transport_db";
            Servername = "localhost\\sqlexpress";
            secKey = string.Empty;
            username = string.Empty;
            password = string.Empty;

        }

        public string SecKey
        {
            get { return secKey; }
            set { secKey = value; }
        }

        /// <summary>
        /// Runs the default constructor first, so only the active flag differs from the defaults.
        /// </summary>
        public database(bool active)
            : this()
        {
            isactive = active;
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public dbConnectionTypes Authentication
        {
            get { return authentication; }
            set { authentication = value; }
        }

        public string Servername
        {
            get { return servername; }
            set { servername = value; }
        }

        public bool IsActive
        {
            get { return isactive; }
            set { isactive = value; }
        }

        public bool IsOffline
        {
            get { return isoffline; }
            set { isoffline = value; }
        }

        public bool IsWebDB
        {
            get { return iswebdb; }
            set { iswebdb = value; }
        }

        public string Databasename
        {
            get { return databasename; }
            set { databasename = value; }
        }

        /// <summary>
        /// Integrated authentication gives SSPI with no credentials; any other value embeds
        /// Username and Password and turns the trusted connection off. With the defaults this
        /// yields "Data Source=localhost\sqlexpress;Initial Catalog=transport_db;Integrated
        /// Security=SSPI;".
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (authentication == dbConnectionTypes.Intergrated)
                {
                    return String.Format(
    "Data Source={0};" +
    "Initial Catalog={1};" +
    "Integrated Security=SSPI;",
    servername, databasename);
                }
                else
                {
                    return String.Format(
    "Data Source={0};" +
    "Initial Catalog={1};" +
   "User ID={2};" +
    "Password={3};" +
    "Trusted_Connection=False", servername, databasename, username, password);
                }                
            }


        }

        /// <summary>
        /// Follows the same rules as ConnectionString, but the catalog is always master, whatever
        /// Databasename holds.
        /// </summary>
        public string MasterConnectionString
        {
            get
            {
                if (authentication == dbConnectionTypes.Intergrated)
                {
                    return String.Format(
    "Data Source={0};" +
    "Initial Catalog={1};" +
    "Integrated Security=SSPI;",
    servername, "master");
                }
                else
                {
                    return String.Format(
    "Data Source={0};" +
    "Initial Catalog={1};" +
   "User ID={2};" +
    "Password={3};" +
    "Trusted_Connection=False", servername, "master", username, password);
                }
            }
        }
    }
}
