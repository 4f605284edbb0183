/*
 * Wraps four stored procedures, two loads and two saves, as adapters that share one Fill helper.
 * Each subclass fixes the procedure name, its single parameter name and that parameter's SQL type.
 * Callers set Connection before calling GetData.
 */
using System.Data;
using System.Data.SqlClient;

namespace Processes.ConfigDataSetTableAdapters
{
    /// <summary>
    /// The table adapters of ConfigManager: each calls its stored procedure on the connection it
    /// is given and returns the first table.
    /// </summary>
    public abstract class ConfigTableAdapter
    {
        /// <summary>
        /// Used as is by Fill; if it is closed, the adapter opens it around the query and closes it
        /// afterwards.
        /// </summary>
        public SqlConnection Connection { get; set; }

        protected DataTable Fill(string procedure, string parameter, SqlDbType type, object value)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand(procedure);
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = Connection;
            // A null argument, such as a null lookup type, is sent as DBNull so the procedure
            // receives SQL NULL.
            da.SelectCommand.Parameters.Add(parameter, type).Value = value ?? System.DBNull.Value;
            DataSet ds = new DataSet();

            da.Fill(ds);

            // A procedure that returns no result set yields an empty table rather than null.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }
    }

    public class sp_load_web_lookupTableAdapter : ConfigTableAdapter
    {
        public DataTable GetData(int? type)
        {
            return Fill("sp_load_web_lookup", "@type", SqlDbType.Int, type);
        }
    }

    public class sp_load_webtextTableAdapter : ConfigTableAdapter
    {
        public DataTable GetData(string contentName)
        {
            return Fill("sp_load_webtext", "@cont_name", SqlDbType.VarChar, contentName);
        }
    }

    public class sp_save_web_lookupTableAdapter : ConfigTableAdapter
    {
        public DataTable GetData(string xml)
        {
            return Fill("sp_save_web_lookup", "@lookups", SqlDbType.Text, xml);
        }
    }

    public class sp_save_lookup_itemTableAdapter : ConfigTableAdapter
    {
        public DataTable GetData(string xml)
        {
            return Fill("sp_save_lookup_item", "@lookupitems", SqlDbType.Text, xml);
        }
    }
}
