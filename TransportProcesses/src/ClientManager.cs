/*
 * Reads and writes clients through stored procedures, using the connection string given to the
 * constructor. LoadClient fills a DataSet from sp_load_client and passes all of its tables to the
 * client constructor. SaveClient sends the client's fields to sp_save_client inside one
 * transaction, along with its phones, addresses, charges, charge types and contacts, and the
 * contacts' phones and addresses, each serialized to XML. GetCache delegates to LoginManager with
 * the same connection string.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using TransportEntities;

namespace TransportProcesses
{
    /// <summary>
    /// Loads and saves web clients with their contacts, and reads the cache for the web site.
    /// </summary>
    public class ClientManager
    {
        /// <summary>
        /// Set once by the constructor; each call builds its own connection from it.
        /// </summary>
        private string connectionString = null;

        public ClientManager(string conn)
        {
            connectionString = conn;
        }

        public DataSet GetCache()
        {
            return new LoginManager(connectionString).CacheData;
        }

        public client LoadClient(Guid Id)
        {
            SqlDataAdapter Adapter = new SqlDataAdapter();

            Adapter.SelectCommand = new SqlCommand("sp_load_client");
            Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            // Left closed, so Fill opens it for the query and closes it again afterwards.
            Adapter.SelectCommand.Connection = new SqlConnection(connectionString);

            DataSet data = new DataSet();

            Adapter.SelectCommand.Parameters.Add("@PERSON_ID", SqlDbType.UniqueIdentifier).Value = Id;

            Adapter.Fill(data);

            // Each result set of the procedure becomes one table, and the client constructor reads
            // them all.
            return new client(data.Tables);
        }

        public DataSet SaveClient(client saveClient)
        {
            SqlTransaction trans;

            using (SqlConnection sqlconn = new SqlConnection(connectionString))
            {
                sqlconn.Open();
                // The command below must carry this transaction, because SqlClient rejects a
                // command on a connection with a pending local transaction otherwise.
                trans = sqlconn.BeginTransaction();

                SqlDataAdapter Adapter = new SqlDataAdapter();

                Adapter.SelectCommand = new SqlCommand("sp_save_client");
                Adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                Adapter.SelectCommand.Connection = sqlconn;
                Adapter.SelectCommand.Transaction = trans;

                DataSet data = new DataSet();

                // Adds the person's columns as parameters; the lists that follow go as XML text,
                // each parameter sized to its own string's length.
                PersonManager.AppSQLParameters(Adapter.SelectCommand.Parameters, saveClient);
                Adapter.SelectCommand.Parameters.Add("@PERSON_STATE", SqlDbType.Int).Value = (int)saveClient.ClientState;

                string strPhones = saveClient.Phones.ToXML();
                Adapter.SelectCommand.Parameters.Add("@PHONES", SqlDbType.Text, strPhones.Length).Value = strPhones;

                string strAddresses = saveClient.Addresses.ToXML();
                Adapter.SelectCommand.Parameters.Add("@ADDRESSES", SqlDbType.Text, strAddresses.Length).Value = strAddresses;

                string strCharges = saveClient.Charges.ToXML();
                Adapter.SelectCommand.Parameters.Add("@CHARGE", SqlDbType.Text, strCharges.Length).Value = strCharges;

                string strChargeTypes = saveClient.ChargeTypes.ToXML();
                Adapter.SelectCommand.Parameters.Add("@charge_types", SqlDbType.Text, strChargeTypes.Length).Value = strChargeTypes;

                // Unlike the other lists, the contacts are serialized with the client's Id.
                string strContacts = saveClient.Contacts.ToXML(saveClient.Id);
                Adapter.SelectCommand.Parameters.Add("@CONTACTS", SqlDbType.Text, strContacts.Length).Value = strContacts;

                string strContactPhones = saveClient.Contacts.Phones.ToXML();
                Adapter.SelectCommand.Parameters.Add("@CONTACT_PHONES", SqlDbType.Text, strContactPhones.Length).Value = strContactPhones;

                string strContactAddresses = saveClient.Contacts.Addresses.ToXML();
                Adapter.SelectCommand.Parameters.Add("@CONTACT_ADDRESSES", SqlDbType.Text, strContactAddresses.Length).Value = strContactAddresses;

                try
                {
                    // Fill runs the save and collects any rows the procedure returns; the commit
                    // is reached only if Fill succeeds.
                    Adapter.Fill(data);
                    trans.Commit();

                    return data;
                }
                catch (Exception ex)
                {
                    // Undoes everything the procedure wrote, then throws a new exception whose
                    // message is the original one prefixed with "Rolled back. ".
                    trans.Rollback();
                    throw new Exception("Rolled back. " + ex.Message);
                }
            }
        }
    }
}
