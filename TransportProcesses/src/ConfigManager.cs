/*
 * Reads and writes configuration data for the transport programs: lookup lists and their items,
 * named web text, vehicle types and application data. Each method builds its own connection from
 * the connection string fixed at construction, which is either passed in or taken from the default
 * cached database. Each method calls one stored procedure, through a generated table adapter or a
 * plain SqlDataAdapter. Save methods serialise entity collections to XML and pass it as a text
 * parameter. Single-item overloads wrap the item in a new collection and reuse the collection
 * method.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TransportEntities;
using System.Collections.Generic;
using Processes;
using Processes.ConfigDataSetTableAdapters;

namespace TransportProcesses
{
    public class ConfigManager
    {
        /// <summary>
        /// Set once by a constructor and read by every method; each call creates a new
        /// SqlConnection from it, so no connection is kept between calls.
        /// </summary>
        private string _connectionString = null;
        public ConfigManager(string strConnection)
        {
            _connectionString = strConnection;
        }
        public ConfigManager()
        {
            _connectionString = cache.Databases.Default.ConnectionString;
        }
        public lookups GetLookUps(int? type)
        {
            return GetLookUps(type, null);
        }
        /// <summary>
        /// Runs the lookup load procedure filtered by type, passing null through unchanged, and
        /// lets the lookups collection populate itself from the returned table. The include_deleted
        /// flag is handed to populate, and the one-argument overload passes null for it.
        /// </summary>
        public lookups GetLookUps(int? type, bool? include_deleted)
        {
            sp_load_web_lookupTableAdapter adapter = new sp_load_web_lookupTableAdapter();
            lookups result = new lookups();
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                adapter.Connection = conn;
                result.populate(adapter.GetData(type), include_deleted);
            }

            return result;
        }

        public string GetWebText(string contentName)
        {

            sp_load_webtextTableAdapter webAdapt = new sp_load_webtextTableAdapter();
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                webAdapt.Connection = conn;
                DataTable dt = webAdapt.GetData(contentName);
                // Only the content column of the first row is used; when no rows come back, an
                // empty string is returned rather than null.
                if (dt.Rows.Count > 0) return dt.Rows[0]["content"].ToString();
            }

            return string.Empty;

        }

        public List<string> GetAllWebTextNames()
        {
            List<string> output = new List<string>();
            sp_load_webtextTableAdapter webAdapt = new sp_load_webtextTableAdapter();
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                webAdapt.Connection = conn;
                // Calls the same load procedure as GetWebText with a null name and collects the
                // contentName column of every row returned, in row order.
                DataTable dt = webAdapt.GetData(null);
                foreach (DataRow dr in dt.Rows) output.Add(dr["contentName"].ToString());
            }

            return output;

        }

        public void SaveLookUps(lookups l)
        {
            sp_save_web_lookupTableAdapter adapter = new sp_save_web_lookupTableAdapter();
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                adapter.Connection = conn;
                // The returned table is never read, so GetData serves only to execute the save
                // procedure with the XML argument.
                adapter.GetData(l.ToXML(true));
            }
        }
        public void SaveLookUpItems(lookups l)
        {
            sp_save_lookup_itemTableAdapter adapter = new sp_save_lookup_itemTableAdapter();
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                adapter.Connection = conn;
                adapter.GetData(l.ItemsToXML(true));
            }
        }

        /// <summary>
        /// Saves the lookup record before its items, as two separate calls, each with its own
        /// connection.
        /// </summary>
        public void SaveLookUp(lookup l)
        {
            lookups l2 = new lookups();
            l2.Add(l);
            SaveLookUps(l2);
            SaveLookUpItems(l2);
        }

        public void SaveVehicleTypes(vehicleTypes l)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_save_vehicle_type");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(_connectionString);
            DataSet ds = new DataSet();

            string xml = l.ToXML(true);
            // Text parameters are sized to the XML string length; the vehicle types and their
            // charges go as two separate XML documents in one procedure call.
            da.SelectCommand.Parameters.Add("@items", SqlDbType.Text, xml.Length).Value = xml;

            string xml2 = l.ChargesToXML();
            da.SelectCommand.Parameters.Add("@vehicleTypecharges", SqlDbType.Text, xml2.Length).Value = xml2;

            // Fill opens the closed connection, runs the procedure and closes it again; the filled
            // DataSet is then discarded.
            da.Fill(ds);
        }

        public void SaveWebtext(string contentName, string content)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_save_webtext");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(_connectionString);
            DataSet ds = new DataSet();

            // Both VarChar parameters are sized from the string lengths, so a null argument throws
            // a NullReferenceException before any database call.
            da.SelectCommand.Parameters.Add("@cont_name", SqlDbType.VarChar, contentName.Length).Value = contentName;
            da.SelectCommand.Parameters.Add("@cont", SqlDbType.VarChar, content.Length).Value = content;

            da.Fill(ds);
        }

        public void SaveAppData(applicaionInfos appdata)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_save_app_data");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(_connectionString);
            DataSet ds = new DataSet();

            string xml = appdata.ToXML();
            da.SelectCommand.Parameters.Add("@appdata", SqlDbType.Text, xml.Length).Value = xml;

            da.Fill(ds);
        }

        public void SaveAppData(applicationInfo appdata)
        {
            applicaionInfos appdata2 = new applicaionInfos();
            appdata2.Add(appdata);
            SaveAppData(appdata2);
        }

        public applicaionInfos GetAppData(Nullable<Guid> id, string appValue)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_app_data");
            // Each filter is added only when it is supplied: the id only if it has a value, and
            // appValue only if it differs from string.Empty.
            if (id.HasValue)
            {
                da.SelectCommand.Parameters.Add("@app_dataId", SqlDbType.UniqueIdentifier).Value = id.Value;
            }
            if (appValue != string.Empty)
            {
                da.SelectCommand.Parameters.Add("@app_value_name", SqlDbType.VarChar, 100).Value = appValue;
            }
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(_connectionString);
            DataSet ds = new DataSet();

            da.Fill(ds);

            // The collection is built from the first result table only.
            return new applicaionInfos(ds.Tables[0]);

        }
    }
}
