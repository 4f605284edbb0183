/*
 * Builds SQL Server connection strings from the default database entry in cache.Databases, so the
 * server, catalog and login mode all come from that shared cache entry. ConnectionString chooses
 * Windows or SQL authentication from that entry each time it is read. MasterConnectionString
 * always uses integrated security against the master catalog on the same server.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Xml.Serialization;


namespace TransportEntities
{
    public class dbConnection
    {
        private dbConnectionTypes securityType = dbConnectionTypes.Intergrated;
        private string appPath = string.Empty;

        public dbConnection()
        {
        }
        public string Databasename { get { return cache.Databases.Default.Databasename; } }
        public string Servername { get { return cache.Databases.Default.Servername; } }
        public string AppPath
        {
            get { return appPath; }
            set { appPath = value; }
        }
        /// <summary>
        /// The two authentication checks are separate ifs, so a mode that is neither Intergrated
        /// nor SQL yields a string with no credentials, only Persist Security Info, catalog and
        /// source. For example, SQL mode with user "a" and password "b" gives "Persist Security
        /// Info=False;User id=a;pwd=b;Initial Catalog=...;Data Source=...;".
        /// </summary>
        public string ConnectionString
        {
            get
            {
                StringBuilder s = new StringBuilder();

                if (cache.Databases.Default.Authentication == dbConnectionTypes.Intergrated)
                    s.Append("Integrated Security=SSPI;");

                s.Append("Persist Security Info=False;");

                if (cache.Databases.Default.Authentication == dbConnectionTypes.SQL)
                    s.Append(String.Format("User id={0};pwd={1};", cache.Databases.Default.Username, cache.Databases.Default.Password));

                s.Append(String.Format("Initial Catalog={0};Data Source={1};", Databasename, Servername));

                return s.ToString();
            }
        }
        public string MasterConnectionString
        {
            get
            {
                StringBuilder s = new StringBuilder();

                s.Append("Integrated Security=SSPI;");

                s.Append("Persist Security Info=False;");


                s.Append(String.Format("Initial Catalog={0};Data Source={1};", "master", Servername));

                return s.ToString();
            }
        }
    }
}
