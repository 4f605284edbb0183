/*
 * Declares the small enumerations shared by the entity classes for billing, job and leg state, POD
 * ownership, notes, charging, licences and search kinds. Several carry explicit values, some as
 * distinct powers of two.
 */
using System;

namespace TransportEntities
{
	public enum		BillingMode 
	{
		/// <summary>
		/// Values equal PersonType.Client and PersonType.Driver.
		/// </summary>
		Client = 4,
		Driver = 2
	}

	public enum		BillingReport
	{
		ClientInvoice = 0,
		ClientInvoice1 = 1,
		ClientInvoiceSlim = 2
	}

	/// <summary>
	/// Members take implicit values 0 to 16 by position; job reads and exposes the state as that
	/// integer, so inserting a member shifts the meaning of stored values.
	/// </summary>
	public enum JobState
	{
		Quote,
		Booked,
		Assigned,
		Rejected,
		Accepted,
		Execution,
		Delayed,
		Completed,
		Invoiced,
		Paid,
		Unpaid,
		Cancelled,
		WebBooking,
    COA,
    DELETED,
    Draft,
    OnHold
	}

	public enum PODType
	{
		Unknown		= 0,
		PDA			= 1,
		Paper		= 2,
		Signature	= 3
	}

	public enum NoteType
	{
		Client,
		System,
		Query,
		Call,
		Standard,
		Driver,
		Manual
	}

	public	enum PODOwnerType
	{
		Unknown	= 0,
		Jobleg	= 1,
		Job		= 2,
		Warehouse = 3,
    Action = 4
	}

  public enum AddressType
  {
    Business,
    Home,
    Other

  }


	public	enum	PaymentProviders
	{
		NotSet,
		PayPalIPN,
		WorldPay
	}

  public   enum DeliveryServiceChargeType
  {
    /// <summary>
    /// Each member is a distinct bit, from 1 to 1024.
    /// </summary>
    JobCount = 1,
    LegCount = 2,
    Mileage = 4,
    ItemCount = 8,
    ItemWeight = 16,
    Minutes = 32,
    Hours = 64,
    Days = 128,
    Size = 256,
		MinMileage = 512,
    Saturday = 1024
  }

  public   enum DecimalType
  {
    None,
    One,
    Two
  }

  /// <summary>
  /// Mirrors the PersonType bits up to WareHouseMan (128); vehicle is 256. Kinds can be combined.
  /// </summary>
  [Flags]
  public enum FindType
  {
    Unknown = 0,
    Operator = 1,
    Driver = 2,
    Client = 4,
    Passenger = 8,
    Application_Owner = 16,
    Contact = 32,
    Engineer = 64,
    WareHouseMan = 128,
    vehicle = 256
  }

  public enum ActionsMode

  {
    Warehouse,
    Job,
    WarehouseLocation,
    Driver
  }

  public enum LicenceType
  {
    Taxi = 1,
    Courier = 2,
    Warehouse = 3,
    Logistics = 4,
    Invalid = 5,

    Silver = 99,
    Gold = 100
  }

  /// <summary>
  /// job treats anything other than Clean as changed, and sets Clean after loading a row.
  /// </summary>
  public enum EntitySavedState
  {
    New,
    Dirty,
    Clean,
    None
  }

  /// <summary>
  /// When a job loads, stock actions on Booking legs receive the vehicle's warehouse locations.
  /// </summary>
  public enum JobLegType
  {
    Booking,
    Warehouse,
    External,
    Site,
    Other
  }
}
