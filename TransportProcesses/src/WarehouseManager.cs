/*
 * Manages warehouses and their stock through stored procedures and two inline queries. One current
 * warehouse is held privately and exposed through CurrentWarehouse. NewWarehouse, Load(Guid) and
 * Save all replace it, and Save rebuilds it from the tables the procedure returns. The other
 * methods are reads that turn result tables into warehouse, stock item, stock count or lookup
 * collections, or a string array. Of these, GetWareHouseTaskItems also refreshes the shared lookup
 * cache. Every call creates its own connection from the string given at construction or from the
 * default cached database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TransportEntities;


namespace TransportProcesses
{
    public class WarehouseManager
    {
        private warehouse warehouse;
        private string connectionString = null;

        public WarehouseManager()
        {
            connectionString = TransportEntities.cache.Databases.Default.ConnectionString;
        }

        public WarehouseManager(string strconnectionString)
        {
            connectionString = strconnectionString;
        }

        public warehouse CurrentWarehouse
        {
            get
            {
                return warehouse;
            }
            set
            {
                warehouse = value;
            }
        }

        /// <summary>
        /// Replaces the current warehouse with a new empty object and always returns true.
        /// </summary>
        public bool NewWarehouse()
        {
            warehouse = new warehouse();
            return true;
        }

        /// <summary>
        /// Writes the current warehouse, which must be non-null and have non-null Address,
        /// Locations and ChargeTypes. The address, locations and prices go as three XML text
        /// parameters next to the scalar fields, and the Deleted flag is sent as 1 or 0.
        /// </summary>
        public bool Save()
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_save_warehouse");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.SelectCommand.Parameters.Add("@warehouse_id", SqlDbType.UniqueIdentifier).Value = warehouse.Id;
            da.SelectCommand.Parameters.Add("@description", SqlDbType.VarChar, 50).Value = warehouse.Description;
            da.SelectCommand.Parameters.Add("@warehouse_type_id", SqlDbType.Int).Value = warehouse.WarehouseType;
            da.SelectCommand.Parameters.Add("@address_id", SqlDbType.UniqueIdentifier).Value = warehouse.Address.Id;
            da.SelectCommand.Parameters.Add("@warehouse_deleted", SqlDbType.Bit).Value = (warehouse.Deleted ? 1 : 0);

            String xml = warehouse.Address.ToXML();
            da.SelectCommand.Parameters.Add("@ADDRESSES", SqlDbType.Text, xml.Length).Value = xml;

            string locations = warehouse.Locations.ToXML();
            da.SelectCommand.Parameters.Add("@WAREHOUSE_LOCATIONS", SqlDbType.Text, locations.Length).Value = locations;

            string rates = warehouse.ChargeTypes.ToXML();
            da.SelectCommand.Parameters.Add("@WAREHOUSE_PRICES", SqlDbType.Text, rates.Length).Value = rates;

            da.Fill(ds);

            // Re-create the warehouse object from the saved data
            warehouse = new warehouse(ds.Tables);

            // Returns true whenever no exception was thrown.
            return true;
        }

        public bool Load(Guid Id)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_warehouse");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.SelectCommand.Parameters.Add("@warehouse_id", SqlDbType.UniqueIdentifier).Value = Id;
            da.Fill(ds);

            // Replaces the current warehouse with one built from all returned tables; the result
            // is true unless an exception is thrown.
            warehouse = new warehouse(ds.Tables);

            return true;
        }

        /// <summary>
        /// Calls the same procedure without a warehouse id and turns only the first table into a
        /// collection; the current warehouse is left unchanged.
        /// </summary>
        public warehouses Load()
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_warehouse");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.Fill(ds);
            return new warehouses(ds.Tables[0]);
        }

        /// <summary>
        /// Reads stock moved in and out between two dates. The client and warehouse filters are
        /// sent only when the given id is not Guid.Empty, so Guid.Empty leaves that filter out of
        /// the call. The count type is never sent to the database; it goes only to
        /// stockCountCollection along with the two result tables.
        /// </summary>
        public stockCountCollection GetStockBetweenDates(DateTime start, DateTime end, Guid clientid, StockCountType stc, Guid warehouseid)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_stock_betweendates");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.SelectCommand.Parameters.Add("@start", SqlDbType.DateTime).Value = start;
            da.SelectCommand.Parameters.Add("@end", SqlDbType.DateTime).Value = end;
            if (clientid != Guid.Empty) da.SelectCommand.Parameters.Add("@client", SqlDbType.UniqueIdentifier).Value = clientid;
            if (warehouseid != Guid.Empty) da.SelectCommand.Parameters.Add("@warehouseid", SqlDbType.UniqueIdentifier).Value = warehouseid;
            da.Fill(ds);

            stockItems stockIn = new stockItems(ds.Tables[0]); //warehouse-in
            stockItems stockOut = new stockItems(ds.Tables[1]);//warehouse-out

            return new stockCountCollection(stockIn, stockOut, stc);
        }

        public stockItems GetWareHouseLocationsItems(Guid warehouseLocationId)
        {

            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_stock_items");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.SelectCommand.Parameters.Add("@location_id", SqlDbType.UniqueIdentifier).Value = warehouseLocationId;
            da.Fill(ds);

            // The stock items are built from the whole table set, not only from the first table.
            return new stockItems(ds.Tables);
        }

        public stockItems GetWareHouseTaskItems(Guid warehouseTaskId)
        {

            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_task_items");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.SelectCommand.Parameters.Add("@warehouse_task_id", SqlDbType.UniqueIdentifier).Value = warehouseTaskId;
            da.Fill(ds);
            // The second result table is loaded into the shared cache.Lookups before the stock
            // items are built from all tables. This call therefore changes the lookups seen by any
            // code that reads that cache.
            cache.Lookups.populate(ds.Tables[1]);
            return new stockItems(ds.Tables);
        }

        public stockItems LoadStockItemHistory(Guid itemid)
        {

            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_stock_history");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.SelectCommand.Parameters.Add("@item_id", SqlDbType.UniqueIdentifier).Value = itemid;
            da.Fill(ds);

            return new stockItems(ds.Tables);
        }
        public string[] LoadCustomerNumbers()
        {

            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("select distinct(customer_number) from stock_item");
            da.SelectCommand.CommandType = CommandType.Text;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet ds = new DataSet();

            da.Fill(ds);
            // The array is sized to the row count, so no rows gives an empty array; each entry is
            // the first column as text.
            string[] res = new string[ds.Tables[0].Rows.Count];
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                res[i] = ds.Tables[0].Rows[i][0].ToString();
            }
            return res;

        }

        public lookups LoadCustomerStockTypes(Guid id)
        {

            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("select distinct(stock_type)from stock_item where owner_id = @owner_id");
            da.SelectCommand.CommandType = CommandType.Text;
            da.SelectCommand.Connection = new SqlConnection(connectionString);
            // The owner id is compared as text, sent as the Guid's default hyphenated string in a
            // VarChar(50) parameter.
            da.SelectCommand.Parameters.Add("@owner_id", SqlDbType.VarChar, 50).Value = id.ToString();
            DataSet ds = new DataSet();

            da.Fill(ds);
            lookups stockTypes = new lookups();
            stockTypes.Clear();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Each distinct stock_type value must be Guid text, or the Guid constructor
                // throws. The value is resolved through the cached lookups, and only non-null
                // results with a non-empty id are kept.
                lookup stockType = cache.Lookups.GetLookupTypeValue(new Guid(ds.Tables[0].Rows[i][0].ToString()));
                if (stockType != null && stockType.Id != Guid.Empty) stockTypes.Add(stockType);
            }
            return stockTypes;
        }
    }

}
