/*
 * Reads and writes person records, people lists and bills through SQL Server stored procedures,
 * wrapping each returned DataSet in the TransportEntities types. Each call builds its own adapter
 * and SqlConnection, and every method here disposes that connection through a using block once
 * Fill is done. currentPerson is the shared working record: NewPerson resets it, Load and Save
 * replace it with what the database returns, and Save sends whatever it holds. AppSQLParameters
 * turns a person's fields into procedure parameters for both this class and ContactManager.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TransportEntities;
using static TransportEntities.cache;

namespace TransportProcesses
{
    public class PersonManager
    {
        #region Variables
        /// <summary>
        /// Starts as an Unknown-type person; NewPerson, Save and Load replace it.
        /// </summary>
        public TransportEntities.person currentPerson = new TransportEntities.person(PersonType.Unknown);
        /// <summary>
        /// Set once by a constructor; the parameterless one takes Databases.Default's connection
        /// string.
        /// </summary>
        private string connectionString = null;
        #endregion

        #region Constructors

        public PersonManager()
        {
            connectionString = Databases.Default.ConnectionString;
        }

        public PersonManager(string constr)
        {
            connectionString = constr;
        }

        #endregion

        #region Public Methods

        public TransportEntities.people GetPeople(TransportEntities.FindType findType)
        {
            // Passing an empty phone number means the overload below sends no @phone_number
            // parameter.
            return GetPeople(findType, string.Empty);
        }

        /// <summary>
        /// Runs sp_load_people filtered by type and, when given, by phone number, and wraps only
        /// the first result table as people.
        /// </summary>
        public TransportEntities.people GetPeople(TransportEntities.FindType findType, string phonenumber)
        {
            DataSet peopleDS = new DataSet();

            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_load_people");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString);
            // Fill opens a closed connection and closes it again itself; the using block then
            // disposes it.
            using (sqlDataAdapter.SelectCommand.Connection)
            {
                sqlDataAdapter.SelectCommand.Parameters.Add("@TYPE", SqlDbType.Int).Value = findType;
                // A null or empty number sends no phone parameter at all rather than an empty
                // string.
                if (!string.IsNullOrEmpty(phonenumber))
                {
                    sqlDataAdapter.SelectCommand.Parameters.Add("@phone_number", SqlDbType.NVarChar).Value = phonenumber;
                }
                sqlDataAdapter.Fill(peopleDS);
            }

            return new people(peopleDS.Tables[0]);

        }

        /// <summary>
        /// Gets the people table with addresses
        /// </summary>
        /// <param name="findType"></param>
        /// <returns></returns>
        public TransportEntities.people GetPeopleWithAddress(TransportEntities.FindType findType)
        {
            DataSet peopleDS = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_load_people_with_business_address");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;            
            sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString);
            using (sqlDataAdapter.SelectCommand.Connection)
            {
                sqlDataAdapter.SelectCommand.Parameters.Add("@TYPE", SqlDbType.Int).Value = findType;
                sqlDataAdapter.Fill(peopleDS);            
            }
            // The procedure has to return two tables: people first, then their business addresses,
            // which LoadAddresses attaches to them.
            people Persons = new people(peopleDS.Tables[0]);
            Persons.LoadAddresses(peopleDS.Tables[1]);
            return Persons;

        }

        /// <summary>
        /// Gets a person with its owner ID
        /// </summary>
        /// <param name="findType"></param>
        /// <param name="ownerID"></param>
        /// <returns></returns>
        public TransportEntities.person GetPeople(TransportEntities.FindType findType, Guid ownerID, string phonenumber)
        {
            // Unlike the two-argument overload, this also filters by owner and returns just the
            // first row of the first table as a single person; an empty result makes Rows[0] throw
            // IndexOutOfRangeException.
            DataSet peopleDS = new DataSet();

            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_load_people");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString);
            using (sqlDataAdapter.SelectCommand.Connection)
            {
                sqlDataAdapter.SelectCommand.Parameters.Add("@TYPE", SqlDbType.Int).Value = findType;
                sqlDataAdapter.SelectCommand.Parameters.Add("@OWNER_ID", SqlDbType.UniqueIdentifier).Value = ownerID;
                if (!string.IsNullOrEmpty(phonenumber))
                    sqlDataAdapter.SelectCommand.Parameters.Add("@phone_number", SqlDbType.NVarChar).Value = phonenumber;
                sqlDataAdapter.Fill(peopleDS);
            }

            return new person(peopleDS.Tables[0].Rows[0]);
        }


        /// <summary>
        /// Creates a new empty person object for use when
        /// adding a new person into the system
        /// </summary>
        /// <returns></returns>
        public bool NewPerson(TransportEntities.PersonType personType)
        {
            // Discards any unsaved changes in currentPerson; nothing reaches the database until
            // Save runs.
            currentPerson = new person(personType);
            return true;
        }

        /// <summary>
        /// Saves and updates the  properties
        /// </summary>
        public bool Save()
        {

            DataSet dataset = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            // Sends currentPerson's fields plus phones and addresses as XML; unlike
            // ContactManager.Save, no @NOTE parameter goes with it.
            sqlDataAdapter.SelectCommand = new SqlCommand("sp_save_person");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            using (sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString))
            {

                AppSQLParameters(sqlDataAdapter.SelectCommand.Parameters, currentPerson);

                string xmldata = currentPerson.Phones.ToXML();
                sqlDataAdapter.SelectCommand.Parameters.Add("@PHONES", SqlDbType.Text, xmldata.Length).Value = xmldata;

                xmldata = currentPerson.Addresses.ToXML();
                sqlDataAdapter.SelectCommand.Parameters.Add("@ADDRESSES", SqlDbType.Text, xmldata.Length).Value = xmldata;

                sqlDataAdapter.Fill(dataset);

            }

            // currentPerson is rebuilt from whatever tables came back, even when fewer than three
            // were returned.
            currentPerson = new person(dataset.Tables);

            // Success means three or more result tables.
            return dataset.Tables.Count > 2;

        }

        public void SavePeople(people People)
        {
            DataSet dataset = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_save_people");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            using (sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString))
            {        
                // The whole list goes in one XML parameter; the filled DataSet is never read, so
                // the passed people object is not updated.
                string xmldata = People.ToXML();
                sqlDataAdapter.SelectCommand.Parameters.Add("@people", SqlDbType.Text, xmldata.Length).Value = xmldata;
                sqlDataAdapter.Fill(dataset);
            }
        }
        /// <summary>
        /// Loads a person
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public person Load(Guid Id)
        {
            DataSet person_data = new DataSet();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_load_person");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            using (sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString))
            {

                sqlDataAdapter.SelectCommand.Parameters.Add("@PERSON_ID", SqlDbType.UniqueIdentifier).Value = Id;
                sqlDataAdapter.Fill(person_data);

            }

            // currentPerson is replaced by the loaded data whether or not the procedure found a
            // row.
            currentPerson = new person(person_data.Tables);

            return currentPerson;

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the person's scalar fields as typed parameters, with VarChar sizes of 50 or 100
        /// characters. Both sp_save_person and sp_save_contact receive this set, so a change here
        /// reaches both procedures.
        /// </summary>
        public static void AppSQLParameters(SqlParameterCollection sqlParameterCollection, TransportEntities.person Person)
        {
            sqlParameterCollection.Add("@COMPANY", SqlDbType.VarChar, 100).Value = Person.Company;
            sqlParameterCollection.Add("@FIRSTNAME", SqlDbType.VarChar, 50).Value = Person.Firstname;
            sqlParameterCollection.Add("@LASTNAME", SqlDbType.VarChar, 50).Value = Person.Surname;
            sqlParameterCollection.Add("@OFFICE", SqlDbType.VarChar, 100).Value = Person.Office;
            sqlParameterCollection.Add("@DEPARTMENT", SqlDbType.VarChar, 50).Value = Person.Department;
            sqlParameterCollection.Add("@JOB_TITLE", SqlDbType.VarChar, 50).Value = Person.JobTitle;
            sqlParameterCollection.Add("@MIDDLENAME", SqlDbType.VarChar, 50).Value = Person.Middlename;
            sqlParameterCollection.Add("@TITLE", SqlDbType.VarChar, 50).Value = Person.Title;
            sqlParameterCollection.Add("@SUFFIX", SqlDbType.VarChar, 50).Value = Person.Suffix;
            sqlParameterCollection.Add("@EMAIL", SqlDbType.VarChar, 100).Value = Person.Email;
            sqlParameterCollection.Add("@PERSON_ID", SqlDbType.UniqueIdentifier).Value = Person.Id;
            sqlParameterCollection.Add("@PERSON_DELETED", SqlDbType.Bit).Value = Person.Deleted;
            // @CONTACT_OWNER is sent only for Contact-type persons, so other types never pass an
            // owner.
            if (Person.PersonType == TransportEntities.PersonType.Contact)
                sqlParameterCollection.Add("@CONTACT_OWNER", SqlDbType.UniqueIdentifier).Value = Person.ContactOwner;
            sqlParameterCollection.Add("@WEB_ADDRESS", SqlDbType.VarChar, 100).Value = Person.WebAddress;
            // Enum values such as PersonType are sent as their integer value.
            sqlParameterCollection.Add("@TYPE", SqlDbType.Int).Value = Person.PersonType;
            // A null image leaves @IMAGE out; otherwise the bytes go as a Base64 string, so three
            // bytes become four characters.
            if (Person.Image != null)
            {
                sqlParameterCollection.Add("@IMAGE", SqlDbType.NVarChar).Value = Convert.ToBase64String(Person.Image, 0, Person.Image.Length);
            }
        }

        /// <summary>
        /// Saves bills together with their charges through sp_save_bills and returns the bills
        /// rebuilt from the result sets the procedure sends back.
        /// </summary>
        public bills SaveBills(bills savebills,charges savecharges, PersonType type)
        {
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();

            sqlDataAdapter.SelectCommand = new SqlCommand("sp_save_bills");
            sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
           

            using (sqlDataAdapter.SelectCommand.Connection = new SqlConnection(connectionString))
            {
                // Opened by hand, so Fill leaves it open and the finally block closes it.
                sqlDataAdapter.SelectCommand.Connection.Open();
                try
                {
                    DataSet ds = new DataSet();

                    string chargediscounts = savecharges.ToXML();
                    sqlDataAdapter.SelectCommand.Parameters.Add("@CHARGE", SqlDbType.Text, chargediscounts.Length).Value = chargediscounts;

                    string xmldata = savebills.ToXML();
                    sqlDataAdapter.SelectCommand.Parameters.Add("@BILL", SqlDbType.Text, xmldata.Length).Value = xmldata;
                    sqlDataAdapter.SelectCommand.Parameters.Add("@bill_type", SqlDbType.Int).Value = type;
                    // Asks the procedure to return the saved bills, which feed the bills
                    // constructor below.
                    sqlDataAdapter.SelectCommand.Parameters.Add("@return_bills", SqlDbType.Bit).Value = true;

                    sqlDataAdapter.Fill(ds);

                    return new bills(ds.Tables);

                }
                catch (Exception ex)
                {
                    // Failures come out as a plain Exception carrying only the original message.
                    throw new Exception(ex.Message);
                }
                finally
                {
                    sqlDataAdapter.SelectCommand.Connection.Close();
                }
            }
        }
        #endregion

    }
}
