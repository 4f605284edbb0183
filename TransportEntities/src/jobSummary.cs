/*
 * Holds one job, or one leg of a job, as a flat set of display and costing fields, filled either
 * property by property or from a DataRow whose optional columns are read only when the table has
 * them. The JobState value drives three bucket properties, Completed, InProgress and Waiting, and
 * JobProgressState combines those with the Deleted flag into a single status. Computed text and
 * status properties carry XmlIgnore, so XML serialization writes only the stored fields. Legs
 * holds the job's leg objects, and GetLegByID searches them by id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;

namespace TransportEntities
{
    [Serializable()]
    public class jobSummary : entity
    {
        /// <summary>
        /// New summaries start as Firstleg; the DataRow constructor never touches this field, so
        /// only the DisplayType setter changes it.
        /// </summary>
        private jobSummaryDisplayType displayType = jobSummaryDisplayType.Firstleg;
        private int driverPendingCount = 0;

        private decimal driverCost;
        private decimal clientCost;
        private decimal distance;
        private decimal weight;

        private string vehicle;
        private string client;
        private string driver;
        private Guid warehousemanId;

        private Guid clientID;
        private Guid driverID;
        private Guid vehicleID;
        private Guid contactID;

        private DateTime time;
        private DateTime created;

        private JobState jobState;

        private string town;
        private string postcode;
        private string reference;
        private string _client_reference;
        private string _leg_site_reference;
        private string _leg_reference;
        private string address;
        private int _item_count;
        private int _item_master_count;
        private int _client_note_count;
        private string _name;

        private location jobLocation;
        private bool driverCompleted;
        private Guid jobLegId;
        private Guid routeId;

        private byte[] companyLogo;
        private string companyText;
        private byte[] clientLogo;

        /// <summary>
        /// Starts as an empty collection, so GetLegByID and users of Legs can iterate it at once,
        /// before any legs are assigned.
        /// </summary>
        private jobLegs _legs = new jobLegs();

        private JobLegType _job_leg_type;

        public jobSummary()
        {

        }

        /// <summary>
        /// Linear scan that returns the first leg whose Id matches, or null when none does,
        /// including when the collection is empty.
        /// </summary>
        public jobLeg GetLegByID(Guid jobLegId)
        {
            foreach (jobLeg jobLeg in _legs)
                if (jobLeg.Id == jobLegId)
                    return jobLeg;

            return null;
        }

        public override string ToString()
        {
            return this.Description;
        }
       
        public jobLegs Legs
        {
            get { return _legs; }
            set { _legs = value; }
        }
        
        public bool DriverCompleted
        {
            get { return driverCompleted; }
            set { driverCompleted = value; }
        }

        [XmlIgnore()]
        public string Description
        {
            // With reference "J100", a Time of 14:05 on a Tuesday the 3rd of March and postcode
            // "AB1 2CD", this gives "(J100) 14:05 Tue 03 Mar AB1 2CD"; day and month names follow
            // the current culture, and a null reference or postcode prints as nothing.
            get { return string.Format("({0}) {1} {2}", reference, this.Time.ToString("HH:mm ddd dd MMM"), this.postcode); }
        }

        [XmlIgnore()]
        public bool Completed
        {
            get
            {
                // A new list is built on every read and the current JobState is tested against its
                // six end states; Cancelled counts as completed here.
                return
                    new List<JobState>
                     { JobState.Cancelled, JobState.COA, JobState.Completed, JobState.Invoiced, JobState.Paid, 
                        JobState.Unpaid}.Contains(this.JobState);                
            }
        }

        [XmlIgnore()]
        public bool InProgress
        {
            get
            {
                // Delayed is listed both here and in Waiting, so a delayed job is true for both
                // properties; JobProgressState tests InProgress first and so reports it as
                // InProgress.
                return 
                    new List<JobState> { JobState.Execution, JobState.Delayed }.Contains(this.JobState);                    
            }
        }

        [XmlIgnore()]
        public bool Waiting
        {
            get
            {
                // Rejected counts as waiting, not as finished; states outside all three lists,
                // such as Quote and WebBooking, make Completed, InProgress and Waiting all false.
                return
                    new List<JobState> 
                    { 
                        JobState.Accepted, JobState.Assigned, JobState.Booked,
                        JobState.Delayed, JobState.Rejected
                    }.Contains(this.JobState);
            }
        }

        [XmlIgnore()]
        public string pDescription
        {
            // Returns exactly the same text as Description.
            get { return Description; }
            
        }

        //this is to remember that a job has been synced locally with the server
        [XmlIgnore()]
        public bool Sync
        {
            // Nothing in this class reads or changes the flag after it starts false, and XmlIgnore
            // keeps it out of serialized copies, so it lives only in the in-memory object.
            set { _sync = value; }
            get { return _sync; }
        }
        bool _sync=false; 

        [XmlIgnore()]
        public string LongDescription
        {
            // Puts the culture's short date of Time, then a space, in front of the Description
            // text.
            get { return Time.ToShortDateString() + " " + this.Description; }
        }
        
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        public jobSummaryDisplayType DisplayType
        {
            get { return displayType; }
            set { displayType = value; }
        }

        public int DriverPendingCount
        {
            get { return driverPendingCount; }
            set { driverPendingCount = value; }
        }

        public int ItemCount
        {
            get { return _item_count; }
            set { _item_count = value; }
        }

        public JobLegType JobLegType
        {
            get { return _job_leg_type; }
            set { _job_leg_type = value; }
        }

        public int ItemMasterCount
        {
            get { return _item_master_count; }
            set { _item_master_count = value; }
        }
        
        public int ClientNoteCount
        {
            get { return _client_note_count; }
            set { _client_note_count = value; }
        }

        public string LegSiteReference
        {
            get { return _leg_site_reference; }
            set { _leg_site_reference = value; }
        }

        public string LegReference
        {
            get { return _leg_reference; }
            set { _leg_reference = value; }
        }

        public string JobName
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public Guid JobID
        {
            // Reads and writes the inherited id field, the same one the DataRow constructor fills
            // from job_id, so JobID and that loaded id are one value.
            get { return id; }
            set { id = value; }
        }

        public Guid JobLegId
        {
            get { return jobLegId; }
            set { jobLegId = value; }
        }

        public Guid RouteId
        {
            get { return routeId; }
            set { routeId = value; }
        }

        public location JobLocation
        {
            get { return jobLocation; }
            set { jobLocation = value; }
        }

        public Guid DriverID
        {
            get { return driverID; }
            set { driverID = value; }
        }

        public decimal Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        public decimal Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public Guid ClientID
        {
            get { return clientID; }
            set { clientID = value; }
        }

        public Guid ContactID
        {
            get { return contactID; }
            set { contactID = value; }
        }
        
        public JobState JobState
        {
            get { return jobState; }
            set { jobState = value; }
        }

        public decimal ClientCost
        {
            get { return clientCost; }
            set { clientCost = value; }
        }

        public decimal DriverCost
        {
            get { return driverCost; }
            set { driverCost = value; }
        }

        public string Address
        {
            get { return this.address; }
            set { this.address = value; }
        }


        public string Town
        {
            get { return town; }
            set { town = value; }
        }

        public string Ref
        {
            get { return reference; }
            set { reference = value;}
        }

        public string CRef
        {
            get { return _client_reference; }
            set { _client_reference = value; }
        }

        public string Postcode
        {
            get { return postcode; }
            set { postcode = value; }
        }

        public string Driver
        {
            get { return this.driver; }
            set { this.driver = value; }
        }

        public Guid WarehousemanId
        {
            get { return warehousemanId; }
            set { warehousemanId = value; }
        }

        public string Client
        {
            get { return this.client; }
            set { this.client = value; }
        }

        public string Vehicle
        {
            get { return this.vehicle; }
            set { this.vehicle = value; }
        }

        public byte[] ClientLogo
        {
            get { return clientLogo; }
            set { clientLogo = value; }
        }
        
        public byte[] CompanyLogo
        {
            get { return companyLogo; }
            set { companyLogo = value; }
        }

        public string CompanyText
        {
            get { return companyText; }
            set { companyText = value; }
        }

        [XmlIgnore()]
        public JobProgressState JobProgressState
        {
            get
            {
                // Checks run in a fixed order and the first match wins: Deleted overrides every
                // state, then InProgress, Waiting, Completed and WebBooking. For example, a
                // deleted Completed job gives None, a Delayed job gives InProgress, and a Quote
                // job falls through to None.
                if (this.Deleted)
                {
                    return JobProgressState.None;
                }
                else if (this.InProgress)
                {
                    return JobProgressState.InProgress;
                }
                else if (this.Waiting)
                {
                    return JobProgressState.Waiting;
                }
                else if (this.Completed)
                {
                    return JobProgressState.Complete;
                }
                else if (this.jobState == JobState.WebBooking)
                {
                    return JobProgressState.WebBooking;
                }
                else
                    return JobProgressState.None;
            }
        }

        /// <summary>
        /// Columns read without a Columns.Contains check must exist in the row's table or the
        /// DataRow indexer throws, while guarded ones keep their field defaults when absent. Each
        /// cast unboxes directly, so a column must hold exactly the CLR type it is cast to, for
        /// example decimal rather than double for the costs.
        /// </summary>
        public jobSummary(DataRow datarowJob)
        {
            // ToString on a DBNull value gives an empty string, so null town, postcode, street,
            // client and vehicle become empty strings rather than null.
            town = datarowJob["town"].ToString();
            postcode = datarowJob["postcode"].ToString();
            this.address = datarowJob["street"].ToString();
            // job_id is cast without a DBNull check, so every row must carry a non-null job_id.
            id = (Guid)datarowJob["job_id"];
            driverCost = ((datarowJob["driver_cost"] != System.DBNull.Value) ? (decimal)datarowJob["driver_cost"] : 0);
            // The number of decimal places comes from parsing the AppValue of the ROUNDING
            // application setting, and decimal.Round sends midpoints to the even digit: with "2",
            // 12.345 becomes 12.34 and 12.355 becomes 12.36. A non-numeric AppValue makes
            // Int32.Parse throw, while a null distance gives 0 without any lookup.
            distance = (datarowJob["distance"] != System.DBNull.Value ? decimal.Round((Decimal)datarowJob["distance"], Int32.Parse(cache.AppInfo.GetByValueName(applicaionInfos.ROUNDING, "0").AppValue)) : 0);
            clientCost = ((datarowJob["client_cost"] != System.DBNull.Value) ? (decimal)datarowJob["client_cost"] : 0);

            this.client = datarowJob["client"].ToString();
            this.driver = (datarowJob["driver"] != System.DBNull.Value ? datarowJob["driver"].ToString() : "");
            if (datarowJob.Table.Columns.Contains("warehouse_man_id"))
                this.warehousemanId = (datarowJob["warehouse_man_id"] != System.DBNull.Value ? (Guid)datarowJob["warehouse_man_id"] : System.Guid.Empty);
            this.vehicle = datarowJob["vehicle"].ToString();

            this.ClientID = (datarowJob["clientid"] != System.DBNull.Value ? (Guid)datarowJob["clientid"] : System.Guid.Empty);
            this.driverID = (datarowJob["driverid"] != System.DBNull.Value ? (Guid)datarowJob["driverid"] : System.Guid.Empty);
            this.vehicleID = (datarowJob["vehicleid"] != System.DBNull.Value ? (Guid)datarowJob["vehicleid"] : System.Guid.Empty);

            // A null time is replaced by the moment of loading, so Description and LongDescription
            // then show the load time rather than a stored one.
            this.time = (datarowJob["time"] != System.DBNull.Value ? (DateTime)datarowJob["time"] : DateTime.Now);
            if (datarowJob.Table.Columns.Contains("created_date"))
                this.created = (datarowJob["created_date"] != System.DBNull.Value ? (DateTime)datarowJob["created_date"] : DateTime.Now);



            // Unlike the neighbouring reads this value has no DBNull check, so when the column
            // exists it must hold a non-null int.
            if (datarowJob.Table.Columns.Contains("DriverCompletesPending"))
                this.driverPendingCount = (int)datarowJob["DriverCompletesPending"];
            if (datarowJob.Table.Columns.Contains("JobsContactID"))
                this.contactID = (datarowJob["JobsContactID"] == System.DBNull.Value ? System.Guid.Empty : (System.Guid)datarowJob["JobsContactID"]);
            if (datarowJob.Table.Columns.Contains("route_id"))
                this.routeId = (datarowJob["route_id"] == System.DBNull.Value ? System.Guid.Empty : (System.Guid)datarowJob["route_id"]);
            // A null job_state becomes Quote, which lies outside every bucket list, so
            // JobProgressState for such a row is None unless other rules apply.
            if (datarowJob.Table.Columns.Contains("job_state"))
                this.jobState = (datarowJob["job_state"] == System.DBNull.Value ? JobState.Quote : (JobState)datarowJob["job_state"]);

            if (datarowJob.Table.Columns.Contains("weight"))
                this.weight = (datarowJob["weight"] == System.DBNull.Value ? 0 : (decimal)datarowJob["weight"]);
            if (datarowJob.Table.Columns.Contains("item_count"))
                this._item_count = (datarowJob["item_count"] == System.DBNull.Value ? 0 : (int)datarowJob["item_count"]);
            if (datarowJob.Table.Columns.Contains("item_master_count"))
                this._item_master_count = (datarowJob["item_master_count"] == System.DBNull.Value ? 0 : (int)datarowJob["item_master_count"]);
            if (datarowJob.Table.Columns.Contains("job_name"))
                this._name = (datarowJob["job_name"] == System.DBNull.Value ? string.Empty : (string)datarowJob["job_name"]);
            
            if (datarowJob.Table.Columns.Contains("reference"))
                this.reference = (datarowJob["reference"] == System.DBNull.Value ? string.Empty : datarowJob["reference"].ToString());
            if (datarowJob.Table.Columns.Contains("client_reference"))
                this._client_reference = (datarowJob["client_reference"] == System.DBNull.Value ? string.Empty : datarowJob["client_reference"].ToString());
            if (datarowJob.Table.Columns.Contains("site_reference"))
                this._leg_site_reference = (datarowJob["site_reference"] == System.DBNull.Value ? string.Empty : datarowJob["site_reference"].ToString());
            if (datarowJob.Table.Columns.Contains("leg_reference"))
                this._leg_reference = (datarowJob["leg_reference"] == System.DBNull.Value ? string.Empty : datarowJob["leg_reference"].ToString());

            
            
            // The same row is handed to the location constructor, so it also has to carry whatever
            // columns that constructor reads.
            this.jobLocation = new location(datarowJob);

            // Set from whether driver_complete is non-null, not from its value, so any stored
            // value, even false, makes DriverCompleted true.
            this.driverCompleted = datarowJob["driver_complete"] != System.DBNull.Value;
            // Going through ToString and new Guid accepts either a Guid column or a Guid-formatted
            // string; any other text throws FormatException.
            this.jobLegId = (datarowJob["job_leg_id"] != System.DBNull.Value ? new Guid(datarowJob["job_leg_id"].ToString()) : System.Guid.Empty);

            // When both deleted columns exist, the job_leg_deleted read runs second and overwrites
            // this one: job_deleted true with job_leg_deleted false or null leaves deleted false.
            if (datarowJob.Table.Columns.Contains("job_deleted"))
                this.deleted = ((datarowJob["job_deleted"] != System.DBNull.Value) && ((bool)datarowJob["job_deleted"])); 
            if (datarowJob.Table.Columns.Contains("job_leg_deleted"))
                this.deleted = ((datarowJob["job_leg_deleted"] != System.DBNull.Value) && ((bool)datarowJob["job_leg_deleted"])); 

            if (datarowJob.Table.Columns.Contains("client_notes_count"))
                this._client_note_count = (datarowJob["client_notes_count"] == System.DBNull.Value ? 0 : (int)datarowJob["client_notes_count"]);

            // A null job_leg_type defaults to Booking; otherwise the value must unbox as
            // JobLegType's underlying type.
            if(datarowJob.Table.Columns.Contains("job_leg_type"))
                this._job_leg_type = (datarowJob["job_leg_type"] == System.DBNull.Value ? JobLegType.Booking : (JobLegType)datarowJob["job_leg_type"]);
        }        
    }
}
