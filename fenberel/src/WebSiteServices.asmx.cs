/*
 * Exposes SOAP web methods through which a remote client reads and writes transport data: users,
 * jobs, transfers, stock, warehouses, vehicles, drivers, clients, lookups and logins. Every method
 * first compares the supplied secKey with cache.SecKey and throws before doing any work when they
 * differ. Each method then builds the matching manager from the shared connection string. Replies
 * come in three shapes: the entity type's own Serialise output, a DataSet or string array, or
 * GZip-compressed XML from an XmlSerializer. Most writes deserialise byte arrays with the type's
 * Deserialise method and pass the result to a manager's save call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using TransportProcesses;
using TransportEntities;

namespace fenberel
{
    /// <summary>
    /// ASMX creates a new instance of this class for each call, so constr is read on every request
    /// while the static serialisers below are shared by all requests.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebSiteServices : System.Web.Services.WebService
    {
        /// <summary>
        /// Read from the ConnectionString entry in web.config; if that entry is absent, reading
        /// .ConnectionString throws while the service object is being built, so no method can run.
        /// </summary>
        string constr = WebConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        // Serialisers built once: one with extra types makes a new assembly each time it is built.
        static readonly XmlSerializer stockCountSerialiser = new XmlSerializer(typeof(stockCountCollection), new Type[] { typeof(stockCount), typeof(stockItems), typeof(stockItem) });
        /// <summary>
        /// Each static serialiser serves one method: stock counts for GetStockBetweenDates,
        /// contacts for GetContacts, logins for GetLogins and warehouse locations for
        /// GetWarehouseLocations. The extra types name the item classes the collections hold.
        /// </summary>
        static readonly XmlSerializer contactsSerialiser = new XmlSerializer(typeof(contacts), new Type[] { typeof(contact) });
        static readonly XmlSerializer loginsSerialiser = new XmlSerializer(typeof(logins), new Type[] { typeof(login) });
        static readonly XmlSerializer locationsSerialiser = new XmlSerializer(typeof(warehouseLocations), new Type[] { typeof(warehouseLocation) });

        /// <summary>
        /// Wraps the single user in a users collection so it is stored through the same SaveUsers
        /// call as the batch method; true is the only success value, and any failure comes back as
        /// a fault.
        /// </summary>
        [WebMethod]
        public bool SaveUser(byte[] buser, string secKey)
        {
            // String.Equals is an ordinal, case-sensitive comparison; a null or different key
            // raises the exception, which ASMX returns to the caller as a SOAP fault.
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            user user = user.Deserialise(buser, true);
            users us = new users();
            us.Add(user);
            LoginManager lm = new LoginManager(constr);
            lm.SaveUsers(us);
            return true;
        }

        /// <summary>
        /// Saves the whole deserialised collection in one SaveUsers call.
        /// </summary>
        [WebMethod]
        public bool SaveUsers(byte[] busers, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            users users = users.Deserialise(busers, true);
            LoginManager lm = new LoginManager(constr);
            lm.SaveUsers(users);
            return true;
        }

        /// <summary>
        /// The id is passed straight to JobManager.GetChargeTypes, and the result is returned in
        /// chargeTypes.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] GetChargeTypes(Guid id, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            JobManager jm = new JobManager(constr);
            chargeTypes c = jm.GetChargeTypes(id);
            return chargeTypes.Serialise(c, true);
            
        }

        /// <summary>
        /// Returns null when LoadUser finds no user with that name, so the caller gets an empty
        /// reply rather than a fault.
        /// </summary>
        [WebMethod]
        public byte[] GetUser(string username, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            LoginManager lm = new LoginManager(constr);
            user user = lm.LoadUser(username);
            if (user != null)
                return user.Serialise(user, true);
            return null;
        }

        /// <summary>
        /// Returns a plain string array that ASMX writes into the SOAP reply itself, with no
        /// compression.
        /// </summary>
        [WebMethod]
        public string[] LoadCustomerNumbers(string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");

            WarehouseManager wm = new WarehouseManager(constr);
            return wm.LoadCustomerNumbers();

        }
        /// <summary>
        /// The seven filters go to DriverManager.LoadStockItems in the same order they arrive, and
        /// the reply is GZip-compressed XML written by the shared stockItems.Serialiser.
        /// </summary>
        [WebMethod]
        public byte[] GetStockItems(Guid heldby, Guid stocktype, Guid locationid,
              Guid warehouseid, string itemNumber, string clientnum, Guid ownerid, string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = stockItems.Serialiser;
                DriverManager dm = new DriverManager(constr);
                stockItems st = dm.LoadStockItems(heldby, stocktype, locationid, warehouseid, itemNumber, clientnum, ownerid);
                xmlSerializer.Serialize(myMemoryStream, st);
            }
            // ToArray copies only the bytes actually written to the stream, and that buffer is
            // compressed as a whole.
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns the client loaded by Id in client.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] LoadClient(Guid Id, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return TransportEntities.client.Serialise(new ClientManager(constr).LoadClient(Id), true);
            }
        }

        /// <summary>
        /// Returns the person loaded by Id in person.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] LoadPerson(Guid Id, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return TransportEntities.person.Serialise(new PersonManager(constr).Load(Id), true);
            }
        }

        [WebMethod]
        public byte[] GetPeople(int findType, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                // The int is cast to FindType without a range check, so any value, for example 99,
                // reaches GetPeople as (FindType)99.
                return people.Serialise(new PersonManager(constr).GetPeople((FindType)findType), true);
            }
        }

        /// <summary>
        /// A null lookupType is passed unchanged to GetLookUps, and the reply is GZip-compressed
        /// XML rather than the Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] GetLookups(string secKey, int? lookupType)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                ConfigManager cm = new ConfigManager(constr);
                lookups l = cm.GetLookUps(lookupType);
                XmlSerializer xmlSerializer = lookups.Serialiser;
                MemoryStream myMemoryStream = new MemoryStream();
                xmlSerializer.Serialize(myMemoryStream, l);
                return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
            }
        }

        [WebMethod]
        public bool SaveLookups(byte[] blookups, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            // The same collection is handed to both calls: SaveLookUps runs first, then
            // SaveLookUpItems.
            lookups l = lookups.Deserialise(blookups, true);
            ConfigManager cm = new ConfigManager(constr);
            cm.SaveLookUps(l);
            cm.SaveLookUpItems(l);
            return true;
        }

        /// <summary>
        /// Stores the deserialised vehicle types through ConfigManager.SaveVehicleTypes.
        /// </summary>
        [WebMethod]
        public bool SaveVehicleTypes(byte[] bData, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            vehicleTypes vt = vehicleTypes.Deserialise(bData, true);
            ConfigManager cm = new ConfigManager(constr);
            cm.SaveVehicleTypes(vt);
            return true;
        }

        /// <summary>
        /// Stores the deserialised application settings through ConfigManager.SaveAppData.
        /// </summary>
        [WebMethod]
        public bool SaveAppInfo(byte[] bAppInfo, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            applicaionInfos aps = applicaionInfos.Deserialise(bAppInfo, true);
            ConfigManager cm = new ConfigManager(constr);
            cm.SaveAppData(aps);
            return true;
        }

        /// <summary>
        /// Takes a list rather than a collection type; DeserialiseList is the counterpart of the
        /// SerialiseList format that GetTransfers returns.
        /// </summary>
        [WebMethod]
        public bool SaveTransfers(byte[] btransfer, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");

            List<transfer> trans = transfer.DeserialiseList(btransfer, true);
            JobManager jm = new JobManager(constr);
            jm.SaveTransfers(trans);
            return true;
        }

        /// <summary>
        /// Stores the deserialised stock items through DriverManager.SaveStockItems.
        /// </summary>
        [WebMethod]
        public bool SaveStock(byte[] bStock, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            stockItems items = stockItems.Deserialise(bStock, true);
            DriverManager dm = new DriverManager(constr);
            dm.SaveStockItems(items);
            return true;
        }

        /// <summary>
        /// Bills and charges arrive as two separate byte arrays, and type is cast to PersonType
        /// without a check. Unlike the other savers, this one returns the bills that SaveBills
        /// hands back, in bills.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] SaveBills(byte[] bSavebills, byte[] bSavecharges, int type, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            bills bills = bills.Deserialise(bSavebills, true);
            charges charges = charges.Deserialise(bSavecharges, true);
            PersonManager pm = new PersonManager(constr);
            bills bs = pm.SaveBills(bills, charges, (PersonType)type);
            return bills.Serialise(bs, true);
        }

        /// <summary>
        /// Stores the deserialised stock actions through DriverManager.SaveStockActions.
        /// </summary>
        [WebMethod]
        public bool SaveActions(byte[] bActions, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            stockActions actions = stockActions.Deserialise(bActions, true);
            DriverManager dm = new DriverManager(constr);
            dm.SaveStockActions(actions);
            return true;
        }

        /// <summary>
        /// The raw jobstate int is passed on to DriverManager.SetJobState unchanged.
        /// </summary>
        [WebMethod]
        public bool SetJobState(Guid Id, int jobstate, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            DriverManager dm = new DriverManager(constr);
            dm.SetJobState(Id, jobstate);
            return true;
        }

        /// <summary>
        /// The nullable id is passed as is to VehicleManager.Load; LoadVehicle makes the same call
        /// with a non-nullable id.
        /// </summary>
        [WebMethod]
        public byte[] GetVehicle(Guid? vehicleId, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return vehicle.Serialise(new VehicleManager(constr).Load(vehicleId), true);
            }
        }

        /// <summary>
        /// Returns nothing, so the caller learns of a failure only through a fault.
        /// </summary>
        [WebMethod]
        public void SetCompleted(Guid JobLegID, DateTime dt, String secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                DriverManager dm = new DriverManager(constr);
                dm.SetCompleted(JobLegID, dt);
            }
        }

        /// <summary>
        /// Stores the deserialised vehicle through VehicleManager.Save; returns nothing.
        /// </summary>
        [WebMethod]
        public void SaveVehicle(byte[] bvehicle, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                vehicle vehicle = vehicle.Deserialise(bvehicle, true);
                VehicleManager vm = new VehicleManager(constr);
                vm.Save(vehicle);
            }
        }

        /// <summary>
        /// With a null jobType this makes the same JobManager.Get call as GetJobs, but the reply is
        /// in jobSummaries.Serialise format rather than GZip-compressed XML.
        /// </summary>
        [WebMethod]
        public byte[] GetWebJobs(string secKey, int? jobType)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            return jobSummaries.Serialise(new JobManager(constr).Get(jobType), true);
        }

        /// <summary>
        /// Loads the job with false as the second argument of JobManager.Load and returns it in
        /// job.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] GetWebJob(Guid id, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            return job.Serialise(new JobManager(constr).Load(id, false), true);
        }

        [WebMethod]
        public byte[] SaveWebJob(byte[] webjob, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                job newjob = job.Deserialise(webjob, true);
                JobManager jm = new JobManager(constr);
                // The reply is rebuilt from the tables that Save returns, not from the submitted
                // object, so it reflects what the save produced.
                newjob = new job(jm.Save(newjob).Tables);
                return job.Serialise(newjob, true);
            }
        }

        /// <summary>
        /// Stores the deserialised proof-of-delivery object through DriverManager.SavePOD.
        /// </summary>
        [WebMethod]
        public void SavePOD(byte[] bPOD, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                pod pod = pod.Deserialise(bPOD, true);
                DriverManager dm = new DriverManager(constr);
                dm.SavePOD(pod);
            }
        }

        [WebMethod]
        public void SaveLocation(byte[] bLocation, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                location loc = location.Deserialise(bLocation, true);
                DriverManager dm = new DriverManager(constr);
                // Only Longitude, Latitude and PersonID are read from the location, in that
                // argument order; any other fields it carries are ignored.
                dm.SaveDriverLocation(loc.Longitude, loc.Latitude, loc.PersonID);
            }
        }

        [WebMethod]
        public void SaveClient(byte[] bClient, byte[] bContacts, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                client client = client.Deserialise(bClient, true);
                // Contacts come in a separate byte array and are attached to the client first, so
                // one SaveClient call stores both.
                client.Contacts = contacts.Deserialise(bContacts, true);
                ClientManager cm = new ClientManager(constr);
                cm.SaveClient(client);
            }
        }

        /// <summary>
        /// Returns the DataSet that DriverManager.SaveDriver produces, with no serialising of its
        /// own.
        /// </summary>
        [WebMethod]
        public DataSet SaveDriver(byte[] bDriver, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                driver driver = driver.Deserialise(bDriver, true);
                DriverManager dm = new DriverManager(constr);
                return dm.SaveDriver(driver);
            }
        }

        [WebMethod]
        public byte[] GetDriverLocation(Guid DriverID, string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                // A new serializer for location is built on each call, and the reply is
                // GZip-compressed XML.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(location));
                location loc = new JobManager(constr).GetDriverLocation(DriverID);
                xmlSerializer.Serialize(myMemoryStream, loc);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns the job summaries between start and end in jobSummaries.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] GetJobsByDate(DateTime start, DateTime end, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return jobSummaries.Serialise(new JobManager(constr).Get(start, end), true);
            }
        }

        /// <summary>
        /// Despite its name, this returns the job summaries from GetStockInfo for the date range,
        /// in jobSummaries.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] GetStockInfo(DateTime start, DateTime end, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return jobSummaries.Serialise(new JobManager(constr).GetStockInfo(start, end), true);
            }
        }

        /// <summary>
        /// All eight filters go unchanged to JobManager.Get; from and to may be null.
        /// </summary>
        [WebMethod]
        public byte[] SearchJobs(DateTime start, DateTime end, string reference, string cref, string name, string postcode,
            DateTime? from, DateTime? to, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return jobSummaries.Serialise(new JobManager(constr).Get(start, end, reference, cref, name, postcode, from, to), true);
            }
        }

        [WebMethod]
        public byte[] GetStockBetweenDates(DateTime start, DateTime end, Guid clientid, int stc, Guid warehouseid, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                WarehouseManager wm = new WarehouseManager(constr);
                // stc is cast to StockCountType without a range check before it reaches the
                // warehouse query.
                TransportEntities.stockCountCollection stockCounts = wm.GetStockBetweenDates(start, end, clientid, (StockCountType)stc, warehouseid);
                XmlSerializer xmlSerializer = stockCountSerialiser;
                MemoryStream myMemoryStream = new MemoryStream();
                xmlSerializer.Serialize(myMemoryStream, stockCounts);
                return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
            }

        }

        /// <summary>
        /// Returns the transfers as a list in SerialiseList format, the counterpart of
        /// SaveTransfers.
        /// </summary>
        [WebMethod]
        public byte[] GetTransfers(string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                JobManager jm = new JobManager(constr);
                List<TransportEntities.transfer> transfers = jm.GetTransfers();
                return transfer.SerialiseList(transfers, true);
            }
        }

        [WebMethod]
        public void SaveLogin(byte[] blogin, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(login));
                // Expects GZip-compressed XML of a login, which is the format Login returns: it is
                // decompressed first, then read back with a serializer for login.
                MemoryStream myMemoryStream = new MemoryStream(GZipTest.GZipDecompress(blogin));
                login log = (login)xmlSerializer.Deserialize(myMemoryStream);
                LoginManager lm = new LoginManager(constr);
                lm.SaveLogin(log);
            }
        }

        /// <summary>
        /// Returns the stock items held at one warehouse location as GZip-compressed XML.
        /// </summary>
        [WebMethod]
        public byte[] GetWareHouseLocationItems(Guid locationID, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                WarehouseManager wm = new WarehouseManager(constr);
                stockItems items = wm.GetWareHouseLocationsItems(locationID);
                XmlSerializer xmlSerializer = stockItems.Serialiser;
                MemoryStream myMemoryStream = new MemoryStream();
                xmlSerializer.Serialize(myMemoryStream, items);
                return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
            }
        }

        [WebMethod]
        public DataSet GetCache(string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                // Returns the CacheData DataSet of a fresh LoginManager.
                return (new LoginManager(constr)).CacheData;

            }
        }

        [WebMethod]
        public byte[] GetWarehouseLocations(string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            // The locations of every warehouse.
            WarehouseManager wm = new WarehouseManager(constr);
            warehouseLocations locations = new warehouseLocations();
            // One manager is reused throughout: Load() lists the warehouses, and each Load(w.Id)
            // replaces CurrentWarehouse, whose Locations must be read before the next load. For
            // example, two warehouses with 3 and 5 locations give one list of 8.
            foreach (warehouse w in wm.Load())
            {
                wm.Load(w.Id);
                locations.AddRange(wm.CurrentWarehouse.Locations);
            }
            locationsSerialiser.Serialize(myMemoryStream, locations);
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns the contacts for ownerID as GZip-compressed XML written by the shared contacts
        /// serialiser.
        /// </summary>
        [WebMethod]
        public byte[] GetContacts(Guid ownerID, string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = contactsSerialiser;
                contacts contacts = new ContactManager(constr).GetContacts(ownerID);
                xmlSerializer.Serialize(myMemoryStream, contacts);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns the DataSet from DriverManager.LoadDriver unchanged.
        /// </summary>
        [WebMethod]
        public DataSet LoadDriver(Guid Id, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return new DriverManager(constr).LoadDriver(Id);
            }
        }
        [WebMethod]
        public byte[] LoadVehicle(Guid vehicleid, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return TransportEntities.vehicle.Serialise(new TransportProcesses.VehicleManager(constr).Load(vehicleid), true);
            }
        }

        /// <summary>
        /// Returns GZip-compressed XML of the login that LoginManager.Login gives for this username
        /// and password; SaveLogin accepts the same format.
        /// </summary>
        [WebMethod]
        public byte[] Login(string username, string password, string secKey) 
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(login));
                login l = new TransportProcesses.LoginManager(constr).Login(username, password);
                xmlSerializer.Serialize(myMemoryStream, l);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }


        /// <summary>
        /// Returns the routes for the given date in routes.Serialise format; SaveRoutes takes the
        /// same format back.
        /// </summary>
        [WebMethod]
        public byte[] GetRoutess(DateTime date, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                return routes.Serialise(new JobManager(constr).GetRoutes(date), true);
            }
        }

        [WebMethod]
        public void SaveRoutes(byte[] b, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                routes routes = routes.Deserialise(b, true);
                new JobManager(constr).SaveRoutes(routes);
            }
        }

        /// <summary>
        /// Makes the same Get(null) call as GetWebJobs, but returns GZip-compressed XML, so a
        /// client must decompress it before reading it.
        /// </summary>
        [WebMethod]
        public byte[] GetJobs(string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = jobSummaries.Serialiser; // knows jobLeg, the type of the summaries' legs
                jobSummaries jb = new JobManager(constr).Get(null);
                xmlSerializer.Serialize(myMemoryStream, jb);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns the history of one stock item as GZip-compressed XML written by
        /// stockItems.Serialiser.
        /// </summary>
        [WebMethod]
        public byte[] GetStockItemHistory(Guid itemid, string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = stockItems.Serialiser;
                WarehouseManager wm = new WarehouseManager(constr);
                stockItems items = wm.LoadStockItemHistory(itemid);
                xmlSerializer.Serialize(myMemoryStream, items);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns every vehicle from VehicleManager.GetVehicles in vehicles.Serialise format.
        /// </summary>
        [WebMethod]
        public byte[] GetVehicles(string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                vehicles vs = new VehicleManager(constr).GetVehicles();
                return vehicles.Serialise(vs, true);
            }
        }

        [WebMethod]
        public byte[] LoadWarehouse(Guid warehouseid, string secKey)
        {
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                WarehouseManager wm = new WarehouseManager(constr);
                // Load fills CurrentWarehouse, so the load has to come before it is read.
                wm.Load(warehouseid);
                return warehouse.Serialise(wm.CurrentWarehouse, true);
                
            }
        }

        /// <summary>
        /// Load with no arguments returns all warehouses, which are sent as GZip-compressed XML.
        /// </summary>
        [WebMethod]
        public byte[] LoadWarehouses(string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = TransportEntities.warehouses.Serialiser;
                warehouses warehouses = new WarehouseManager(constr).Load();
                xmlSerializer.Serialize(myMemoryStream, warehouses);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        [WebMethod]
        public byte[] GetLicences(string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = TransportEntities.licences.Serialiser; // knows licence: the plain licences serializer refused any licence
                // Returns the licences from LoginManager.GetLicences as GZip-compressed XML.
                licences licences = new LoginManager(constr).GetLicences();
                xmlSerializer.Serialize(myMemoryStream, licences);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }

        /// <summary>
        /// Returns all logins as GZip-compressed XML written by the shared logins serialiser.
        /// </summary>
        [WebMethod]
        public byte[] GetLogins(string secKey)
        {
            MemoryStream myMemoryStream = new MemoryStream();
            if (TransportEntities.cache.SecKey.Equals(secKey) == false)
                throw new Exception("Invalid Security Key");
            else
            {
                XmlSerializer xmlSerializer = loginsSerialiser;
                logins logins = new LoginManager(constr).LoadLogins();
                xmlSerializer.Serialize(myMemoryStream, logins);
            }
            return TransportEntities.GZipTest.GZipCompress(myMemoryStream.ToArray());
        }
    }
}
