/*
 * Loads and saves driver-app data (drivers, stock, proof-of-delivery records, jobs, logins,
 * licences and vehicles) by calling SQL Server stored procedures or short parameterised queries
 * through ADO.NET. Every method builds its own command and adapter on the connection string fixed
 * at construction, so calls share no open connection and may come in any order. Reads return a raw
 * DataSet or an entity built from its tables. Multi-part saves open a connection, run one
 * procedure inside a transaction, and commit or roll back. The login methods combine a password
 * check, a licence count and a login insert.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using TransportEntities;

namespace TransportProcesses
{
    public class DriverManager
    {
        private driver driver;
        public driver Driver
        {
            get { return driver; }
            set { driver = value; }
        }

        /// <summary>
        /// Set once by a constructor and read by every method to build new connections; nothing
        /// changes it afterwards.
        /// </summary>
        private string connectionString = null;

        public DriverManager()
        {
            // Takes the default database entry's connection string when the instance is created,
            // so a later change to that setting does not reach an existing manager.
            connectionString = TransportEntities.cache.Databases.Default.ConnectionString;
        }

        public DriverManager(string conn)
        {
            connectionString = conn;
        }

        /// <summary>
        /// The adapter opens the closed connection for the duration of Fill and closes it again.
        /// The procedure's result sets come back unchanged as tables of the returned DataSet.
        /// </summary>
        public DataSet LoadDriver(Guid Id)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_driver");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            // The driver id is sent under the person-id parameter name.
            Adapter.SelectCommand.Parameters.Add("@PERSON_ID", SqlDbType.UniqueIdentifier).Value = Id;

            Adapter.Fill(data);

            return data;
        }

        /// <summary>
        /// Sends the whole driver graph (person fields, phones, addresses, charges, charge types,
        /// bills, default vehicle and account) as parameters of one procedure call. That call runs
        /// inside a transaction on a connection this method opens and disposes itself.
        /// </summary>
        public DataSet SaveDriver(driver saveDriver)
        {
            SqlTransaction trans;

            using (SqlConnection sqlconn = new SqlConnection(connectionString))
            {
                sqlconn.Open();
                // The transaction has to be created on the opened connection and attached to the
                // command; SqlClient rejects a command on a connection with a pending local
                // transaction unless the command carries it.
                trans = sqlconn.BeginTransaction();

                SqlDataAdapter Adapter = new SqlDataAdapter();

                Adapter.SelectCommand = new SqlCommand("sp_save_driver");
                Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                Adapter.SelectCommand.Connection = sqlconn;
                Adapter.SelectCommand.Transaction = trans;

                DataSet data = new DataSet();

                // Adds the person-level parameters from a shared helper first; the
                // collection-valued parameters follow as XML text.
                PersonManager.AppSQLParameters(Adapter.SelectCommand.Parameters, saveDriver);

                string strPhones = saveDriver.Phones.ToXML();
                // Each collection goes as one XML string, with the parameter size set to its
                // length; for example, a 240-character phones document gets size 240.
                Adapter.SelectCommand.Parameters.Add("@PHONES", SqlDbType.Text, strPhones.Length).Value = strPhones;

                string strAddresses = saveDriver.Addresses.ToXML();
                Adapter.SelectCommand.Parameters.Add("@ADDRESSES", SqlDbType.Text, strAddresses.Length).Value = strAddresses;

                string strCharges = saveDriver.Charges.ToXML();
                Adapter.SelectCommand.Parameters.Add("@CHARGE", SqlDbType.Text, strCharges.Length).Value = strCharges;

                string strChargeTypes = saveDriver.ChargeTypes.ToXML();
                Adapter.SelectCommand.Parameters.Add("@charge_types", SqlDbType.Text, strChargeTypes.Length).Value = strChargeTypes;

                string strBills = saveDriver.Bills.ToXML();
                Adapter.SelectCommand.Parameters.Add("@BILL", SqlDbType.Text, strBills.Length).Value = strBills;

                // Without a default vehicle the parameter is simply left off.
                if (saveDriver.DefaultVehicle != null)
                    Adapter.SelectCommand.Parameters.Add("@VEHICLE_ID", SqlDbType.UniqueIdentifier, strBills.Length).Value = saveDriver.DefaultVehicle.Id;

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // The account is always sent as an accounts document. It contains one account
                // element only when the account is not yet saved, otherwise just the empty root,
                // so an already-saved account is passed as an empty list.
                doc.LoadXml(@"<accounts></accounts>");

                if (!saveDriver.Account.Saved)
                {
                    System.Xml.XmlNode Node = doc.CreateNode(System.Xml.XmlNodeType.Element, "account", "");
                    saveDriver.Account.UpdateXml(Node, doc);
                    doc.DocumentElement.AppendChild(Node);
                }
                string strXML = doc.OuterXml;
                Adapter.SelectCommand.Parameters.Add("@ACCOUNT", SqlDbType.Text, strXML.Length).Value = strXML;

                try
                {
                    Adapter.Fill(data);
                    // Commit happens only after Fill has completed the procedure call. The using
                    // block disposes the connection after the return.
                    trans.Commit();

                    return data;
                }
                catch (Exception ex)
                {
                    // Any failure during Fill rolls the transaction back. The rethrown exception
                    // carries only the original message with a prefix and does not keep the
                    // original as its inner exception, so its type and stack trace are not passed
                    // on.
                    trans.Rollback();
                    throw new Exception("Rolled back. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Takes no parameters; only the first result table is used to fill the lookups object.
        /// </summary>
        public lookups LoadLookups()
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_lookup");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();


            Adapter.Fill(data);

            lookups lookup = new lookups();
            lookup.populate(data.Tables[0]);

            return lookup;
        }

        /// <summary>
        /// Builds a filtered stock-item query in which each filter is optional.
        /// </summary>
        public stockItems LoadStockItems(Guid heldby, Guid stocktype, Guid locationid, Guid warehouseId, string itemNumber, string custNumber, Guid Owner)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_stock_items");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            // An empty Guid or empty string means "no filter": that parameter is left off the call
            // rather than sent as an empty value. The locationid argument is not passed to the
            // procedure here.
            if (heldby != System.Guid.Empty) 
                Adapter.SelectCommand.Parameters.Add("@held_by", SqlDbType.UniqueIdentifier).Value = heldby;

            if (stocktype != System.Guid.Empty) 
                Adapter.SelectCommand.Parameters.Add("@stock_type", SqlDbType.UniqueIdentifier).Value = stocktype;

            if (itemNumber != string.Empty) 
                Adapter.SelectCommand.Parameters.Add("@item_number", SqlDbType.VarChar, 50).Value = itemNumber;

            if (warehouseId != System.Guid.Empty) 
                Adapter.SelectCommand.Parameters.Add("@warehouse_id", SqlDbType.UniqueIdentifier).Value = warehouseId;

            if (custNumber != string.Empty) 
                Adapter.SelectCommand.Parameters.Add("@client_number", SqlDbType.VarChar, 50).Value = custNumber;

            if (Owner != Guid.Empty)
                Adapter.SelectCommand.Parameters.Add("@owner", SqlDbType.UniqueIdentifier).Value = Owner;

            Adapter.Fill(data);

            // All returned tables go to the stockItems constructor, not just the first.
            return new stockItems(data.Tables);
        }

        /// <summary>
        /// Fill is used only to run the procedure; any rows it returns are discarded. Longitude and
        /// latitude travel as SQL float values.
        /// </summary>
        public void SaveDriverLocation(double longitude, double latitude, Guid driverID)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_save_driver_location");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@DRIVER_ID", SqlDbType.UniqueIdentifier).Value = driverID;
            Adapter.SelectCommand.Parameters.Add("@LONGITUDE", SqlDbType.Float).Value = longitude;
            Adapter.SelectCommand.Parameters.Add("@LATITUDE", SqlDbType.Float).Value = latitude;

            Adapter.Fill(data);
        }

        /// <summary>
        /// Writes one proof-of-delivery record through a stored procedure.
        /// </summary>
        public void SavePOD(pod savePOD)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_save_pod");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@pod_id", SqlDbType.UniqueIdentifier).Value = savePOD.Id;
            Adapter.SelectCommand.Parameters.Add("@pod_number", SqlDbType.VarChar, 50).Value = savePOD.PODNumber;
            Adapter.SelectCommand.Parameters.Add("@pod_name", SqlDbType.VarChar, 50).Value = savePOD.PODName;
            Adapter.SelectCommand.Parameters.Add("@filename", SqlDbType.VarChar, 300).Value = savePOD.Filename;
            Adapter.SelectCommand.Parameters.Add("@pod_time", SqlDbType.DateTime).Value = savePOD.PODTime;
            // The image parameter is added only when bytes are present, sized to the array length;
            // a POD without an image sends no image parameter at all.
            if (savePOD.PODImage != null) { Adapter.SelectCommand.Parameters.Add("@pod_image", SqlDbType.Image, savePOD.PODImage.Length).Value = savePOD.PODImage; }
            Adapter.SelectCommand.Parameters.Add("@pod_owner_id", SqlDbType.UniqueIdentifier).Value = savePOD.OwnerID;
            // Both the owner type and the POD type are enums, sent as their integer values.
            Adapter.SelectCommand.Parameters.Add("@pod_owner_type", SqlDbType.Int).Value = (int)savePOD.OwnerType;
            Adapter.SelectCommand.Parameters.Add("@pod_type", SqlDbType.Int).Value = (int)savePOD.PodType;

            Adapter.Fill(data);

        }

        /// <summary>
        /// Reads the pod row directly with a parameterised text query instead of a procedure.
        /// </summary>
        public pod LoadPOD(Guid podid)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("select * from pod where pod_id = @pod_id");
            Adapter.SelectCommand.CommandType = CommandType.Text;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);
            Adapter.SelectCommand.Parameters.Add("@pod_id", SqlDbType.UniqueIdentifier).Value = podid;

            DataSet data = new DataSet();

            Adapter.Fill(data);

            // The first row builds the pod; no match gives null rather than an exception.
            if (data.Tables[0].Rows.Count > 0)
                return new pod(data.Tables[0].Rows[0]);
            else
                return null;
        }

        /// <summary>
        /// Saves a batch of stock items as one XML document in a single transactional procedure
        /// call.
        /// </summary>
        public stockItems SaveStockItems(stockItems saveItems)
        {
            SqlTransaction trans;

            using (SqlConnection sqlconn = new SqlConnection(connectionString))
            {
                sqlconn.Open();
                trans = sqlconn.BeginTransaction();

                SqlDataAdapter Adapter = new SqlDataAdapter();

                Adapter.SelectCommand = new SqlCommand("sp_save_stock_items");
                Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                Adapter.SelectCommand.Connection = sqlconn;
                Adapter.SelectCommand.Transaction = trans;

                DataSet data = new DataSet();


                string strXML = saveItems.ToXML();
                Adapter.SelectCommand.Parameters.Add("@stock_items", SqlDbType.Text, strXML.Length).Value = strXML;

                try
                {
                    Adapter.Fill(data);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    // On failure the transaction is rolled back and a new exception wraps only the
                    // original message, prefixed with a label and followed by " .".
                    throw new Exception("Error In DriverProcesses.SaveStockItems: " + ex.Message + " .");
                }
                // Returns the same object that was passed in; whatever the procedure returned in
                // the DataSet is not read back into it.
                return saveItems;
            }
        }

        /// <summary>
        /// Follows the same transactional pattern as SaveStockItems for stock actions, but returns
        /// nothing.
        /// </summary>
        public void SaveStockActions(stockActions saveActions)
        {
            SqlTransaction trans;

            using (SqlConnection sqlconn = new SqlConnection(connectionString))
            {
                sqlconn.Open();
                trans = sqlconn.BeginTransaction();

                SqlDataAdapter Adapter = new SqlDataAdapter();

                Adapter.SelectCommand = new SqlCommand("sp_save_stock_action");
                Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                Adapter.SelectCommand.Connection = sqlconn;
                Adapter.SelectCommand.Transaction = trans;

                DataSet data = new DataSet();

                string strXML = saveActions.ToXML();
                Adapter.SelectCommand.Parameters.Add("@action", SqlDbType.Text, strXML.Length).Value = strXML;

                try
                {
                    Adapter.Fill(data);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw new Exception("Error In DriverProcesses.SaveStockActions: " + ex.Message + " .");
                }
            }
        }

        public jobSummaries GetJobs(Guid DriverID)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_driver_jobs");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@DRIVER_ID", SqlDbType.UniqueIdentifier).Value = DriverID;
            // The window is centred on the local clock. Called at 10:00 on a given day, it asks
            // for jobs from 10:00 three days earlier to 10:00 three days later, so the date-only
            // part is not truncated.
            Adapter.SelectCommand.Parameters.Add("@START", SqlDbType.DateTime).Value = DateTime.Now.AddDays(-3);
            Adapter.SelectCommand.Parameters.Add("@END", SqlDbType.DateTime).Value = DateTime.Now.AddDays(3);

            Adapter.Fill(data);

            // Only the first result table is turned into job summaries.
            return new jobSummaries(data.Tables[0]);
        }

        public job GetJob(Guid Id)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_job");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@JOB_ID", SqlDbType.UniqueIdentifier).Value = Id;

            Adapter.Fill(data);

            // The job entity is built from all result tables, so the procedure's table order
            // matters to its constructor.
            return new job(data.Tables);
        }

        public void SetCompleted(Guid JobLegID, DateTime dt)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("UPDATE job_leg SET driver_complete = @driver_complete WHERE job_leg_id = @job_leg_id");
            Adapter.SelectCommand.CommandType = CommandType.Text;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);
            // The completion time is stored as text in the current culture's "f" pattern (full
            // date, short time), so seconds are dropped and the stored wording depends on the
            // server's culture settings.
            Adapter.SelectCommand.Parameters.Add("@driver_complete", SqlDbType.VarChar, 100).Value = dt.ToString("f");
            Adapter.SelectCommand.Parameters.Add("@job_leg_id", SqlDbType.UniqueIdentifier).Value = JobLegID;

            DataSet data = new DataSet();

            // Fill simply executes the UPDATE; the DataSet stays empty and the number of rows
            // changed is not reported.
            Adapter.Fill(data);
        }

        public void SetJobState(Guid Id, int jobstate)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("UPDATE job SET job_state = @job_state WHERE job_id = @job_id");
            Adapter.SelectCommand.CommandType = CommandType.Text;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);
            // The state is written as a raw integer with no range check here.
            Adapter.SelectCommand.Parameters.Add("@job_state", SqlDbType.Int).Value = jobstate;
            Adapter.SelectCommand.Parameters.Add("@job_id", SqlDbType.UniqueIdentifier).Value = Id;

            DataSet data = new DataSet();

            Adapter.Fill(data);
        }

        /// <summary>
        /// Logs a driver in by username and plain password and creates a new login row with a fresh
        /// key. Null is returned when the username does not match exactly one user, when the
        /// password differs, or when every driver licence is in use.
        /// </summary>
        public login Login(string username, string password)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_users");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@USERNAME", SqlDbType.VarChar, 50).Value = username;

            Adapter.Fill(data);

            if (data.Tables[0].Rows.Count == 1)
            {
                // The stored password is decrypted and compared with the supplied one by exact,
                // case-sensitive string equality.
                if (RijndaelSimple.Decrypt(data.Tables[0].Rows[0]["password"].ToString()) == password)
                {
                    LoginManager manager = new LoginManager(connectionString);
                    logins all = manager.LoadLogins();

                    int current_logins = 0;
                    // A null login list from LoginManager counts as zero active logins.
                    if (all != null)
                    {
                        current_logins = all.LoginTypeCount(PersonType.Driver);
                    }

                    licences licences = GetLicences();
                    int num_licences = licences.UserCount(PersonType.Driver);

                    // A seat is free only while active driver logins are fewer than licensed
                    // driver users; for example, with 5 licences and 5 logins the check fails and
                    // the method returns null.
                    if (current_logins < num_licences)
                    {
                        login savelogin = new login(new user(data.Tables[0].Rows[0]));
                        // The machine fields record the account and computer running this code,
                        // not those of the remote caller.
                        savelogin.MachineUsername = Environment.UserName;
                        savelogin.Machinename = Environment.MachineName;
                        // The new Guid string becomes the login's key and is what the reload below
                        // searches for.
                        savelogin.Key = Guid.NewGuid().ToString();

                        // The person-type check comes after the licence check, so a non-driver
                        // with valid credentials and a free seat gets an exception, not null.
                        if (savelogin.User.PersonType != PersonType.Driver)
                            throw new Exception("Only drivers can login.");

                        logins loginarray = new logins();
                        loginarray.Add(savelogin);
                        SqlDataAdapter LoginAdapter = new SqlDataAdapter();

                        LoginAdapter.SelectCommand = new SqlCommand("sp_save_logins");
                        LoginAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                        LoginAdapter.SelectCommand.Connection = new SqlConnection(connectionString);

                        DataSet data1 = new DataSet();

                        // The single new login is wrapped in a collection so that it goes through
                        // the same XML save procedure used for login lists.
                        string strLogins = loginarray.ToXML();
                        LoginAdapter.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, strLogins.Length).Value = strLogins;

                        LoginAdapter.Fill(data1);
                        
                        // Reloads all logins and picks the one with the new key, so the caller
                        // gets the row as the database stored it.
                        return manager.LoadLogins().ByKey(savelogin.Key);
                    }
                }
            }
            return null;
        }

        public licences GetLicences()
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_licences");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);


            DataSet data = new DataSet();

            Adapter.Fill(data);

            // Licence counts come from the first result table only.
            return new licences(data.Tables[0]);
        }

        /// <summary>
        /// Saves a login object supplied by the caller after the same password and licence checks
        /// as Login, but reports each failure by throwing instead of returning null.
        /// </summary>
        public login SaveLogin(login savelogin)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_users");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@USERNAME", SqlDbType.VarChar, 50).Value = savelogin.User.Username;

            Adapter.Fill(data);

            // Both conditions share one test, so a wrong password also lands in the "No User
            // Found" branch, with ROWCOUNT=1 in its message.
            if (data.Tables[0].Rows.Count == 1 && RijndaelSimple.Decrypt(data.Tables[0].Rows[0]["password"].ToString()) == savelogin.User.Password)
            {
                LoginManager manager = new LoginManager(connectionString);
                logins all = manager.LoadLogins();

                int current_logins = 0;
                if (all != null)
                {
                    current_logins = all.LoginTypeCount(PersonType.Driver);
                }

                licences licences = GetLicences();
                int num_licences = licences.UserCount(PersonType.Driver);

                if (current_logins < num_licences)
                {
                    // The caller's user object is replaced by the database row, while the caller's
                    // key and other login fields are kept and saved as given.
                    savelogin.User = new user(data.Tables[0].Rows[0]);

                    if (savelogin.User.PersonType != PersonType.Driver)
                        throw new Exception("Only drivers can login.");

                    logins loginarray = new logins();
                    loginarray.Add(savelogin);
                    SqlDataAdapter LoginAdapter = new SqlDataAdapter();

                    LoginAdapter.SelectCommand = new SqlCommand("sp_save_logins");
                    LoginAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    LoginAdapter.SelectCommand.Connection = new SqlConnection(connectionString);

                    DataSet data1 = new DataSet();

                    string strLogins = loginarray.ToXML();
                    LoginAdapter.SelectCommand.Parameters.Add("@LOGINS", SqlDbType.Text, strLogins.Length).Value = strLogins;

                    LoginAdapter.Fill(data1);

                    // Reloads logins through the procedure directly rather than through
                    // LoginManager, then looks up the caller's key; if no row has that key, the
                    // result comes from ByKey.
                    SqlDataAdapter adapter = new SqlDataAdapter();

                    adapter.SelectCommand = new SqlCommand("sp_load_logins");
                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    adapter.SelectCommand.Connection = new SqlConnection(connectionString);


                    DataSet d = new DataSet();

                    adapter.Fill(d);

                    loginarray = new logins(d.Tables[0]);

                    return loginarray.ByKey(savelogin.Key);
                }
                else
                    throw new Exception("No licences available. Please activate new licences or delete existing logins.");
            }
            else
                throw new Exception(string.Format("No User Found. USERNAME={0}, ROWCOUNT={1}", savelogin.User.Username, data.Tables[0].Rows.Count));

        }

        /// <summary>
        /// Returns every vehicle in the procedure's first result table; no filter is sent.
        /// </summary>
        public vehicles GetVehicles()
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_vehicle");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);


            DataSet data = new DataSet();

            Adapter.Fill(data);

            return new vehicles(data.Tables[0]);
        }
    }
}
