/*
 * Represents one transport job and the graph around it: client, driver and contact persons,
 * vehicle, legs with their charges, stock actions, items and PODs, notes and driver location. A
 * job is either created empty with placeholder objects or rebuilt from a DataTableCollection read
 * by fixed table index. Totals are produced as currency strings in cache.MyCultureInfo and parsed
 * back where numbers are needed. Changed combines the job's saved state with JobLegs.Changed, and
 * the graph round-trips through one shared XmlSerializer, optionally gzip-compressed.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections;


namespace TransportEntities
{
  [Serializable]
  
	public class job: entity
	{
		private user	operatorOwner;
		private	user	creator;
		private user	editor;

		private	DateTime	created;
		private DateTime	edited;
		
		private jobLegs jobLegs;
		private person client;
    private person driver;
		private	vehicle vehicle;
    /// <summary>
    /// Vehicle type id held apart from vehicle, so a type can be set without a vehicle; VehicleType
    /// looks it up in cache.VehicleTypes on every read.
    /// </summary>
    private Guid vehicletype;
    private location driverLocation;
		private JobState jobState;
		private string jobName;


    private person contact;


		private Guid _deliveryService;

		private	string _reference;
		/// <summary>
		/// Neither constructor sets this, so CRef is null for a new job and for a row without a
		/// client_reference column.
		/// </summary>
		private	string _client_reference;
		private	notes _notes;

    /// <summary>
    /// Creates placeholder client, driver and contact persons plus an empty vehicle, location, legs
    /// and notes, so getters and GetSummary have objects to read before any data is loaded.
    /// </summary>
    public job()
    {
      this.jobLegs = new jobLegs(this);
      this.client = new person(PersonType.Client);
      this.driver = new person(PersonType.Driver);
      this.contact = new person(PersonType.Contact);
      this.vehicle = new vehicle();
      driverLocation = new location();
      _notes = new notes(this);

      _reference = String.Empty;
      created = DateTime.Now;
      jobName = String.Empty;

      edited = DateTime.Now;

      // Owner, creator and editor are taken only when cache.Users is set and a login is current;
      // otherwise they stay null and JobSave reports Unknown.
      if ((cache.Users != null) && (cache.Logins.CurrentLogin != null))
      {
        operatorOwner = cache.Logins.CurrentLogin.User;
        creator = cache.Logins.CurrentLogin.User;
        editor = cache.Logins.CurrentLogin.User;
      }
    }

    /// <summary>
    /// Tables are read by index: 0 job row, 1 persons, 2 legs, vehicle from 3, 6 charges, 7 driver
    /// location, 8 contacts, 9 stock actions, 10 PODs, 11 stock items, 14 notes, 15 expected items.
    /// Legs must exist before charges, actions and PODs attach, and actions before items and
    /// expected rows, so the steps cannot be reordered.
    /// </summary>
    public job(DataTableCollection dtcJob)
      : this()
    {
			populate ( dtcJob[0].Rows[0] );
			foreach ( DataRow drPerson in dtcJob[1].Rows )
			{
				// Rows without a person_id are skipped and only Client and Driver rows are kept; a
				// later row of the same kind replaces an earlier one.
				if ( drPerson["person_id"] != System.DBNull.Value )
				{
					person p = new person( drPerson );
					switch ( p.PersonType )
					{
						case PersonType.Client :
							this.client = p;
							break;
						case PersonType.Driver:
							this.driver = p;
							break;
					}
				}
			}

      this.jobLegs = new jobLegs(dtcJob[2], this);

      this.vehicle = new vehicle(dtcJob, 3);
			// When the loaded vehicle has no type, the vehicle_type_id read by populate is kept.
			if ( this.vehicle.VehicleType != null )
				vehicletype = this.vehicle.VehicleType.Id;



      charges cgs = new charges(dtcJob[6]);
      foreach ( charge c in cgs )
      {
				// Charges whose leg is not in this job are dropped.
				if ( this.jobLegs.GetByID(c.JobLegID) != null ) this.jobLegs.GetByID(c.JobLegID).Charges.Add ( c );
      }

			// Only the first row is used; with no rows the empty location from the default
			// constructor remains.
			if ( dtcJob[7].Rows.Count > 0 )
				driverLocation = new location ( dtcJob[7].Rows[0] );

      foreach (DataRow dr in dtcJob[8].Rows)
      {
        if (dr["person_id"] != System.DBNull.Value)
        {
          // The contact is the row whose person_id equals the job row's contact_id as strings;
          // with no match or a null contact_id the empty placeholder stays.
          if (dtcJob[0].Rows[0]["contact_id"] != System.DBNull.Value)
          {
            if ((dr["person_id"].ToString() == dtcJob[0].Rows[0]["contact_id"].ToString()))
              this.contact = new contact(dr);
          }
        }
      }


			stockActions actions = new stockActions ( this, dtcJob[9] );
			foreach ( stockAction s in actions )
			{
				if ( this.jobLegs.GetByID(s.JobLegID ) != null )
				{
					this.jobLegs.GetByID(s.JobLegID).StockActions.Add(s);
					if ( this.jobLegs.GetByID(s.JobLegID).JobLegType == JobLegType.Booking )
						s.WarehouseLocations = this.vehicle.WarehouseLocations;
				}
			}
			foreach ( DataRow drpod in dtcJob[10].Rows )
			{
				pod p = new pod ( drpod );
				// Only leg-owned PODs are attached, and the leg named by OwnerID must be loaded,
				// since the GetByID result is used without a check.
				if ( p.OwnerType == PODOwnerType.Jobleg ) this.jobLegs.GetByID( p.OwnerID).PODs.Add ( p );
			}


			foreach ( DataRow drs in dtcJob[11].Rows )
			{
				stockItem s = new stockItem ( drs );
				// Items whose action is not among the legs' stock actions are dropped.
				if ( this.jobLegs.StockActions.GetByID(s.ActionID ) != null )
					this.jobLegs.StockActions.GetByID(s.ActionID ).Items.Add ( s );
			}

			_notes = new notes ( dtcJob[14], this );

			foreach ( DataRow dre in dtcJob[15].Rows )
			{
				stockActionExpected sae = new stockActionExpected( dre );
				// Each expected row's ActionId must match a loaded stock action; the lookup result
				// is used without a check.
				JobLegs.StockActions.GetByID( sae.ActionId ).Expected.Add( sae );
			}
    }

		public	void		Copy ( job oldJob, DateTime newDate )
		{
			// Shift in ticks from the old first leg's time to newDate, used by jobLegs.Copy to
			// move the legs; a first leg at 09:00 and a newDate a week later at 09:00 gives seven
			// days of ticks. oldJob must have a first leg.
			long	difference = newDate.Ticks - oldJob.jobLegs.FirstLeg.Time.Ticks ;

			// Persons and vehicle are assigned by reference, so both jobs share those objects, and
			// no setter runs. State, notes, client reference and delivery service are not copied.
			this.client		= oldJob.client;
			this.contact	  = oldJob.contact;
			this.driver	  = oldJob.driver;

			this.jobLegs.Copy (oldJob, this, difference );

			jobName	  = oldJob.jobName;

			this.vehicle	  = oldJob.vehicle;

			_reference		  = oldJob._reference;
		}

		public person	GetPersonByID ( Guid	id )
		{
			// Checks driver, then client, then contact and returns the first whose Id matches, or
			// null.
			if ( this.driver.Id == id ) return this.driver;
			else if ( this.client.Id == id ) return this.client;
			else if ( this.contact.Id == id ) return this.contact;
			else return null;
		}

		public	jobLeg	AddNewLeg ()
		{
			return this.jobLegs.AddNewLeg ( this );
		}

		private void populate(DataRow drJob)
		{
			// A null job_deleted counts as not deleted; null user ids give a new empty user rather
			// than null, and users are resolved only when cache.Users is set.
			id = (Guid)drJob["job_id"];
			deleted = drJob["job_deleted"]!= System.DBNull.Value && (bool)drJob["job_deleted"];

			if (cache.Users != null)
			{


				operatorOwner = drJob["operator_owner"] == System.DBNull.Value ? new user() : cache.Users.GetByID((Guid)drJob["operator_owner"]);

				creator = drJob["creator_id"] == System.DBNull.Value ? new user() : cache.Users.GetByID((Guid)drJob["creator_id"]);
				editor = drJob["editor_id"] == System.DBNull.Value ? new user() : cache.Users.GetByID((Guid)drJob["editor_id"]);
			}

			// A null state falls back to Quote; a stored integer is cast with no range check.
			jobState = drJob["job_state"] == System.DBNull.Value ? JobState.Quote : (JobState)drJob["job_state"];


			jobName = drJob["job_name"] == System.DBNull.Value ? String.Empty : drJob["job_name"].ToString();

			created = drJob["created_date"] == System.DBNull.Value ? DateTime.Now : (DateTime) drJob["created_date"];
			edited = drJob["edited_date"] == System.DBNull.Value ? DateTime.Now : (DateTime) drJob["edited_date"];

			_reference = drJob["reference"] == System.DBNull.Value ? String.Empty : drJob["reference"].ToString();

			vehicletype = drJob["vehicle_type_id"] == System.DBNull.Value ? Guid.Empty : (Guid)drJob["vehicle_type_id"];

			// These two columns are read only when present, so result sets without them still
			// load.
			if ( drJob.Table.Columns.Contains ( "client_reference" ) )
				_client_reference = drJob["client_reference"] == System.DBNull.Value ? String.Empty : drJob["client_reference"].ToString();

			if (drJob.Table.Columns.Contains("delivery_service_id"))
			{
				if (drJob["delivery_service_id"] != DBNull.Value)
				{
					_deliveryService = (Guid)drJob["delivery_service_id"];
				}
			}
			// A freshly loaded job reports Changed as false unless its legs report a change.
			savedState = EntitySavedState.Clean;
		}

		/// <summary>
		/// An unknown leg id yields an empty collection.
		/// </summary>
		public	stockItems	GetJobLegItems ( Guid joblegid )
		{
			stockItems		si = new stockItems();

			foreach ( stockAction action in this.jobLegs.StockActions )
			{
				if ( action.JobLegID == joblegid )
					si.AddRange( action.Items );
			}
			return si;
		}
		public	stockItems	GetJobItems ()
		{
			stockItems		si = new stockItems();

			foreach ( stockAction action in this.jobLegs.StockActions )
			{
				si.AddRange( action.Items );
			}
			return si;
		}
 		public	stockItems	GetJobActionItems ( StockActionType stockActionType )
		{
			stockItems		si = new stockItems();

			foreach ( stockAction action in this.jobLegs.StockActions )
			{
				if ( action.Action == stockActionType )
					si.AddRange( action.Items );
			}
			return si;
		}

		/// <summary>
		/// Returns non-deleted collection items with no delivery counterpart anywhere in the job,
		/// matched on ItemNumber and StockType alone through a probe item; item 7 of a type
		/// collected on one leg and delivered on another is left out, while item 8 with no delivery
		/// is returned.
		/// </summary>
		public	stockItems	GetUndeliveredItems ()
		{
			stockItems		si = new stockItems();
			foreach ( stockAction action in this.jobLegs.StockActions )
			{
				foreach ( stockItem item in action.Items.NotDeleted.GetByStockActionType( StockActionType.Collection ) )
				{
					stockItem	t = new stockItem();
					t.ItemNumber = item.ItemNumber;
					t.StockType = item.StockType;
					if ( this.jobLegs.StockActions.GetActionsItems().GetByStockActionType( StockActionType.Delivery ).GetByItemNumberType ( t ) == null )
					{
						si.Add(item);
					}
				}
			}
			return si;
		}
		public	void	SetJobItems ( stockItems si )
		{
			// Replaces rather than merges: all items are cleared first, then each goes to the
			// action named by its ActionID, which must exist in this job.
			RemoveStockItems();
			
			foreach ( stockItem item in si )
			{
				this.jobLegs.StockActions.GetByID(item.ActionID ).Items.Add ( item );
			}
		}

    /// <summary>
    /// Items are replaced wholesale; legs known here get the web leg's PODs appended and its
    /// DriverCompleted flag, legs only in webjob are ignored, then state and driver location are
    /// taken over. Merging the same web job twice adds its PODs twice, and updated() is not called.
    /// </summary>
    public void UpdateFromWeb(job webjob)
    {

      SetJobItems(webjob.GetJobItems());

      foreach (jobLeg leg in webjob.jobLegs)
      {
        if (this.jobLegs.GetByID(leg.Id) != null)
        {
          
            this.jobLegs.GetByID(leg.Id).PODs.AddRange(leg.PODs);
          
            this.jobLegs.GetByID(leg.Id).DriverCompleted = leg.DriverCompleted;
        }
      }
      jobState = webjob.JobState;
      driverLocation = webjob.driverLocation;
    }


		public	void	RemoveStockItems ( stockItems si )
		{
			// Each item's ActionID must name an action in this job.
			foreach ( stockItem item in si )
			{
				this.jobLegs.StockActions.GetByID(item.ActionID ).Items.RemoveStockItem( item );
			}
		}

		public	void	RemoveStockItems ( )
		{
			// Empties each action's item list; the actions themselves remain on their legs.
			foreach ( stockAction action in this.jobLegs.StockActions )
			{
			  action.Items.Clear();
			}
		}

    public void UpdateItems()
    {
      this.JobLegs.UpdateItems(this);
    }

		/// <summary>
		/// givern the job leg id, return a jobSummaru
		/// </summary>
		/// <param name="legid"></param>
		/// <returns></returns>
		public	jobSummary	GetSummary ( Guid legid )
		{
			// Guid.Empty selects the first leg; leg-specific fields are filled only when the leg
			// exists, job-wide fields always.
			if (legid == Guid.Empty && JobLegs.FirstLeg != null)
				legid = JobLegs.FirstLeg.Id;
			

			jobSummary j = new jobSummary();

			j.Client = Client != null? Client.Company: "Client Not Assigned";
      // The cost is parsed back from the currency string, so it carries currency rounding: 12.347
      // in a two-decimal culture becomes 12.35.
      j.ClientCost = Decimal.Parse(ClientNet, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo);

			if ( JobLegs.GetByID(legid) != null )
			{
				j.Time = JobLegs.GetByID(legid).DateTime;
				j.Town = JobLegs.GetByID(legid).Address.Town;
				j.Postcode = JobLegs.GetByID(legid).Address.Postcode;
				j.JobLegType = jobLegs.GetByID(legid).JobLegType;
				j.Address = JobLegs.GetByID(legid).LegReference + Environment.NewLine +
							JobLegs.GetByID(legid).Address.FullAddress;

        j.WarehousemanId = JobLegs.GetByID(legid).WarehouseManID;
			}


			j.Distance = JobLegs.Distance;
			j.DriverID = this.driver.Id;
			j.ClientID = this.client.Id;
			j.ContactID = this.contact.Id;

			j.Driver = this.driver != null ? Driver.Fullname : "Driver Not Assigned";
      j.DriverCost = Decimal.Parse(DriverNet, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo);
			j.Id = id;
      j.Vehicle = this.vehicle != null ? this.vehicle.Registration : "";

			j.DriverPendingCount = JobLegs.DriverPendingCount;

      j.JobState = this.JobState;
      j.Ref = Ref;
      j.Deleted = deleted;

			// Both counts take the stock actions' expected count.
			j.ItemCount = this.jobLegs.StockActions.ExpectedCount;
			j.ItemMasterCount = this.jobLegs.StockActions.ExpectedCount;
			j.JobName  = jobName;
			j.ClientNoteCount = Notes.GetByMasterID( Client.Id ).Count;
			j.CRef = CRef;
			j.ClientLogo = Client.Image;
			j.Legs = this.jobLegs;

			return j;	
		}
		
		public static job Deserialise(byte[] b, bool compressed)
		{
			// compressed must match the flag used when Serialise produced the bytes.
			if ( compressed )
				b = GZipTest.GZipDecompress( b );
		
		

			using ( System.IO.MemoryStream ms = new System.IO.MemoryStream( b ) )
			{
				return (job)Serialiser.Deserialize ( ms );
			}
		}

		public static Byte[] Serialise(job l, bool compressed)
		{
			Byte[] b;
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				Serialiser.Serialize ( ms, l );
				b = ms.ToArray ();
			}
		
			if ( compressed )
				b = GZipTest.GZipCompress( b );
		
			return b;
		}

		/// <summary>
		/// Gives driver latitude and longitude, a comma, then the leg address X and Y, each pair
		/// space-separated and formatted in the current culture; the leg must exist.
		/// </summary>
		public	string	GetTrackJobLegLatLong ( Guid legid )
		{
			string	latLong = String.Empty;
			jobLeg	leg = this.jobLegs.GetByID( legid );

			latLong += String.Format( "{0} {1},", driverLocation.Latitude.ToString(), driverLocation.Longitude.ToString() );
			latLong += String.Format( "{0} {1}", leg.Address.X.ToString(), leg.Address.Y.ToString() );

			return latLong;
		}

		private static XmlSerializer serialiser;
		/// <summary>
		/// Built once and kept. The extra types let derived instances such as
		/// driver or contact stored in person fields serialise.
		/// </summary>
		[XmlIgnore]
		public	static	XmlSerializer Serialiser
		{
			get
			{
				return serialiser ?? (serialiser = new XmlSerializer
					(	typeof ( job ),
					    new System.Type[] 
						{
							typeof( jobLeg ),
							typeof( stockItem ),
							typeof( vehicle ),
							typeof( driver ),
							typeof(contact),
							typeof( jobSummary ),
							typeof( location ),
							typeof( vehicleType ),
							typeof( chargeType ),
							typeof( note ),
							typeof( warehouseLocations ),
							typeof( warehouseLocation )
						} ));
			}
		}


		[XmlArrayItem(Type = typeof(jobLeg) , ElementName = "JobLeg" )]
		public	jobLegs JobLegs
		{
			get { return jobLegs; }
			set { jobLegs = value; }
		}
		/// <summary>
		/// returns the JobProgressState for JobLegs.FirstLeg
		/// </summary>
		[XmlIgnore]
		public	JobProgressState		JobProgressState
		{
			// Builds a full summary on every read, with its currency parsing and note counting,
			// only to return the progress state.
			get
			{
				return GetSummary( Guid.Empty ).JobProgressState;
			}
		}

		public	notes Notes
		{
			get
			{
				return _notes;
			}
			set
			{
				_notes = value;
			}
		}

		public	string 	CRef
		{
			get{ return _client_reference; }
			set{ _client_reference = value; }
		}

		/// <summary>
		/// reqturn true if any jobleg contains paid charges
		/// </summary>
		[XmlIgnore]
		public	bool	ContainsPaidCharges
		{
			get
			{
				// A charge counts as paid as soon as its BillID is not Guid.Empty.
				foreach ( charge c in jobLegs.Charges )
					if ( c.BillID != Guid.Empty )
						return true;
				return false;
			}
		}

		[XmlIgnore]
		public	charges			ClientUnpaidCharges
		{
			get
			{
				// A new collection on each read, holding client charges with no BillID.
				charges ch = new charges();
				foreach ( charge c in JobLegs.Charges )
					if ( c.BillID == Guid.Empty && c.Type.Type == lookupTypes.Client_Charges )
						ch.Add( c );

				return ch;
			}
		}
    public location DriverLocation
    {
      get { return driverLocation; }
      set { driverLocation = value; }
    }

		[XmlIgnore]
		public	string	ClientNet
		{
			get
			{
				return jobLegs.Charges.GetTotal( lookupTypes.Client_Charges ).ToString ("c", cache.MyCultureInfo );
			}
		}

		[XmlIgnore]
		public	string	ClientVAT
		{
			get
			{
				// VAT is net divided by 100 times the vatamount application value, parsed in the
				// current culture; net 200 at 20 gives 40.
				return
					Decimal.Multiply (
						Decimal.Divide ( jobLegs.Charges.GetTotal( lookupTypes.Client_Charges ), 100),
						Decimal.Parse ( cache.AppInfo.GetByValueName("vatamount","15").AppValue )
					).ToString ("c", cache.MyCultureInfo );
			}
		}

		[XmlIgnore]
		public	string	ClientGross
		{
			get
			{
				// Adds the two formatted values, so gross is rounded net plus rounded VAT: net
				// 10.01 at 15 gives VAT 1.5015, shown as 1.50, and gross 11.51.
				return 
					Decimal.Add (
					Decimal.Parse( ClientNet, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo),
					Decimal.Parse( ClientVAT, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo)).ToString("c", cache.MyCultureInfo );
			}
		}

		[XmlIgnore]
		public	string	DriverNet
		{
			get
			{
				return jobLegs.Charges.GetTotal( lookupTypes.Driver_Costs ).ToString ("c", cache.MyCultureInfo );
			}
		}


		[XmlIgnore]
		public	string	DriverVAT
		{
			get
			{
				return
					Decimal.Multiply (
					Decimal.Divide ( jobLegs.Charges.GetTotal( lookupTypes.Driver_Costs ), 100),
					Decimal.Parse ( cache.AppInfo.GetByValueName("vatamount","15").AppValue )
					).ToString ("c", cache.MyCultureInfo );
			}
		}

		[XmlIgnore]
		public	string	DriverGross
		{
			get
			{
				return 
					Decimal.Add (
					Decimal.Parse( DriverNet, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo),
					Decimal.Parse( DriverVAT, System.Globalization.NumberStyles.Currency, cache.MyCultureInfo)).ToString("c", cache.MyCultureInfo );
			}
		}
		
		[XmlIgnore]
		public	bool	Changed
		{
			get
			{
        // True when the job is not Clean or any leg reports a change.
        if (savedState != EntitySavedState.Clean || JobLegs.Changed)
					return true;
				else
					return false;
			}
		}

		public	person	Client
		{
			get
			{
				return client;
			}
			set
			{
        // Marks job and legs dirty only when no client was set or the id differs; value must not
        // be null while a client is set. The contact is reset to an empty placeholder on every
        // assignment, even for the same client.
        if (client == null || client.Id != value.Id)
        {
          updated();
          JobLegs.MakeDirty();
        }
				client = value;
        contact = new person(PersonType.Contact);
			}
		}

    public person  Contact  
		{
			get
			{
				return contact;
			}
			set
			{
				// Contact and driver assignments mark job and legs dirty every time, whether or
				// not the person changed.
				contact = value;
				updated();
				JobLegs.MakeDirty();
			}
		}

		public	person	Driver
		{
			get
			{
				return driver;
			}
			set
			{
				driver = value;
				updated();
				JobLegs.MakeDirty();
			}
		}

		public	vehicle Vehicle
		{
			get
			{
				return vehicle;
			}
			set
			{
				// value must not be null; a vehicle without a type keeps the previous type id, and
				// the legs are not marked dirty.
				vehicle = value;
				if ( vehicle.VehicleType != null )
					vehicletype = vehicle.VehicleType.Id;
				updated();
			}
		}

		public	vehicleType	VehicleType
		{
			get
			{
				return cache.VehicleTypes.ById ( vehicletype );
			}
			set
			{
				vehicletype = value.Id;
				updated();
			}
		}


		public	JobState	JobState
		{
			get
			{
        return jobState;
			}
			set
			{
				// Unlike IntJobState, this setter does not call updated().
				jobState = value;
			}
		}

		public	int	IntJobState
		{
			get
			{
				return (int) jobState;
			}
			set
			{
				// For example 3 gives Rejected.
				jobState = (JobState) value;
				updated();
			}
		}

		public	user	Creator
		{
			get
			{
				return creator;
			}
			set
			{
				creator = value;
				updated();
			}
		}

		public	user	Editor
		{
			get
			{
				return editor;
			}
			set
			{
				editor = value;
				updated();
			}
		}

		public	user	Owner
		{
			get
			{
				return operatorOwner;
			}		
			set
			{
				operatorOwner = value;
				updated();
			}
		}

		public	DateTime	Created
		{
			get
			{
				return created;
			}
			set
			{
				created = value;
				updated();
			}
		}

		public	DateTime	Edited
		{
			get
			{
				return edited;
			}
			set
			{
				edited = value;
				updated();
			}
		}

		public	string	JobName
		{
			get
			{
				return jobName;
			}
			set
			{
				jobName = value;
				updated();
			}
		}

		public	string	Ref
		{
			get
			{
				return _reference;
			}
			set
			{
				_reference = value;
				updated();
			}
		}

		public	lookup DeliveryService
		{
			get
			{
				return cache.Lookups.GetLookupTypeValue ( _deliveryService );
			}
			set
			{
				// Stores only the id and does not call updated(); reads resolve it through
				// cache.Lookups.
				_deliveryService = value.Id;
			}
		}

		public	string	JobSave
		{
			get
			{
				// editor must be non-null whenever creator is; dates use the "f" pattern.
				if ( creator != null )
					return String.Format("Created {0} By {1}.  Edited {2} By {3}.", created.ToString ("f"), creator.Fullname , edited.ToString("f"), editor.Fullname );
				else 
					return "Unknown";
			}
			// Having a setter lets XmlSerializer write the property; values read back are
			// discarded.
			set
			{
				
			}
		}

  }

	public	enum JobProgressState
	{
		WebBooking,
		Waiting,
		InProgress,
		Complete,
		None
	}

	public	enum MapControlType
	{
		Normal,
		Small,
		Tiny
	}

	public	enum MilageType
	{
		Unknown,
		Miles,
		KM
	}
}
