/*
 * Reads and writes transport jobs, routes, notes, transfers, addresses and driver locations in SQL
 * Server, each through one stored procedure call. Loads fill a DataSet and wrap its tables in
 * entity collections. Writes open a connection, start a transaction, pass scalar and XML
 * parameters, and commit, or roll back and rethrow. Saving a job always goes through the private
 * save(): it checks the job has legs, may take the next job reference, then sends the fields from
 * AppSQLParameters and six XML payloads to sp_save_job. The public Job field is the shared state
 * that AppSQLParameters and save() read, so it must be set before either runs, either by
 * Save(job), NewJob or direct assignment.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using TransportEntities;
using static TransportEntities.cache;
using TransportProcesses;

namespace TransportProcesses
{
    /// <summary>
    /// Holds one current job and one connection string; every database method opens its own
    /// SqlConnection from that string and disposes it before returning.
    /// </summary>
    public class JobManager
    {
        /// <summary>
        /// The job that AppSQLParameters and save() read; Save() swaps it for the object rebuilt
        /// from the saved rows.
        /// </summary>
        public job Job;
        /// <summary>
        /// Set once by a constructor and reused by every call, including the ConfigManager that
        /// save() creates.
        /// </summary>
        string connectionString = null;

        /// <summary>
        /// Uses the connection string of Databases.Default.
        /// </summary>
        public JobManager()
        {
            connectionString = Databases.Default.ConnectionString;
        }

        /// <summary>
        /// Uses the given connection string as is, for a database other than the default one.
        /// </summary>
        public JobManager(string constr)
        {
            connectionString = constr;
        }

        /// <summary>
        /// Adds the scalar parameters of sp_save_job from Job. Each foreign key is added only when
        /// its Id is not Guid.Empty, so an unset person, vehicle or vehicle type sends no parameter
        /// at all rather than an empty GUID. Job.Contact, Client, Driver, Vehicle and VehicleType
        /// are read without a null check, so they must be non-null objects.
        /// </summary>
        public void AppSQLParameters(SqlParameterCollection sqlParameterCollection)
        {
            sqlParameterCollection.Add("@JOB_ID", SqlDbType.UniqueIdentifier).Value = Job.Id;

            if (Job.Contact.Id != Guid.Empty)
                sqlParameterCollection.Add("@CONTACT_ID", SqlDbType.UniqueIdentifier).Value = Job.Contact.Id;
            // When the client is itself a contact, the contact's owner is sent as the client. For
            // example, a client of PersonType.Contact whose ContactOwner is X gives @CLIENT_ID =
            // X, not the contact's own Id.
            if (Job.Client.Id != Guid.Empty)
                sqlParameterCollection.Add("@CLIENT_ID", SqlDbType.UniqueIdentifier).Value =
                    Job.Client.PersonType == PersonType.Contact ? Job.Client.ContactOwner : Job.Client.Id;
            if (Job.Driver.Id != Guid.Empty)
                sqlParameterCollection.Add("@DRIVER_ID", SqlDbType.UniqueIdentifier).Value = Job.Driver.Id;
            if (Job.Vehicle.Id != Guid.Empty)
                sqlParameterCollection.Add("@VEHICLE_ID", SqlDbType.UniqueIdentifier).Value = Job.Vehicle.Id;
            if (Job.VehicleType.Id != Guid.Empty)
                sqlParameterCollection.Add("@VEHICLE_TYPE_ID", SqlDbType.UniqueIdentifier).Value = Job.VehicleType.Id;

            // Both cost figures are totals over all leg charges, split by lookup type. The
            // distance is the legs' combined value, not a field stored on the job.
            sqlParameterCollection.Add("@DRIVER_COST", SqlDbType.Decimal).Value = Job.JobLegs.Charges.GetTotal(lookupTypes.Driver_Costs);
            sqlParameterCollection.Add("@CLIENT_COST", SqlDbType.Decimal).Value = Job.JobLegs.Charges.GetTotal(lookupTypes.Client_Charges);
            sqlParameterCollection.Add("@DISTANCE", SqlDbType.Decimal).Value = Job.JobLegs.Distance;
            sqlParameterCollection.Add("@JOB_DELETED", SqlDbType.Bit).Value = Job.Deleted;
            sqlParameterCollection.Add("@JOB_STATE", SqlDbType.Int).Value = (Int32)Job.JobState;
            sqlParameterCollection.Add("@CREATED", SqlDbType.DateTime).Value = Job.Created;
            // The edit time is the local clock at the moment the parameters are built, whatever
            // Job holds.
            sqlParameterCollection.Add("@EDITED", SqlDbType.DateTime).Value = DateTime.Now;
            sqlParameterCollection.Add("@reference", SqlDbType.VarChar, 100).Value = Job.Ref;
            sqlParameterCollection.Add("@client_reference", SqlDbType.VarChar, 100).Value = Job.CRef;
            // Editor, Creator and Owner are optional objects, and a null one leaves its parameter
            // out.
            if (Job.Editor != null)
            {
                sqlParameterCollection.Add("@EDITOR", SqlDbType.UniqueIdentifier).Value = Job.Editor.Id;
            }

            if (Job.Creator != null)
            {
                sqlParameterCollection.Add("@CREATOR", SqlDbType.UniqueIdentifier).Value = Job.Creator.Id;
            }
            if (Job.Owner != null)
            {
                sqlParameterCollection.Add("@OPERATOROWNER", SqlDbType.UniqueIdentifier).Value = Job.Owner.Id;
            }
            // The job name is sent as VarChar(200) even when null.
            sqlParameterCollection.Add("@JOBNAME", SqlDbType.VarChar, 200).Value = Job.JobName;

            // A latitude of exactly 0 counts as no driver position, so neither coordinate is sent.
            // Longitude is not checked.
            if (Job.DriverLocation.Latitude != 0)
            {
                sqlParameterCollection.Add("@DRIVER_LONG", SqlDbType.Float).Value = Job.DriverLocation.Longitude;
                sqlParameterCollection.Add("@DRIVER_LAT", SqlDbType.Float).Value = Job.DriverLocation.Latitude;
            }

            // A null delivery service sends no parameter.
            if (Job.DeliveryService != null)
            {
                sqlParameterCollection.Add("@delivery_service_id", SqlDbType.UniqueIdentifier).Value = Job.DeliveryService.Id;
            }
        }

        /// <summary>
        /// Sets Job and saves it, returning the raw DataSet from sp_save_job. Unlike Save(), it
        /// does not check for a login and does not rebuild Job from the result.
        /// </summary>
        public DataSet Save(job j)
        {
            this.Job = j;
            return save();
        }

        /// <summary>
        /// Saves a routes collection in one transaction, sending its route XML and its job-leg XML
        /// together to sp_save_route. Any rows the procedure returns are filled and then discarded.
        /// </summary>
        public void SaveRoutes(routes r)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlTransaction t = conn.BeginTransaction();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand("sp_save_route");
                adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
                adapter.SelectCommand.Connection = conn;
                adapter.SelectCommand.Transaction = t;
                DataSet dataSet = new DataSet();
                string xml = r.ToXML();
                // The parameter size is the XML string length, so it matches this payload exactly.
                adapter.SelectCommand.Parameters.Add("@route", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = r.JobLegXML();
                adapter.SelectCommand.Parameters.Add("@jobleg", System.Data.SqlDbType.Text, xml.Length).Value = xml;

                // Commit comes after Fill, so nothing is kept unless the whole procedure ran. On
                // failure the transaction rolls back and a plain Exception is thrown whose message
                // starts with "Rolled back." and carries only the original message.
                try
                {
                    adapter.Fill(dataSet);
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.Rollback();
                    throw new Exception(string.Format("Rolled back. {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Saves notes the same way as SaveRoutes, with one XML parameter to sp_save_note in its
        /// own transaction.
        /// </summary>
        public void SaveNotes(notes n)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlTransaction t = conn.BeginTransaction();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand("sp_save_note");
                adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
                adapter.SelectCommand.Connection = conn;
                adapter.SelectCommand.Transaction = t;
                DataSet dataSet = new DataSet();
                string xml = n.ToXML();
                adapter.SelectCommand.Parameters.Add("@notes", System.Data.SqlDbType.Text, xml.Length).Value = xml;

                try
                {
                    adapter.Fill(dataSet);
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.Rollback();
                    throw new Exception(string.Format("Rolled back. {0}", ex.Message));
                }
            }
        }

        public void SaveRoutes(route r)
        {
        }

        /// <summary>
        /// Core job save, called by both Save overloads. The steps run in this order: leg check,
        /// reference assignment, then one transactional sp_save_job call.
        /// </summary>
        DataSet save()
        {
            // A job with no legs is rejected before any reference number is used or any connection
            // opened.
            if (Job.JobLegs.Count == 0)
                throw new MinLocationException();

            // Only a job with no reference that is not being deleted takes a new one, so saving
            // the job again keeps the reference it already has.
            if (string.IsNullOrEmpty(Job.Ref) && Job.JobState != JobState.DELETED)
            {
                ConfigManager cMgr = new ConfigManager(connectionString);
                // Reads the JOB_REF counter entry through ConfigManager. The new reference is the
                // JobPreFix value from the cache followed by the counter, and the counter is then
                // incremented and saved. For example, prefix "WEB" and counter "1041" give Ref
                // "WEB1041" and store "1042". int.Parse throws if the stored counter is not an
                // integer.
                applicationInfo appInfo = cMgr.GetAppData(null, applicaionInfos.JOB_REF).GetByValueName(applicaionInfos.JOB_REF, "1");
                Job.Ref = string.Format("{0}{1}", TransportEntities.cache.AppInfo.GetByValueName("JobPreFix", "WEB").AppValue, appInfo.AppValue);
                appInfo.AppValue = (int.Parse(appInfo.AppValue) + 1).ToString();
                // The counter is saved before the job transaction below begins, so rolling that
                // transaction back does not undo the increment.
                cMgr.SaveAppData(appInfo);
            }

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlTransaction t = conn.BeginTransaction();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand("sp_save_job");
                adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
                adapter.SelectCommand.Connection = conn;
                adapter.SelectCommand.Transaction = t;
                DataSet dataSet = new DataSet();
                // The scalar parameters come first, then six XML documents built from the legs,
                // charges, stock actions, job items, notes and expected stock actions.
                AppSQLParameters(adapter.SelectCommand.Parameters);
                // The legs serialize with the whole job passed in, unlike the other payloads,
                // which serialize from their own collections.
                string xml = Job.JobLegs.ToXML(Job);
                adapter.SelectCommand.Parameters.Add("@JOBLEG", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = Job.JobLegs.Charges.ToXML();
                adapter.SelectCommand.Parameters.Add("@CHARGE", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = Job.JobLegs.StockActions.ToXML();
                adapter.SelectCommand.Parameters.Add("@ACTION", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = Job.GetJobItems().ToXML();
                adapter.SelectCommand.Parameters.Add("@STOCK_ITEM", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = Job.Notes.ToXML();
                adapter.SelectCommand.Parameters.Add("@NOTES", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = Job.JobLegs.StockActions.ToExpectedXML();
                adapter.SelectCommand.Parameters.Add("@EXPECTED_ACTION", System.Data.SqlDbType.Text, xml.Length).Value = xml;

                try
                {
                    // Fill runs the procedure and collects every result set it returns. Save()
                    // relies on these tables to rebuild the job.
                    adapter.Fill(dataSet);
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.Rollback();
                    throw new Exception(string.Format("Rolled back. {0}", ex.Message));
                }

                // The DataSet is returned only after a successful commit, because the catch block
                // always throws.
                return dataSet;
            }
        }

        /// <summary>
        /// Refuses to save without a current login. It then replaces Job with a new job built from
        /// the saved tables, so a caller holding the old Job object holds a copy that is no longer
        /// current.
        /// </summary>
        public void Save()
        {
            if (Logins.CurrentLogin == null) throw new Exception("Please login.");
            Job = new job(save().Tables);
        }

        /// <summary>
        /// Loads driver-monitor summaries for a time window around now. The start is now minus the
        /// MONITOR_LEAD_HOURS value and the end is now plus the MONITOR_ELAPSED_HOURS value; if
        /// both are 36, the window runs from 36 hours ago to 36 hours ahead. Fill opens and closes
        /// the connection itself.
        /// </summary>
        public jobSummaries GetJobInfo(Guid? jobid)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_driver_monitor");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@start", System.Data.SqlDbType.DateTime).Value = DateTime.Now.AddHours(
                    -AppInfo.GetByValueName(applicaionInfos.MONITOR_LEAD_HOURS, "36").AppIntValue);
                adapter.SelectCommand.Parameters.Add("@end", System.Data.SqlDbType.DateTime).Value = DateTime.Now.AddHours(
                    AppInfo.GetByValueName(applicaionInfos.MONITOR_ELAPSED_HOURS, "36").AppIntValue);

                // With no job id the procedure receives no @job_id, and the window alone filters
                // the rows.
                if (jobid.HasValue)
                    adapter.SelectCommand.Parameters.Add("@job_id", SqlDbType.UniqueIdentifier).Value = jobid;

                adapter.Fill(dataSet);
            }
            // Only the first result table is used.
            return new jobSummaries(dataSet.Tables[0]);
        }

        /// <summary>
        /// Loads the charge types whose owner is the given id, reading only the first result table.
        /// </summary>
        public chargeTypes GetChargeTypes(Guid id)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_charge_types");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@owner_id", System.Data.SqlDbType.UniqueIdentifier).Value = id;

                adapter.Fill(dataSet);
            }
            return new chargeTypes(dataSet.Tables[0]);
        }

        public List<transfer> GetTransfers()
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_transfers");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            string ids = string.Empty;
            foreach (applicationInfo info in AppInfo)
            {
                if (info.AppValueName.Contains(applicaionInfos.TRANSFER))
                    ids += string.Format("%{0}% ", info.AppValue);
            }
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@ids", System.Data.SqlDbType.Text, ids.Length).Value = ids;

                adapter.Fill(dataSet);
            }
            List<transfer> lst = transfer.LoadTransfers(dataSet.Tables);
            // The list is sorted in memory with String.CompareTo, which is culture-sensitive, not
            // ordinal.
            lst.Sort(delegate(transfer p1, transfer p2) { return p1.Name.CompareTo(p2.Name); });
            return lst;
        }

        /// <summary>
        /// Saves a transfer list by sending its addresses and charge types as two XML parameters to
        /// sp_save_transfers in one transaction.
        /// </summary>
        public void SaveTransfers(List<transfer> t)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand("sp_save_transfers");
                adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
                adapter.SelectCommand.Connection = conn;
                adapter.SelectCommand.Transaction = trans;
                DataSet dataSet = new DataSet();
                string xml = transfer.GetAddresses(t).ToXML();
                adapter.SelectCommand.Parameters.Add("@addresses", System.Data.SqlDbType.Text, xml.Length).Value = xml;
                xml = transfer.GetChargeTypes(t).ToXML();
                adapter.SelectCommand.Parameters.Add("@chargetypes", System.Data.SqlDbType.Text, xml.Length).Value = xml;

                try
                {
                    adapter.Fill(dataSet);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw new Exception(string.Format("Rolled back. {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Loads a driver's last location inside a transaction with the same rollback-and-rethrow
        /// handling as the writes. It returns a location built from the first row, or null when the
        /// procedure returns no rows.
        /// </summary>
        public location GetDriverLocation(Guid driverid)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlTransaction t = conn.BeginTransaction();
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand("sp_load_driver_location");
                adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
                adapter.SelectCommand.Connection = conn;
                adapter.SelectCommand.Transaction = t;
                DataSet dataSet = new DataSet();
                adapter.SelectCommand.Parameters.Add("@DRIVER_ID", SqlDbType.UniqueIdentifier).Value = driverid;

                try
                {
                    adapter.Fill(dataSet);
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.Rollback();
                    throw new Exception(string.Format("Rolled back. {0}", ex.Message));
                }

                if (dataSet.Tables[0].Rows.Count > 0)
                    return new location(dataSet.Tables[0].Rows[0]);
                else
                    return null;
            }
        }

        /// <summary>
        /// Same as the full Get(type, deleted, pnumber) with no deleted filter and no phone number.
        /// </summary>
        public jobSummaries Get(int? type)
        {
            return Get(type, null, string.Empty);
        }

        /// <summary>
        /// Loads job summaries from sp_load_jobs. Each filter becomes a parameter only when it is
        /// given, so null type or deleted and an empty or null phone number add nothing.
        /// </summary>
        public jobSummaries Get(int? type, bool? deleted, string pnumber)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_jobs");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                if (type.HasValue)
                {
                    adapter.SelectCommand.Parameters.Add("@jobtype", System.Data.SqlDbType.Int).Value = type.Value;
                }

                if (deleted.HasValue)
                {
                    // The flag is sent as 1 or 0 on a Bit parameter.
                    adapter.SelectCommand.Parameters.Add("@deleted", SqlDbType.Bit).Value = deleted.Value ? 1 : 0;
                }

                if (!string.IsNullOrEmpty(pnumber))
                {
                    adapter.SelectCommand.Parameters.Add("@phone_number", SqlDbType.VarChar, 100).Value = pnumber;
                }

                adapter.Fill(dataSet);
            }
            return new jobSummaries(dataSet.Tables[0]);
        }

        /// <summary>
        /// Date-range search with every text filter empty and null from and to dates.
        /// </summary>
        public jobSummaries Get(DateTime start, DateTime end)
        {
            return Get(start, end, string.Empty, string.Empty, string.Empty, string.Empty, null, null);
        }

        /// <summary>
        /// Calls sp_load_route with no date parameter and builds routes from all the returned
        /// tables.
        /// </summary>
        public routes Get()
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_route");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.Fill(dataSet);
            }
            return new routes(dataSet.Tables);
        }

        /// <summary>
        /// Same as Get() but passes the route date to sp_load_route.
        /// </summary>
        public routes GetRoutes(DateTime d)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_route");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@ROUTE_DATE", SqlDbType.DateTime).Value = d;
                adapter.Fill(dataSet);
            }
            return new routes(dataSet.Tables);
        }

        /// <summary>
        /// Full job search through sp_load_jobs. A DateTime.MinValue start or end leaves that bound
        /// out, and a text filter is left out only when it equals string.Empty. Text filters go as
        /// NVarChar with no size set.
        /// </summary>
        public jobSummaries Get(DateTime start, DateTime end, string reference, string cref, string name,
            string postcode, DateTime? from, DateTime? to)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_jobs");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                if (start != DateTime.MinValue)
                    adapter.SelectCommand.Parameters.Add("@START", System.Data.SqlDbType.DateTime).Value = start;
                if (end != DateTime.MinValue)
                    adapter.SelectCommand.Parameters.Add("@END", System.Data.SqlDbType.DateTime).Value = end;

                if (from != DateTime.MinValue)
                    adapter.SelectCommand.Parameters.Add("@from", System.Data.SqlDbType.DateTime).Value = from;
                if (to != DateTime.MinValue)
                    adapter.SelectCommand.Parameters.Add("@to", System.Data.SqlDbType.DateTime).Value = to;

                if (reference != string.Empty)
                    adapter.SelectCommand.Parameters.Add("@ref", SqlDbType.NVarChar).Value = reference;
                if (cref != string.Empty)
                    adapter.SelectCommand.Parameters.Add("@cref", SqlDbType.NVarChar).Value = cref;
                if (postcode != string.Empty)
                    adapter.SelectCommand.Parameters.Add("@postcode", SqlDbType.NVarChar).Value = postcode;
                if (name != string.Empty)
                    adapter.SelectCommand.Parameters.Add("@name", SqlDbType.NVarChar).Value = name;
                adapter.Fill(dataSet);
            }
            return new jobSummaries(dataSet.Tables[0]);
        }

        /// <summary>
        /// Sends only the date range; client and contact are not added as parameters.
        /// </summary>
        public jobSummaries Get(DateTime start, DateTime end, Guid client, Guid contact)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_jobs");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@START", System.Data.SqlDbType.DateTime).Value = start;
                adapter.SelectCommand.Parameters.Add("@END", System.Data.SqlDbType.DateTime).Value = end;
                adapter.Fill(dataSet);
            }
            return new jobSummaries(dataSet.Tables[0]);
        }

        public jobSummaries GetStockInfo(DateTime start, DateTime end)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_jobs");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            jobSummaries j;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@START", System.Data.SqlDbType.DateTime).Value = start;
                adapter.SelectCommand.Parameters.Add("@END", System.Data.SqlDbType.DateTime).Value = end;
                adapter.Fill(dataSet);
                j = new jobSummaries(dataSet.Tables[0]);
            }

            dataSet = new DataSet();
            adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_stock_action");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@jobids", SqlDbType.Text, j.IDs().Length).Value = j.IDs();
                adapter.Fill(dataSet);
            }
            // The actions are attached before the items, matching the order in which they are
            // fetched.
            j.LoadActions(new stockActions(dataSet.Tables[0]));

            dataSet = new DataSet();
            adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_task_items");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@jobids", SqlDbType.Text, j.IDs().Length).Value = j.IDs();
                adapter.Fill(dataSet);
            }
            j.LoadActionsItems(new stockItems(dataSet.Tables[0]));
            return j;
        }

        /// <summary>
        /// Loads jobs for a client, a contact or both. An empty Guid leaves that filter out, so two
        /// empty Guids send no filter.
        /// </summary>
        public jobSummaries GetClientJobs(Guid client, Guid contact)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_jobs");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                if (client != Guid.Empty)
                    adapter.SelectCommand.Parameters.Add("@clientid", SqlDbType.UniqueIdentifier).Value = client;
                if (contact != Guid.Empty)
                    adapter.SelectCommand.Parameters.Add("@contactid", SqlDbType.UniqueIdentifier).Value = contact;
                adapter.Fill(dataSet);
            }
            return new jobSummaries(dataSet.Tables[0]);
        }

        /// <summary>
        /// Looks up street addresses matching the text. The command timeout is raised to 60 seconds
        /// for this query, and the text goes as VarChar(200).
        /// </summary>
        public addresses GetAddresses(string strAddress)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_streets");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.CommandTimeout = 60;
                adapter.SelectCommand.Parameters.Add("@street", SqlDbType.VarChar, 200).Value = strAddress;
                adapter.Fill(dataSet);
            }
            return new addresses(dataSet.Tables[0]);
        }

        /// <summary>
        /// Loads the address book of one person, reading only the first result table.
        /// </summary>
        public addresses GetAddresses(Guid personid)
        {
            DataSet dataSet = new DataSet();
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_addressbook");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@person_id", SqlDbType.UniqueIdentifier).Value = personid;
                adapter.Fill(dataSet);
            }
            return new addresses(dataSet.Tables[0]);
        }

        /// <summary>
        /// Loads a job with the deleted flag unset and without the client's charge types.
        /// </summary>
        public job Load(Guid Id)
        {
            return Load(Id, null, null);
        }

        /// <summary>
        /// Loads a job with the deleted flag unset, optionally with the client's charge types.
        /// </summary>
        public job Load(Guid Id, bool? loadClient)
        {
            return Load(Id, null, loadClient);
        }

        public job Load(Guid Id, bool? deleted, bool? loadClient)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand("sp_load_job");
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                DataSet dataSet = new DataSet();
                adapter.SelectCommand.Connection = connection;
                adapter.SelectCommand.Parameters.Add("@JOB_ID", System.Data.SqlDbType.UniqueIdentifier).Value = Id;

                if (null != deleted && deleted.Value)
                {
                    adapter.SelectCommand.Parameters.Add("@deleted", SqlDbType.Bit).Value = 1;
                }
                adapter.Fill(dataSet);
                job j = new job(dataSet.Tables);
                if (j.Client.Id != Guid.Empty && null != loadClient && loadClient.Value)
                    j.Client.ChargeTypes = GetChargeTypes(j.Client.Id);
                return j;
            }
        }

        /// <summary>
        /// Starts a blank job in Job, which a later Save() will save.
        /// </summary>
        public void NewJob()
        {
            Job = new job();
        }
    }

    /// <summary>
    /// Thrown by save() when a job has no legs, before any database work.
    /// </summary>
    public class MinLocationException : Exception
    {
        public MinLocationException()
            : base("Job must have a minimum of one location.")
        {
        }
    }
}
