/*
 * Loads and saves vehicles through stored procedures and keeps the most recent vehicle in the
 * public CurrentVehicle field. Both Save and Load replace that field with a vehicle rebuilt from
 * the tables the procedure returns. After a save, therefore, the field holds a new object built
 * from the returned data, not the one that was passed in. The connection string comes from the
 * constructor or from the default cached database, and each call opens its own connection.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using TransportEntities;

namespace TransportProcesses
{
    public class VehicleManager
    {
        private string connectionString = null;
        public vehicle CurrentVehicle = null;

        public VehicleManager()
        {
            connectionString = TransportEntities.cache.Databases.Default.ConnectionString;
        }

        public VehicleManager(string conn)
        {
            connectionString = conn;
        }

        public vehicles GetVehicles()
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_vehicle");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                da.SelectCommand.Connection = conn;
                DataSet ds = new DataSet();
                da.Fill(ds);

                // No parameters are added, and the collection is built from the first result
                // table.
                return new vehicles(ds.Tables[0]);
            }
        }

        /// <summary>
        /// Adds the scalar vehicle fields to a command's parameters. The vehicle type id is sent
        /// only when a type is set. The driver and client costs are sent only when the charges hold
        /// an entry for the type codes DM and CM respectively. Notes must not be null, because its
        /// length sizes the parameter.
        /// </summary>
        public void AppSQLParameters(SqlParameterCollection sqlParameterCollection, vehicle v)
        {
            sqlParameterCollection.Add("@vehicle_id", SqlDbType.UniqueIdentifier).Value = v.Id;
            if(v.VehicleType != null) sqlParameterCollection.Add("@vehicle_type_id", SqlDbType.UniqueIdentifier).Value = v.VehicleType.Id;
            sqlParameterCollection.Add("@registration", SqlDbType.VarChar, 50).Value = v.Registration;
            sqlParameterCollection.Add("@number", SqlDbType.VarChar, 50).Value = v.Number;
            sqlParameterCollection.Add("@state", SqlDbType.Int).Value = (int)v.VehicleState;
            sqlParameterCollection.Add("@notes", SqlDbType.Text, v.Notes.Length).Value = v.Notes;
            sqlParameterCollection.Add("@deleted", SqlDbType.Bit).Value = v.Deleted;
            if (v.Charges.GetTypeCodeValue("DM") != null) sqlParameterCollection.Add("@driver", SqlDbType.Decimal).Value = v.Charges.GetTypeCodeValue("DM").Cost;
            if (v.Charges.GetTypeCodeValue("CM") != null) sqlParameterCollection.Add("@client", SqlDbType.Decimal).Value = v.Charges.GetTypeCodeValue("CM").Cost;
        }

        public bool Save(vehicle v)
        {
            CurrentVehicle = v;
            return Save();
        }

        /// <summary>
        /// Saves CurrentVehicle, which must be set beforehand by Save(vehicle) or Load. Its charges
        /// and warehouse locations are sent as two XML text parameters alongside the scalar fields.
        /// </summary>
        public bool Save()
        {
  
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_save_vehicle");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                da.SelectCommand.Connection = conn;
                DataSet ds = new DataSet();

                AppSQLParameters(da.SelectCommand.Parameters, CurrentVehicle);
              
                string prices = CurrentVehicle.Charges.ToXML();
                da.SelectCommand.Parameters.Add("@VEHICLE_CHARGES", SqlDbType.Text, prices.Length).Value = prices;

                
                string warehouses = CurrentVehicle.WarehouseLocations.ToXML();
                da.SelectCommand.Parameters.Add("@WAREHOUSE_LOCATIONS", SqlDbType.Text, warehouses.Length).Value = warehouses;

                da.Fill(ds);
                CurrentVehicle = new vehicle(ds.Tables,0);
                // Returns true when the procedure returned at least one result set; CurrentVehicle
                // has already been rebuilt from index 0 at this point.
                return ds.Tables.Count > 0;
            }
        }

        public vehicle Load(Guid? Id)
        {
            SqlDataAdapter da = new SqlDataAdapter();

            da.SelectCommand = new SqlCommand("sp_load_vehicle");
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                da.SelectCommand.Connection = conn;
                DataSet ds = new DataSet();
                da.SelectCommand.Parameters.Add("@VEHICLE_ID", SqlDbType.UniqueIdentifier).Value = Id;
                da.Fill(ds);

                // Load also replaces CurrentVehicle, so a later parameterless Save writes this
                // loaded vehicle.
                CurrentVehicle = new vehicle(ds.Tables,0);
                return CurrentVehicle;
            }
        }
    }
}
