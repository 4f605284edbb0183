/*
 * Loads, saves and lists contact people through SQL Server stored procedures, building on
 * PersonManager and reusing its static AppSQLParameters to turn a contact's fields into procedure
 * parameters. The public Contact field is the working record: NewContact resets it, Load and Save
 * replace it from returned result sets, and Save writes whatever it holds. Load also keeps the
 * requested Guid in contactOwner, which Save applies as the owner of a contact that has none.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using TransportProcesses;
using TransportEntities;
using static TransportEntities.cache;

namespace TransportProcesses
{
    public class ContactManager : PersonManager
    {
        #region Variables
        public TransportEntities.contact Contact = new contact(PersonType.Contact);
        /// <summary>
        /// Holds the Guid last passed to Load and stays Guid.Empty until then, so a Save with no
        /// prior Load and no owner on Contact sends an empty owner.
        /// </summary>
        private Guid contactOwner = Guid.Empty;
        /// <summary>
        /// Kept apart from the base class's private connection string; both constructors give it
        /// the same value the base receives.
        /// </summary>
        private string connectionString = null;
        #endregion


        #region Constructors
        public ContactManager()
        {
            connectionString = Databases.Default.ConnectionString;
        }

        public ContactManager(string conn):base(conn)
        {
            connectionString = conn;
        }
        #endregion

        #region Methods

        public bool NewContact()
        {
            Contact = new contact(PersonType.Contact);
            return true;
        }

        public bool Save()
        {

            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
            sqlDataAdapter.SelectCommand = new SqlCommand("sp_save_contact");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet dataset = new DataSet();

            // An owner already set on Contact is kept; only an empty one is filled from
            // contactOwner.
            if (Contact.ContactOwner != Guid.Empty)
            {
                AppSQLParameters(sqlDataAdapter.SelectCommand.Parameters, Contact);
            }
            else
            {
                Contact.ContactOwner = contactOwner;
                AppSQLParameters(sqlDataAdapter.SelectCommand.Parameters, Contact);
            }

            // Child collections go as XML text, each parameter sized to its string's length.
            string xmldata = Contact.Phones.ToXML();
            sqlDataAdapter.SelectCommand.Parameters.Add("@PHONES", SqlDbType.Text, xmldata.Length).Value = xmldata;

            xmldata = Contact.Addresses.ToXML();
            sqlDataAdapter.SelectCommand.Parameters.Add("@ADDRESSES", SqlDbType.Text, xmldata.Length).Value = xmldata;

            xmldata = Contact.Notes.ToXML();
            sqlDataAdapter.SelectCommand.Parameters.Add("@NOTE", SqlDbType.Text, xmldata.Length).Value = xmldata;

            sqlDataAdapter.Fill(dataset);

            // Contact is rebuilt only when the first table holds exactly one row; otherwise it
            // keeps the values that were sent.
            if (dataset.Tables[0].Rows.Count == 1)
            {
                Contact = new contact(dataset.Tables);
            }

            // Success means the procedure returned three or more tables.
            return (dataset.Tables.Count > 2);
        }

        public contact Load(Guid Id)
        {
            // Recorded before the query runs, so it is kept even when no row comes back.
            contactOwner = Id;

            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_load_contact");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString);
            DataSet dataset = new DataSet();

            sqlDataAdapter.SelectCommand.Parameters.Add("@PERSON_ID", SqlDbType.UniqueIdentifier).Value = Id;

            sqlDataAdapter.Fill(dataset);

            // With no row, the current Contact comes back unchanged, whether that is an earlier
            // load or an empty contact.
            if (dataset.Tables[0].Rows.Count > 0)
            {
                Contact = new contact(dataset.Tables);
                return Contact;
            }
            else
            {
                return Contact;
            }

        }

        public contacts GetContacts(Guid ownerID)
        {
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
            sqlDataAdapter.SelectCommand = new SqlCommand("sp_load_people");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString);
            
            DataSet contactsDS = new DataSet();

            // Limits sp_load_people to contacts of the given owner; only the first result table is
            // used.
            sqlDataAdapter.SelectCommand.Parameters.Add("@TYPE", SqlDbType.Int).Value = PersonType.Contact;
            sqlDataAdapter.SelectCommand.Parameters.Add("@OWNER_ID", SqlDbType.UniqueIdentifier).Value = ownerID ;
            sqlDataAdapter.Fill(contactsDS);

            return new contacts(contactsDS.Tables[0]);
        }
        #endregion
    }
}
