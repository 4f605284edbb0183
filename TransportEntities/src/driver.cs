using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace TransportEntities {
   /// <summary>
   /// Driver entity. The DataTableCollection constructor reads tables 7 to 15 by position, so the
   /// server query must return them in exactly that order.
   /// </summary>
   [System.Serializable]
   public class driver : person {
      #region private variables

      // driver type only
      public jobSummaries
         Jobs;
      public jobLegs
         Legs;
      private vehicle
         defaultVehicle;
      private stockItems
         stock;

      #endregion

      #region constructors

      /// <summary>
      /// Create new driver entity with the given person type and initialise all variables
      /// </summary>
      /// <param name="personType"></param>
      public driver(PersonType personType)
         : base(personType)
      {
         // Only this constructor and the parameterless one create empty Jobs and stock
         // collections. The DataRow constructor leaves them unset.
         Jobs = new jobSummaries();
         stock = new stockItems();
      }

      /// <summary>
      /// Create new driver entity initialising all variables
      /// </summary>
      public driver()
      {
         personType = PersonType.Driver;
         Jobs = new jobSummaries();
         stock = new stockItems();
      }

      /// <summary>
      /// Create a driver entity from the details of a given datarow
      /// </summary>
      /// <param name="drPerson"></param>
      public driver( DataRow drPerson )
         : base( drPerson )
      {
      }

      /// <summary>
      /// Create a driver entity from a collection of datatables populated directly from a database
      /// </summary>
      /// <param name="dtcPerson"></param>
      public driver( DataTableCollection dtcPerson )
         : base( dtcPerson )
      {
         // driver only
        Jobs = new jobSummaries(dtcPerson[7]);
        Charges = new charges(dtcPerson[8], this);
        Bills = new bills( dtcPerson[9], this );
        Legs = new jobLegs(dtcPerson[10]);
        // The vehicle is built from the whole collection starting at index 11, so tables 11 to 13
        // belong to it and stock starts at 14.
        defaultVehicle = new vehicle(dtcPerson, 11);
        stock = new stockItems(dtcPerson[14]);
        ChargeTypes = new chargeTypes(dtcPerson[15]);

        // link stock items to stockaction entity to allow full editing
        stockAction stockaction = new stockAction();
        // Marking the action as DriverStock ties edits of these stock items to this driver's
        // stock.
        stockaction.Action = StockActionType.DriverStock;
        stock.Stockaction = stockaction;
      }

      #endregion

      #region properties

      public vehicle DefaultVehicle { 
         get{ return defaultVehicle; } 
         set {defaultVehicle = value; updated(); }
      }

      public stockItems StockItems {
         get { return stock; }
         set { stock = value; updated(); }
      }

      public bool ContainsCompletedUnpaid
      {
          get
          {
              foreach (charge cg in Charges)
              {
                  // Any charge with an empty BillID has not been billed yet. One such charge
                  // returns true, and no charges at all returns false.
                  if (cg.BillID == Guid.Empty) return true;
              }
              return false;
          }
      }

      [XmlIgnore]
      public bool Changed {
         // Covers the driver's own state plus bills, account, phones, addresses, legs and charges.
         // Jobs, stock and vehicle are not checked.
         get { if (savedState != EntitySavedState.Clean || Bills.Changed || Account.Changed || Phones.Changed || Addresses.Changed || Legs.Changed || Charges.Changed) return true; else return false; }
      }

      #endregion

      public static driver Deserialise(byte[] b, bool compressed)
      {
          // Compressed input is unzipped first, so the flag must match the one used when Serialise
          // produced the bytes.
          if (compressed) b = GZipTest.GZipDecompress(b);
          using (MemoryStream ms = new MemoryStream(b))
          {
              return (driver)Serialiser.Deserialize(ms);
          }
      }

      public static byte[] Serialise(driver l, bool compressed)
      {
          byte[] retBuf;
          using (MemoryStream ms = new MemoryStream())
          {
              Serialiser.Serialize(ms, l);
              retBuf = ms.ToArray();
          }
          if (compressed) retBuf = GZipTest.GZipCompress(retBuf);
          return retBuf;
      }

      private static XmlSerializer serialiser;
      [XmlIgnore]
      public static XmlSerializer Serialiser
      {
          // Built once and kept. The extra types let the collections'
          // contents serialise by their concrete type.
          get { return serialiser ?? (serialiser = new XmlSerializer(typeof(driver), new Type[] { typeof(charge), typeof(bill), typeof(address), typeof(phone), typeof(jobLeg), typeof(lookup), typeof(jobSummary), typeof(chargeType), typeof(stockItem) })); }
      }
   }
}
