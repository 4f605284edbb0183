using System;
using System.Collections;
using System.Globalization;
using System.Data;

namespace TransportEntities {
   /// <summary>
   /// Static cache of lists that contains all data that doesn't need marshalling to the clients
   /// come as needed from the server cache
   /// </summary>
   [Serializable]
   public static class cache {
      /// <summary>
      /// Shared static state for the whole process. Refresh replaces most of these lists wholesale,
      /// so references held elsewhere can go stale.
      /// </summary>
      public static logins
         Logins = new logins();
      public static lookups
         Lookups = new lookups();
      // marshal from the web site as needed
      public static users
         Users = new users();
      public static people
         Clients = new people(),
         Contacts = new people(),
         Drivers = new people();
      public static vehicles
         Vehicles = new vehicles();
      public static vehicleTypes
         VehicleTypes = new vehicleTypes();
      public static paymentProviders
         PaymentProviders = new paymentProviders();
      public static titles
         Titles = new titles();
      public static countries
         Countries = new countries();
      // marshal from admin server as needed
      public static licences
      Licences = new licences();
      // marshal each boot from the server
      public static backups
         Backups = new backups();
      public static applicaionInfos
         AppInfo = new applicaionInfos();
      public static applicationOwner
         AppOwner = new applicationOwner(PersonType.Application_Owner);
      public static databaseCollection
         Databases = new databaseCollection();
      public static userOption UserOption = new userOption();
      public static string WebsiteService
      {
          // The default database server name has the fixed service path appended directly. A
          // server name ending in a slash would give a double slash.
          get { return string.Format("{0}{1}", Databases.Default.Servername, @"/WebServices/WebSiteServices.asmx"); }
      }
      public static CultureInfo MyCultureInfo
      {
          // A new culture is built on every access from the APP_CULTURE setting, with "en-GB"
          // passed as the default.
          get { return new CultureInfo(AppInfo.GetByValueName(applicaionInfos.APP_CULTURE, "en-GB").AppValue); }
      }

      private static int nextid = -1;

      public static Guid currentLogin = Guid.NewGuid();

      public static string operator_service = "/operatorservices.asmx";
      public static string OperatorServices
      {
          get
          {
              // Web databases use their own server name. Otherwise the WEBSITE_URL setting
              // supplies the host, and the service path is added in both cases.
              if (Databases.Default.IsWebDB)
                  return Databases.Default.Servername + operator_service;
              else return AppInfo.GetByValueName(applicaionInfos.WEBSITE_URL, string.Empty).AppValue + operator_service;
          }
      }
      public static string WebSecurityKey
      {
          get { return Databases.Default.SecKey; }
      }
      public static string SecKey
      {
          get { return AppInfo.GetByValueName(applicaionInfos.APP_KEY, string.Empty).AppValue; }
      }
      public static Hashtable MileCodes = new Hashtable();
      public static Hashtable TimeCodes = new Hashtable();

        /// <summary>
        /// Returns a lookup list of the lookup types that match the specified FindType
        /// </summary>
        /// <returns>lookup ArrayList</returns>
      public static ArrayList GetFindTypeLookupValues(FindType findType)
      {
          ArrayList lookupValues = new ArrayList();
          lookup lookupToAdd;
          // A flags value turns into comma-separated names. Each name has its underscores replaced
          // by spaces before it is stored and parsed.
          foreach (string type in findType.ToString().Split(','))
          {
              lookupToAdd = new lookup();
              lookupToAdd.Name = type.Replace('_', ' ');
              lookupToAdd.Type = (lookupTypes)Enum.Parse(typeof(FindType), lookupToAdd.Name, true);
              lookupValues.Add(lookupToAdd);

           }
          return lookupValues;
      }

      /// <summary>
      /// Tables are read by position. Each table that is present replaces the cached list, and
      /// absent ones leave the old list in place. Tables 2 and 10 are never read.
      /// </summary>
      public static bool Refresh(DataSet ds)
      {
          if (ds.Tables.Count > 0)
              Users = new users(ds.Tables[0]); // 0 - users
          if (ds.Tables.Count > 1)
              Logins = new logins(ds.Tables[1]); // 1 - logins
          if (ds.Tables.Count > 3)
              Backups = new backups(ds.Tables[3]); // 3 - backups
          if (ds.Tables.Count > 4)
              AppInfo = new applicaionInfos(ds.Tables[4]); // 4 - appinfo
          // The app owner is replaced only when table 5 holds exactly one row.
          if (ds.Tables.Count > 5 && ds.Tables[5].Rows.Count == 1)
              AppOwner = new applicationOwner(ds.Tables[5].Rows[0]);// 5 - app owner
          if (ds.Tables.Count > 6)
          {
              // Addresses and phones are attached to whichever AppOwner is current, even if table
              // 5 did not replace it.
              AppOwner.Addresses = new addresses(ds.Tables[6]); // 6 - app onwer addresses
              AppOwner.Addresses.owner = AppOwner;
          }
          if (ds.Tables.Count > 7)
              AppOwner.Phones = new phones(ds.Tables[7], AppOwner); // 7 - app owner phones
          // Lookups are filled in place rather than replaced, unlike the other lists.
          if (ds.Tables.Count > 8)
              Lookups.populate(ds.Tables[8]); // 8 - lookups
          if (ds.Tables.Count > 9)
              PaymentProviders = new paymentProviders(ds.Tables[9]); // 9 payment types
          if (ds.Tables.Count > 12)
              VehicleTypes = new vehicleTypes(ds.Tables[11], ds.Tables[12]); // 11 - vehicle types & 12 - vehicle type mileage codes
          // Returns true only when at least 14 tables arrived. Everything loaded above stays
          // applied even when it returns false.
          if (ds.Tables.Count > 13)
              Lookups.LoadItems(ds.Tables[13], true); // 13 - list items


          // check that tables available and return false if less than 14 (this implies that older version of services has been called and that should go now)
          // will not pass version test before it gets to here
          return (ds.Tables.Count > 13);
      }

   }
}
