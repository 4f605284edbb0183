/*
 * Models one leg of a transport job: its stop address, time, distance, references and the IDs of
 * its job, route, vehicle, driver and warehouse. A leg is built empty, from a parent job or
 * summary, or from a database row, and is written back through UpdateXml as XML attributes or
 * through Serialise and Deserialise as XmlSerializer bytes, optionally gzipped by GZipTest. Most
 * setters go through the inherited updated(...) check, and the field is assigned only when it
 * returns true. ApplyCosts and ApplyDistanceCosts add or reprice charges using cached application
 * settings and the parent job's contact, client or driver charge types, so they need Job to be set
 * first.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
namespace TransportEntities
{
    /// <summary>
    /// Legs order by id alone through CompareTo, not by Order or time.
    /// </summary>
    [Serializable]	
	public class jobLeg : entity, IComparable
	{
        /// <summary>
        /// Parent job; when set, JobID, the expected counts and ClientLegCost read through it.
        /// </summary>
        private job job;
        /// <summary>
        /// Summary used by GetSummary when no parent job is set.
        /// </summary>
        private jobSummary jobsummary;
		private address address;
		private charges charges;
        private stockActions stockActions;
        private vehicle vehicle;

        private string reference;
        private string siteReference;
        private string clientReference;
        private string email;
        private string textnumber;
        private string phonenumber;

        /// <summary>
        /// Held apart from job so a leg loaded without its parent still knows its job; the JobID
        /// getter prefers job.Id when a job is attached.
        /// </summary>
        private Guid jobID;
        private Guid routeID;
        private Guid contactID;
        private Guid warehouseID;
        private Guid driverID;
        private Guid vehicleID;
        private Guid warehouseManID;

        private int order;

        private DateTime time;
        private DateTime driverCompleted;
        
		private decimal hours;
		private decimal distance;

        private WarehouseTaskState warehouseTaskState;

        /// <summary>
        /// determines if the distance has been set
        /// </summary>
        public Boolean SetDistance;

        private JobLegType jobLegType;

		private List<pod> pods;		

        [XmlIgnore]
        public Boolean Selected = false;
        /// <summary>
        /// Only read and written through RouteJob; nothing else in this class uses it.
        /// </summary>
        bool _routeJob = false;

        /// <summary>
        /// New legs start with savedState New, a UTC timestamp, zero hours and distance, empty
        /// strings rather than null, and empty charge, stock action and POD collections.
        /// </summary>
        public jobLeg()
        {            
			this.address = new address(AddressType.Business);
			this.savedState = EntitySavedState.New;

            time = DateTime.UtcNow;
			hours = 0m;
			distance = 0m;
            siteReference = "";
            reference = "";
            routeID = Guid.Empty;

            email = string.Empty;
            textnumber = string.Empty;
            phonenumber = string.Empty;
             

            SetDistance = false;
            pods = new List<pod>();

			// The charges collection is given this leg as its owner.
			this.charges = new charges(this);
            this.stockActions = new stockActions();
            clientReference = string.Empty;
        }

        /// <summary>
        /// Associated to a job ie a parent
        /// </summary>
        public jobLeg(job j)
            : this()
        {
            this.job = j;
            // The new leg takes the next order number after the legs already on the job, e.g. a
            // job holding 2 legs gives order 3; this constructor does not add the leg to JobLegs
            // itself.
            order = this.job.JobLegs.Count + 1;
            jobID = j.Id;

        }

        public jobLeg(jobSummary j)
            : this() 
        {
            this.jobsummary = j;
            this.jobID = j.Id;            
        }

        /// <summary>
        /// Reads job_leg_id, order, distance, time and driver_complete by index with no column
        /// check, so the row must carry those columns; every later field first checks the column
        /// exists, then falls back to Guid.Empty, empty string, false or 0 when the column is
        /// absent or null.
        /// </summary>
        public jobLeg(DataRow drLeg)
            : this()
        {
            this.Id = drLeg["job_leg_id"] == DBNull.Value ? Guid.Empty : (Guid)drLeg["job_leg_id"];  
            this.order = drLeg["order"] == DBNull.Value ? 0 : (int)drLeg["order"];
            // Distance is rounded to the number of places in the ROUNDING setting, default "0";
            // Decimal.Round rounds halves to even, so 12.345 with setting "2" gives 12.34, and
            // 12.5 with "0" gives 12.
            this.distance = drLeg["distance"] == DBNull.Value ? 0m : Decimal.Round((decimal)drLeg["distance"], int.Parse( cache.AppInfo.GetByValueName(applicaionInfos.ROUNDING, "0").AppValue ) ); 
            // A null time falls back to local now, unlike the parameterless constructor's UTC now.
            this.time = drLeg["time"] != DBNull.Value ? (DateTime)drLeg["time"] : DateTime.Now;

            // Left at DateTime.MinValue when null, which is what IsDriverCompleted and UpdateXml
            // read as not completed.
            if (drLeg["driver_complete"] != DBNull.Value) driverCompleted = (DateTime)drLeg["driver_complete"];

            this.jobID = drLeg.Table.Columns["job_id"] != null ? drLeg["job_id"] != DBNull.Value ? (Guid)drLeg["job_id"] : Guid.Empty : Guid.Empty;
            this.routeID = drLeg.Table.Columns["route_id"] != null ? drLeg["route_id"] != DBNull.Value ? (Guid)drLeg["route_id"] : Guid.Empty : Guid.Empty;
            this.vehicleID = drLeg.Table.Columns["vehicle_id"] != null ? drLeg["vehicle_id"] != DBNull.Value ? (Guid)drLeg["vehicle_id"] : Guid.Empty : Guid.Empty ;
            this.driverID = drLeg.Table.Columns["driver_id"] != null ? drLeg["driver_id"] != DBNull.Value ? (Guid)drLeg["driver_id"] : Guid.Empty : Guid.Empty;
            this.reference = drLeg.Table.Columns["leg_reference"] != null ? drLeg["leg_reference"] != DBNull.Value ? drLeg["leg_reference"].ToString() : string.Empty : string.Empty;
            this.deleted = drLeg.Table.Columns["job_leg_deleted"] != null ? drLeg["job_leg_deleted"] != DBNull.Value ? (bool)drLeg["job_leg_deleted"] : false : false;
            this.siteReference = drLeg.Table.Columns["site_reference"] != null ? drLeg["site_reference"] != DBNull.Value ? drLeg["site_reference"].ToString() : string.Empty : string.Empty;

            email = drLeg.Table.Columns["email"] != null ? drLeg["email"] != DBNull.Value ? drLeg["email"].ToString() : string.Empty : string.Empty;
            textnumber = drLeg.Table.Columns["textnumber"] != null ? drLeg["textnumber"] != DBNull.Value ? drLeg["textnumber"].ToString() : string.Empty : string.Empty;
            phonenumber = drLeg.Table.Columns["phonenumber"] != null ? drLeg["phonenumber"] != DBNull.Value ? drLeg["phonenumber"].ToString() : string.Empty : string.Empty;
            clientReference = drLeg.Table.Columns["client_reference"] != null ? drLeg["client_reference"] != DBNull.Value ? drLeg["client_reference"].ToString() : string.Empty : string.Empty;


            // Parsed through ToString and new Guid, so the column may hold either a Guid or its
            // text form.
            this.warehouseID = drLeg.Table.Columns["warhouse_id"] != null ? drLeg["warhouse_id"] != DBNull.Value ? new Guid(drLeg["warhouse_id"].ToString()) : Guid.Empty : Guid.Empty;
            this.warehouseManID = drLeg.Table.Columns["warehouse_man_id"] != null ? drLeg["warehouse_man_id"] != DBNull.Value ? new Guid(drLeg["warehouse_man_id"].ToString()) : Guid.Empty : Guid.Empty;
            // The stored integer is cast to the enum with no range check; absent or null gives 0.
            this.warehouseTaskState = (WarehouseTaskState)(drLeg.Table.Columns["warehouse_task_state"] != null ? drLeg["warehouse_task_state"] != DBNull.Value ? (int)drLeg["warehouse_task_state"] : 0 : 0);

            this.jobLegType = (JobLegType)(drLeg.Table.Columns["job_leg_type"] != null ? drLeg["job_leg_type"] != DBNull.Value ? (int)drLeg["job_leg_type"] : 0 : 0);  
            // The address is rebuilt from the same row, replacing the one the parameterless
            // constructor made.
            this.address = new address(drLeg);
            // Set last, after every field is loaded, so a freshly read leg counts as unchanged.
            this.savedState = EntitySavedState.Clean;
        }

        /// <summary>
        /// The row's job_id is still loaded, but once job is set the JobID getter returns job.Id
        /// instead.
        /// </summary>
        public jobLeg(DataRow drLeg, job j)
            : this(drLeg)
        {
            this.job = j;
        }

        public jobLeg(DataRow drLeg, jobSummary j)
            : this(drLeg)
        {
            this.jobsummary = j;
        }

        [XmlIgnore]		
        public jobLeg Obj { get { return this; } }

        public List<pod> PODs
        {
            get { return pods; }
            set { pods = value; }
        }

		public address Address{
			get{return this.address;}
			set{this.address = value;}
		}

        [XmlIgnore]
        public string AddressHTML { get { return this.address.FullAddress.Replace(",", "<br />").Replace(Environment.NewLine, "<br />"); } }

        [XmlArrayItem(typeof(stockAction), ElementName="StockAction")]
        public stockActions StockActions{
            get { return this.stockActions; }
            set { this.stockActions = value; }
        }

        public JobLegType JobLegType
        {
            get { return jobLegType; }
            set { jobLegType = value; }
        }

        /// <summary>
        /// Integer view of the task state; any int is accepted and cast without checking it names a
        /// defined state.
        /// </summary>
        public int IntWarehouseTaskState
        {
            get { return (int)warehouseTaskState; }
            set { warehouseTaskState = (WarehouseTaskState)value; }
        }
        
        public WarehouseTaskState WarehouseTaskState
        {
            get { return warehouseTaskState; }
            set { warehouseTaskState = value; }
        }
        
        public Guid WarehouseID
        {
            get { return warehouseID; }
            set { warehouseID = value; }
        }

        [XmlIgnore]
        public Boolean IsRouted
        {
            // A leg counts as routed as soon as it has any non-empty route id.
            get { return routeID != Guid.Empty; }
        }

        [XmlIgnore]
        public Boolean RouteJob
        {
            get { return _routeJob; }
            set { _routeJob = value; }
        }

        public System.Guid RouteId
        {
            get { return routeID; }
            set { routeID = value; }
        }

        public System.Guid VehicleID
        {
            get { return vehicleID; }
            set 
            { 
                // updated() is called only when the vehicle actually changes; DriverID follows the
                // same rule.
                if (vehicleID != value)
                {
                    vehicleID = value;
                    updated();
                }
            }
        }

        public System.Guid DriverID
        {
            get { return driverID; }
            set 
            {
                if (driverID != value)
                {
                    driverID = value;
                    updated();
                }
            }
        }

        public System.Guid WarehouseManID
        {
            get { return warehouseManID; }
            set 
            {
                // Unlike VehicleID and DriverID, this calls updated() even when the same id is
                // assigned again.
                warehouseManID = value;
                updated();
            }
        }

        [XmlIgnore]
	    public string FullAddress {
		    get {return this.address.FullAddress;}
	    }

        [XmlIgnore]
        public string LongAddress
        {
            get { return this.address.LongAddress; }
        }

        public DateTime Time
        {
            get { return time; }
            set
            {
                // Keeps the current date and takes only the time of day from value, through a
                // round trip via short date and time strings in the current culture; a leg at
                // 09:15 given 14:30:45 becomes 14:30 on the same day, since the short time pattern
                // usually drops seconds.
                DateTime pit = DateTime.Parse(this.time.ToShortDateString() + " " + value.ToShortTimeString());
                if (updated("time", time, pit)) time = pit;
            }
        }

        public DateTime Date
        {
            get { return time; }
            set
            {
                // The mirror of Time: takes the date from value and keeps the current time of day,
                // so both setters can be applied in either order to build a full timestamp.
                DateTime pit = DateTime.Parse(value.ToShortDateString() + " " + this.time.ToShortTimeString());
                if (updated("time", time, pit)) time = pit;
            }
        }

        public DateTime DateTime
        {
            get { return time; }
            // Unlike Time and Date, this replaces the whole value, seconds included.
            set { if (updated("time", time, value)) time = value; }
        }

        public DateTime DriverCompleted{
			get{return driverCompleted;}
			set{if(updated("driverCompleted", driverCompleted, value)) driverCompleted = value;}
		}

        [XmlIgnore]
        public bool IsDriverCompleted
        {
            // DateTime.MinValue is the only value treated as not completed.
            get { return driverCompleted == DateTime.MinValue ? false : true; }
            // Setting false is ignored and never clears a completion; setting true on a leg not yet
            // completed stamps the local time now.
            set { if (value && !IsDriverCompleted) DriverCompleted = DateTime.Now; }
        }

        public string SiteReference
        {
            get { return this.siteReference; }
            set { if (updated("siteReference", siteReference, value)) siteReference = value; }
        }

        [XmlIgnore]
        public string Postcode
        {
            // Returns an empty string rather than failing when no address is set.
            get { return address == null ? string.Empty : address.Postcode; }
        }

        public string Email
        {
            get { return this.email; }
            set { if (updated("email", email, value)) email = value; }
        }

        public string TextNumber
        {
            get { return this.textnumber; }
            set { if (updated("textnumber", textnumber, value)) textnumber = value; }
        }

        public string PhoneNumber
        {
            get { return this.phonenumber; }
            set { if (updated("phonenumber", phonenumber, value)) phonenumber = value; }
        }

        public string LegReference
        {
            get{ return this.reference; }
            set{  if (updated("reference", reference, value)) reference = value; }
        }

        public decimal Hours{
            get { return this.hours; }
            set { if (updated("hours", hours, value)) hours = value; }
        }

        public decimal Distance{
			get{return this.distance;}
			set{if(updated("distance", distance, value)) distance = value;}
		}

        [XmlIgnore]
        public int CollectionExpectedCount
        {
            // Returns 0 whenever no parent job is set, even if the leg holds stock actions;
            // otherwise it filters this leg's actions by leg id, then by collection type.
            get { return this.job == null ? 0 : this.StockActions.GetByLegID(id).GetByType(StockActionType.Collection).ExpectedCount; }
        }

        [XmlIgnore]
        public int DeliveryExpectedCount
        {
            get { return this.job == null ? 0 : this.StockActions.GetByLegID(id).GetByType(StockActionType.Delivery).ExpectedCount; }
        }

        [XmlIgnore]
        public string ClientLegCost
        {
            get
            {
                // Sums the client charges on the whole job's leg charges that belong to this leg
                // and have no bill yet, e.g. unbilled charges of 10 and 5.50 give 15.50 in the
                // cached culture's currency format; with no parent job it formats zero.
                decimal cost = 0;

                if (this.job != null)
                {
                    foreach (charge c in this.job.JobLegs.Charges)
                        if (c.Type.Type == lookupTypes.Client_Charges && c.JobLegID == id && c.BillID == Guid.Empty) cost += c.Cost;
                }

                return cost.ToString("c", cache.MyCultureInfo);
            }
        }

        public int Order{
			get{return this.order;}
			set{if(updated("order", order, value)) order = value;}
		}
		
		[XmlIgnore]
		public job Job{
			get{return this.job;}
			set{this.job = value;}
		}

        [XmlArrayItem(typeof(charge), ElementName = "Charge")]
        public charges Charges{
			get{return this.charges;}
			set{this.charges = value;}
		}

        [XmlIgnore]
        public jobSummary JobSummary
        {
            get { return this.jobsummary; }
            set { jobsummary = value; }
        }

        [XmlIgnore]
        public string ShortDescription
        {
            get { return string.Format("{0}, {1}, {2}",this.time.ToShortTimeString(), this.address.Town, this.address.Postcode); }
        }

        [XmlIgnore]
        public string ShortNumberedDescription
        {
            get { return string.Format("#{3} {0}, {1}, {2}", this.time.ToShortTimeString(), this.address.Town, this.address.Postcode, this.order.ToString()); }
        }

        public Guid JobID
        {
            // Reads through the parent job when one is set, so the setter's value only shows while
            // job is null.
            get { return this.job == null ? jobID : this.job.Id; }
            set { this.jobID = value; }
        }

        public Guid ContactID
        {
            get { return this.contactID; }
            set { this.contactID = value; updated(); }
        }

        public jobSummary GetSummary()
        {
            // With a parent job the job builds the summary; otherwise the stored jobsummary is
            // filled in place and returned, so one of the two must be set or this throws
            // NullReferenceException.
            jobSummary summary = this.jobsummary;
            if (this.job != null)
                summary = job.GetSummary(id);
            else
            {
                summary.Time = this.Time;
                summary.Town = this.address.Town;
                summary.Postcode = this.address.Postcode;
                summary.Distance = this.distance;
                summary.DriverCompleted = driverCompleted == DateTime.MinValue ? false : true;
                summary.JobLegType = this.jobLegType;
                summary.LegSiteReference = siteReference;
                summary.LegReference = LegReference;
                summary.RouteId = routeID;
                summary.JobLegId = Id;

                // The summary address puts the leg reference on its own line above the full
                // address.
                summary.Address = LegReference + Environment.NewLine + this.address.FullAddress;
            }

            return summary;
        }

        /// <summary>
        /// Shifts the source leg's time in place by dateDiff ticks before copying, so the old leg
        /// is changed too; passing TimeSpan.FromDays(7).Ticks moves both a week later.
        /// </summary>
        public jobLeg Copy(jobLeg oldJobLeg, job newJob, long dateDiff)
        {
            this.job = newJob;
            jobID = newJob.Id;
            oldJobLeg.time = oldJobLeg.time.AddTicks(dateDiff);
            return Copy(oldJobLeg);
        }

        /// <summary>
        /// Copies address, distance, type, hours, order, contact, time, vehicle and references onto
        /// this leg, plus the source's dirty flag; the id, driver, route and warehouse ids, contact
        /// details, charges, stock actions and PODs are not copied.
        /// </summary>
        public jobLeg Copy(jobLeg oldJobLeg)
        {
            this.address.Copy(oldJobLeg.address,true);
            this.distance = oldJobLeg.distance;
            this.jobLegType = oldJobLeg.jobLegType;
            this.hours = oldJobLeg.hours;
            this.order = oldJobLeg.order;
            contactID = oldJobLeg.contactID;
            time = oldJobLeg.time;
            this.vehicle = oldJobLeg.vehicle;
            this.siteReference = oldJobLeg.siteReference;
            this.reference = oldJobLeg.reference;
            isDirty = oldJobLeg.isDirty;
            return this;
        }

        /// <summary>
        /// Writes this leg as attributes on xmlNode; job_id comes from the Job argument rather than
        /// the jobID field, and the optional ids are left out entirely when they are Guid.Empty.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc, job Job)
        {
            XmlAttribute xmlNodeAttrib = xmlDoc.CreateAttribute("job_leg_id");
            xmlNodeAttrib.Value = this.Id.ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("job_id");
            xmlNodeAttrib.Value = Job.Id.ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);

            if (this.driverID != Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("driver_id");
                xmlNodeAttrib.Value = driverID.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }

            // client_id is the job contact's id when that contact has an owner; otherwise the
            // client's id, or its owner's id when the client is itself a contact; with neither, no
            // client_id attribute is written.
            if (Job.Contact.ContactOwner != Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("client_id");
                xmlNodeAttrib.Value = Job.Contact.Id.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }
            else if(Job.Client.Id!=Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("client_id");
                xmlNodeAttrib.Value = Job.Client.PersonType == PersonType.Contact ? Job.Client.ContactOwner.ToString() : Job.Client.Id.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }

            
            if (this.vehicleID != Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("vehicle_id");
                xmlNodeAttrib.Value = vehicleID.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }
            
            xmlNodeAttrib = xmlDoc.CreateAttribute("order");
            xmlNodeAttrib.Value = order.ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);
           
            xmlNodeAttrib = xmlDoc.CreateAttribute("time");
            // Times are written as 24-hour "yyyy-MM-dd HH:mm:ss" so the text does not depend on
            // the short patterns Time and Date use.
            xmlNodeAttrib.Value = this.time.ToString("yyyy-MM-dd HH:mm:ss",cache.MyCultureInfo);
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("distance");
            xmlNodeAttrib.Value = this.distance.ToString(cache.MyCultureInfo);
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("site_reference");
            xmlNodeAttrib.Value = siteReference;
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("leg_reference");
            xmlNodeAttrib.Value = reference;
            xmlNode.Attributes.Append(xmlNodeAttrib);
            

            xmlNodeAttrib = xmlDoc.CreateAttribute("job_leg_deleted");
            // Deleted is written as "1" or "0" rather than true or false.
            xmlNodeAttrib.Value = this.deleted ? "1" : "0";
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("job_leg_type");
            xmlNodeAttrib.Value = ((int)jobLegType).ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);

            if (warehouseID != Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("warhouse_id");
                xmlNodeAttrib.Value = warehouseID.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }

            if (warehouseManID != Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("warhouse_man_id");
                xmlNodeAttrib.Value = warehouseManID.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }

            if (this.routeID != Guid.Empty)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("route_id");
                xmlNodeAttrib.Value = this.routeID.ToString();
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }

            xmlNodeAttrib = xmlDoc.CreateAttribute("warhouse_task_state");
            xmlNodeAttrib.Value = ((int)warehouseTaskState).ToString();
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("client_reference");
            xmlNodeAttrib.Value = clientReference;
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("email");
            xmlNodeAttrib.Value = email;
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("textnumber");
            xmlNodeAttrib.Value = textnumber;
            xmlNode.Attributes.Append(xmlNodeAttrib);

            xmlNodeAttrib = xmlDoc.CreateAttribute("phonenumber");
            xmlNodeAttrib.Value = phonenumber;
            xmlNode.Attributes.Append(xmlNodeAttrib);

            // An uncompleted leg writes no driver_complete attribute, which the DataRow
            // constructor reads back as MinValue.
            if (this.driverCompleted != DateTime.MinValue)
            {
                xmlNodeAttrib = xmlDoc.CreateAttribute("driver_complete");
                xmlNodeAttrib.Value = this.driverCompleted.ToString("yyyy-MM-dd HH:mm:ss",cache.MyCultureInfo);
                xmlNode.Attributes.Append(xmlNodeAttrib);
            }

            // The address appends its own attributes to the same node after the leg's.
            this.Address.UpdateXml(xmlNode, xmlDoc);

        }

        public charge ApplyDistanceCosts(chargeTypes ct, person owner)
        {
        
            charge distanceCharge = null;

            // Reuses the owner's first non-deleted client charge with item description "4" of the
            // delivery service charge type; only when none exists is a new one built, tied to this
            // leg, owner and job, and added to the leg's charges.
            charges existing = this.charges.NotDeleted.GetByPersonId(owner.Id).GetTypeValues(lookupTypes.Client_Charges).GetByItemDescription("4", lookupItemType.DeliveryServiceChargeType);

            if (existing.Count > 0) distanceCharge = existing[0] as charge;
            else
            {
                distanceCharge = new charge(cache.Lookups.GetByItemsDescription("4", lookupItemType.DeliveryServiceChargeType));
                distanceCharge.JobLegID = Id;
                distanceCharge.PersonID = owner.Id;
                distanceCharge.JobID = jobID;
                this.charges.Add(distanceCharge);
            }


            // Requires Job to be set, since the vehicle type comes from the parent job.
            chargeType minMileage = ct.GetVehicleMinMileage(this.Job.VehicleType); 

            if (minMileage != null)
            {
                // With a minimum mileage, only distance above the minimum is charged at the
                // mileage rate and the minimum's fixed cost is added: distance 30, minimum 10
                // costing 20 and rate 1.5 give 1.5 × 20 + 20 = 50, while distance 8 gives 0 + 20 =
                // 20.
                decimal extraDistance = this.Distance - minMileage.NumberCount;
                extraDistance = extraDistance < 0 ? 0 : extraDistance;
                distanceCharge.Cost = decimal.Multiply(ct.GetVehicleMileageCost(this.Job.VehicleType), extraDistance) + minMileage.Cost;
            }
            else
            {
                // Without a minimum, every mile is charged at the rate, e.g. 30 × 1.5 = 45.
                distanceCharge.Cost = decimal.Multiply(ct.GetVehicleMileageCost(this.Job.VehicleType), this.Distance);
            }

            return distanceCharge;            
        }

        /// <summary>
        /// Two independent steps, each gated by an application setting that defaults to "1": a
        /// customer charge under lookup code "CM" and a driver charge under "DM", looked up by code
        /// and this leg's id. Both read Job, so a parent job must be set.
        /// </summary>
        public void ApplyCosts()
        {
            lookup lv;
            charge charg;

            if (cache.AppInfo.GetByValueName(applicaionInfos.AUTO_ASSIGN_JOB_DISTANCE_COSTS, "1").AppBoolValue)
            {
                lv = cache.Lookups.GetLookupTypeValue("CM");
                charg = this.Charges.GetByLegTypeCodeValue(lv.Code, this.Id);

                // An existing customer charge is left untouched; only a missing one is created,
                // priced and added.
                if (charg == null)
                {
                    charg = new charge(lv);
                    charg.JobLegID = this.Id;
                    charg.JobID = this.jobID;
                    //apply rate per miles to job
                    if (Job.Contact.SavedState != EntitySavedState.New)
                    {
                        charg.PersonID = Job.Contact.Id;
                        Charges.ApplyCost(charg, this, Job.Contact.ChargeTypes);
                    }
                    else //company
                    {
                        charg.PersonID = Job.Client.Id;
                        Charges.ApplyCost(charg, this, Job.Client.ChargeTypes);
                    }

                    // A charge that prices to zero or less is not added to the leg.
                    if (charg.Cost > 0) this.Charges.Add(charg);
                }
            }

            if (cache.AppInfo.GetByValueName(applicaionInfos.AUTO_ASSIGN_JOB_DISTANCE_DRIVER_COSTS, "1").AppBoolValue)
            {
                lv = cache.Lookups.GetLookupTypeValue("DM");
                charg = this.Charges.GetByLegTypeCodeValue(lv.Code, this.Id);
                
                if (charg == null)
                {
                    charg = new charge(lv);
                    //apply rate per miles to job
                    Charges.ApplyCost(charg, this, Job.Driver.ChargeTypes);

                    if (charg.Cost > 0) this.Charges.Add(charg);
                }
                else Charges.ApplyCost(charg, this, Job.Driver.ChargeTypes);
            }
        }

        public static jobLeg Deserialise(byte[] b, Boolean compressed)
        {
            // The flag must match how the bytes were produced by Serialise; gzipped bytes are
            // decompressed before the XML is read.
            if (compressed) b = GZipTest.GZipDecompress(b);

            using (MemoryStream xMS = new MemoryStream(b))
            {
                return (jobLeg)Serialiser.Deserialize(xMS);
            }
        }

        public static byte[] Serialise(jobLeg p, Boolean compressed)
        {
            byte[] b;
            //allocate memory
            using (MemoryStream ms = new MemoryStream())
            {
                //Serialise to MemoryStream (ie byte array)
                Serialiser.Serialize(ms, p);
                b = ms.ToArray();
            }

            //to save bandwidth and storage space)
            if (compressed) b = GZipTest.GZipCompress(b);
            return b;
        }

        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                // Built on first access and reused afterwards; pod and stockItem are passed as
                // extra types so the serializer can write and read them.
                return serialiser ?? (serialiser = new XmlSerializer(typeof(jobLeg), new Type[] { typeof(pod), typeof(stockItem) }));
            }

        }
        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Comparison uses only the id; a null or non-jobLeg argument throws ArgumentException.
            if (obj is jobLeg)
            {
                jobLeg l = (jobLeg)obj;
                return this.id.CompareTo(l.id);
            }
            else throw new ArgumentException("object is not a jobLeg");
        }

        #endregion
    }
}
