/*
 * Drives the site's WebSiteServices.asmx over HTTP in the way the desktop and driver clients do.
 * Call builds a SOAP 1.1 envelope from alternating name/value arguments, posts it to Site.Root,
 * and returns the method's Result element or throws on a fault. Bytes turns a base64 Result into
 * bytes; the entities' Deserialise methods or Xml<T> turn those bytes into objects, and DataSetOf
 * reads DataSet answers. Each test saves entities through service methods, reads them back through
 * other methods and compares fields, with Fresh making names unique per run. The security key is
 * read once from the database and passed as secKey in every call except the refusal test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// WebSiteServices.asmx as the desktop and driver clients call it: SOAP 1.1 envelopes posted to the running site,
    /// byte[] arguments and answers being the gzipped XML of the entities' own Serialise/Deserialise.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Ns qualifies the method element, its arguments and the Response and Result elements;
        /// SoapNs qualifies Envelope, Body and Fault.
        /// </summary>
        static readonly XNamespace Ns = "http://tempuri.org/", SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// Read once, when the class is first used, from the application data through ConfigManager
        /// on a direct database connection rather than through the service.
        /// </summary>
        static readonly string Key = new ConfigManager(Db.ConnectionString).GetAppData(null, applicaionInfos.APP_KEY)
            .GetByValueName(applicaionInfos.APP_KEY, "").AppValue;

        /// <summary>Posts method(name1, value1, name2, value2, ...) and gives its Result element; a SOAP fault throws
        /// with its faultstring. A null value is left out (a null Nullable).</summary>
        static XElement Call(string method, params object[] args)
        {
            // Arguments alternate name then value, so an odd count makes args[i + 1] run past the
            // end.
            XElement call = new XElement(Ns + method);
            for (int i = 0; i < args.Length; i += 2)
            {
                object v = args[i + 1];
                // E.g. SearchJobs passes "from", null, so no element is written for that
                // parameter.
                if (v == null) continue;
                // byte[] goes as base64; DateTime goes in XML form without a zone offset, so the
                // server sees the same clock time; bool is written in lower case, because
                // bool.ToString gives "True". Guids, ints and strings use ToString, so callers
                // cast enums to int first.
                call.Add(new XElement(Ns + (string)args[i],
                    v is byte[] ? Convert.ToBase64String((byte[])v)
                    : v is DateTime ? XmlConvert.ToString((DateTime)v, XmlDateTimeSerializationMode.Unspecified)
                    : v is bool ? ((bool)v ? "true" : "false") : v.ToString()));
            }
            string envelope = new XDocument(new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XElement(SoapNs + "Body", call))).ToString();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(Site.Root), "WebSiteServices.asmx"));
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // SOAP 1.1 needs the quoted action URI, here the service namespace plus the method
            // name.
            request.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
            // 120000 ms, a two-minute limit for slow calls.
            request.Timeout = 120000;
            byte[] body = Encoding.UTF8.GetBytes(envelope);
            using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            string answer;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader r = new StreamReader(response.GetResponseStream())) answer = r.ReadToEnd();
            }
            catch (WebException e) when (e.Response != null)
            {
                using (StreamReader r = new StreamReader(e.Response.GetResponseStream())) answer = r.ReadToEnd();
            }
            XElement bodyOut = XDocument.Parse(answer).Root.Element(SoapNs + "Body");
            XElement fault = bodyOut.Element(SoapNs + "Fault");
            // The fault text is put in the message, which WrongKeyIsRefused checks.
            if (fault != null) throw new Exception(method + ": " + (string)fault.Element("faultstring"));
            // Result is null when the Response element has none; a missing Response throws a
            // NullReferenceException instead.
            return bodyOut.Element(Ns + method + "Response").Element(Ns + method + "Result");
        }

        static byte[] Bytes(string method, params object[] args)
        {
            XElement r = Call(method, args);
            // A missing or empty Result gives null rather than an empty array.
            return r == null || r.Value == "" ? null : Convert.FromBase64String(r.Value);
        }

        static T Xml<T>(byte[] b, params Type[] extra)
        {
            // Gunzips with GZipTest.GZipDecompress, then uses XmlSerializer; extra names the item
            // types the collection holds, e.g. typeof(login) for logins.
            return (T)new System.Xml.Serialization.XmlSerializer(typeof(T), extra).Deserialize(new MemoryStream(GZipTest.GZipDecompress(b)));
        }

        /// <summary>A DataSet answer (schema and diffgram) read as a client proxy reads it.</summary>
        static System.Data.DataSet DataSetOf(XElement result)
        {
            // Reading through IXmlSerializable takes the inline schema before the diffgram, so
            // columns come back typed; the (Guid) and (bool) casts on rows below rely on that.
            System.Data.DataSet ds = new System.Data.DataSet();
            ((System.Xml.Serialization.IXmlSerializable)ds).ReadXml(result.CreateReader());
            return ds;
        }

        /// <summary>
        /// Prefix plus ten lower-case hex digits from a new Guid.
        /// </summary>
        static string Fresh(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 10); }

        [Fact]
        public void WrongKeyIsRefused()
        {
            // The wrong key must produce a fault whose text names the invalid security key.
            Exception e = Assert.ThrowsAny<Exception>(() => Call("GetLicences", "secKey", "not-the-key"));
            Assert.Contains("Invalid Security Key", e.Message);
        }

        [Fact]
        public void UsersLoginsAndLicences()
        {
            user u = new user { Username = Fresh("svc"), Password = "secret1", Firstname = "Sam", Surname = "Service" };
            // The boolean answer arrives as the text "true".
            Assert.Equal("true", Call("SaveUser", "buser", user.Serialise(u, true), "secKey", Key).Value);
            user back = user.Deserialise(Bytes("GetUser", "username", u.Username, "secKey", Key), true);
            Assert.Equal(u.Id, back.Id);
            // GetUser returns the password as it was saved.
            Assert.Equal("secret1", back.Password);

            users us = new users();
            user u2 = new user { Username = Fresh("svc"), Password = "secret2" };
            us.Add(u2);
            Call("SaveUsers", "busers", users.Serialise(us, true), "secKey", Key);
            Assert.Equal(u2.Id, user.Deserialise(Bytes("GetUser", "username", u2.Username, "secKey", Key), true).Id);

            login l = login.Deserialise(Bytes("Login", "username", u.Username, "password", "secret1", "secKey", Key), true);
            Assert.Equal(u.Id, l.User.Id);
            Assert.Equal(u2.Id, login.Deserialise(Bytes("Login", "username", u2.Username, "password", "secret2", "secKey", Key), true).User.Id); // each login its own
            // A wrong password gives a null login.
            Assert.Null(login.Deserialise(Bytes("Login", "username", u.Username, "password", "wrong1", "secKey", Key), true));

            // A login for the reloaded user, with a fresh machine name so it can be picked out of
            // GetLogins.
            login l2 = new login(back) { Machinename = Fresh("pc"), MachineUsername = "driver" };
            Call("SaveLogin", "blogin", login.Serialise(l2, true), "secKey", Key);
            logins all = Xml<logins>(Bytes("GetLogins", "secKey", Key), typeof(login));
            Assert.Contains(all.Cast<login>(), x => x.Id == l2.Id && x.Machinename == l2.Machinename && x.User.Id == u.Id);
            Assert.Contains(all.Cast<login>(), x => x.Id == l.Id);
            // The test database is expected to hold no licences.
            Assert.Empty(licences.Deserialise(Bytes("GetLicences", "secKey", Key), true));
        }

        [Fact]
        public void LookupsAndSettings()
        {
            lookups ls = new lookups();
            lookup l = new lookup(lookupTypes.Stock_Types) { Name = Fresh("Pallet"), Description = "A pallet", Code = "PAL" };
            // The item points at its lookup through LookupId, which is how it appears under that
            // lookup in the cache tables.
            l.Items.Add(new lookupItem { Description = "Euro pallet", LookupId = l.Id });
            ls.Add(l);
            Assert.Equal("true", Call("SaveLookups", "blookups", lookups.Serialise(ls, true), "secKey", Key).Value);
            // The lookup type is sent as its int value, and only lookups of that type come back,
            // as the next assert checks.
            lookups back = lookups.Deserialise(Bytes("GetLookups", "secKey", Key, "lookupType", (int)lookupTypes.Stock_Types), true);
            Assert.Contains(back.Cast<lookup>(), x => x.Id == l.Id && x.Name == l.Name && x.Type == lookupTypes.Stock_Types);
            Assert.DoesNotContain(lookups.Deserialise(Bytes("GetLookups", "secKey", Key, "lookupType", (int)lookupTypes.Driver_Costs), true)
                .Cast<lookup>(), x => x.Id == l.Id);

            vehicleTypes vts = new vehicleTypes();
            vehicleType vt = new vehicleType { Description = Fresh("Van"), Capacity = 3.5m, MaxPassengers = 2 };
            vts.Add(vt);
            Call("SaveVehicleTypes", "bData", vehicleTypes.Serialise(vts, true), "secKey", Key);

            applicaionInfos infos = new applicaionInfos();
            applicationInfo info = new applicationInfo { AppValueName = Fresh("svc_setting"), AppValue = "42" };
            infos.Add(info);
            // Unlike the other collections, applicaionInfos serialises through an instance method.
            Call("SaveAppInfo", "bAppInfo", infos.Serialise(true), "secKey", Key);

            // GetCache answers with a DataSet whose tables are read by position: 4 holds app
            // values, 8 lookups, 11 vehicle types and 13 lookup items, judged by the columns
            // checked. Reordering the tables on the server breaks these asserts.
            System.Data.DataSet cacheData = DataSetOf(Call("GetCache", "secKey", Key));
            Assert.Contains(cacheData.Tables[4].Rows.Cast<System.Data.DataRow>(), r => (string)r["app_value_name"] == info.AppValueName && (string)r["app_value"] == "42");
            Assert.Contains(cacheData.Tables[8].Rows.Cast<System.Data.DataRow>(), r => (Guid)r["lookup_id"] == l.Id);
            Assert.Contains(cacheData.Tables[13].Rows.Cast<System.Data.DataRow>(), r => (Guid)r["lookup_id"] == l.Id && (string)r["description"] == "Euro pallet");
            Assert.Contains(cacheData.Tables[11].Rows.Cast<System.Data.DataRow>(), r => (Guid)r["vehicle_type_id"] == vt.Id && (string)r["description"] == vt.Description);

            // Delete marks the entities, and saving the same collections again sends that mark to
            // the server.
            l.Delete(); // put the shared lists back
            Call("SaveLookups", "blookups", lookups.Serialise(ls, true), "secKey", Key);
            vt.Delete();
            Call("SaveVehicleTypes", "bData", vehicleTypes.Serialise(vts, true), "secKey", Key);
            cacheData = DataSetOf(Call("GetCache", "secKey", Key));
            // Single requires the vehicle type row to remain after deletion, with its deleted flag
            // set.
            Assert.True((bool)cacheData.Tables[11].Rows.Cast<System.Data.DataRow>().Single(r => (Guid)r["vehicle_type_id"] == vt.Id)["deleted"]);
            Assert.True(lookups.Deserialise(Bytes("GetLookups", "secKey", Key, "lookupType", (int)lookupTypes.Stock_Types), true).Cast<lookup>().Single(x => x.Id == l.Id).Deleted);
        }

        [Fact]
        public void ClientContactsBillsAndChargeTypes()
        {
            // Phone, address and charge type point back at the client through PersonID or OwnerId.
            client c = new client { Firstname = "Carla", Surname = "Client", Company = Fresh("Co"), Email = "carla@example.com" };
            c.Phones.Add(new phone { Number = "0123456", PhoneType = PhoneType.Business, PersonID = c.Id });
            c.Addresses.Add(new address { Street = "1 High St", Town = "Leeds", Postcode = "LS1 1AA", PersonID = c.Id });
            c.ChargeTypes.Add(new chargeType { Description = "Per pallet", Cost = 12.5m, OwnerId = c.Id });
            contacts cs = new contacts();
            contact k = new contact(PersonType.Contact) { Firstname = "Ken", Surname = "Contact", ContactOwner = c.Id };
            k.Addresses.Add(new address { Street = "2 Low St", Town = "York", Postcode = "YO1 1AA", PersonID = k.Id });
            cs.Add(k);
            // The client and its contacts go as two separate gzipped arguments in one call.
            Call("SaveClient", "bClient", client.Serialise(c, true), "bContacts", contacts.Serialise(cs, true), "secKey", Key);

            client back = client.Deserialise(Bytes("LoadClient", "Id", c.Id, "secKey", Key), true);
            Assert.Equal(c.Company, back.Company);
            Assert.Equal("0123456", back.Phones.Cast<phone>().Single().Number);
            Assert.Equal("LS1 1AA", back.Addresses.Cast<address>().Single().Postcode);
            // LoadPerson with the client's Id gives the person part of the client.
            Assert.Equal("Carla", person.Deserialise(Bytes("LoadPerson", "Id", c.Id, "secKey", Key), true).Firstname);
            Assert.Contains(people.Deserialise(Bytes("GetPeople", "findType", (int)FindType.Client, "secKey", Key), true).Cast<person>(), x => x.Id == c.Id);
            contacts ks = contacts.Deserialise(Bytes("GetContacts", "ownerID", c.Id, "secKey", Key), true);
            Assert.Equal("Ken", ks.Cast<person>().Single(x => x.Id == k.Id).Firstname);
            // Single: the client has exactly one charge type, looked up by its owner Id.
            Assert.Equal(12.5m, chargeTypes.Deserialise(Bytes("GetChargeTypes", "id", c.Id, "secKey", Key), true).Cast<chargeType>().Single().Cost);

            bills bs = new bills();
            bill b = new bill(c) { Amount = 30m };
            bs.Add(b);
            charges chs = new charges();
            // The charge is tied to the bill by BillID.
            chs.Add(new charge(new lookup(lookupTypes.Client_Payments_and_Credit)) { Description = "Delivery", Cost = 30m, PersonID = c.Id, BillID = b.Id });
            // The bill type is sent as the PersonType int, and the answer holds the saved bills.
            bills saved = bills.Deserialise(Bytes("SaveBills", "bSavebills", bills.Serialise(bs, true), "bSavecharges", charges.Serialise(chs, true),
                "type", (int)PersonType.Client, "secKey", Key), true);
            Assert.Contains(saved.Cast<bill>(), x => x.Id == b.Id && x.Amount == 30m);
        }

        [Fact]
        public void JobFoundByDateAndSearchThenStateChanged()
        {
            // A random day within 3000 days of a fixed start, so date-range queries seldom meet
            // jobs from other runs.
            DateTime day = new DateTime(2040, 1, 1).AddDays(new Random().Next(3000));
            job j = new job { CRef = Fresh("cr"), JobName = Fresh("Move") };
            jobLeg from = j.AddNewLeg(), to = j.AddNewLeg();
            from.Address = new address { Street = "1 Quay", Town = "Hull", Postcode = "HU1 1AA" };
            // The legs fall at 9:00 and 13:00 on that day, inside the one-day window queried
            // below.
            from.DateTime = day.AddHours(9);
            to.Address = new address { Street = "9 Mill", Town = "Bath", Postcode = "BA1 9ZZ" };
            to.DateTime = day.AddHours(13);
            // SaveWebJob answers with the saved job, which keeps the client's Id and gains a Ref.
            job saved = job.Deserialise(Bytes("SaveWebJob", "webjob", job.Serialise(j, true), "secKey", Key), true);
            Assert.Equal(j.Id, saved.Id);
            Assert.False(string.IsNullOrEmpty(saved.Ref));

            job back = job.Deserialise(Bytes("GetWebJob", "id", j.Id, "secKey", Key), true);
            Assert.Equal(j.CRef, back.CRef);
            // Ordered by Order, the legs come back in the order AddNewLeg created them.
            Assert.Equal(new[] { "HU1 1AA", "BA1 9ZZ" }, back.JobLegs.Cast<jobLeg>().OrderBy(l => l.Order).Select(l => l.Address.Postcode));

            jobSummaries byDate = jobSummaries.Deserialise(Bytes("GetJobsByDate", "start", day, "end", day.AddDays(1), "secKey", Key), true);
            Assert.Contains(byDate.Cast<jobSummary>(), x => x.Id == j.Id);
            // The following day's window must not include the job.
            Assert.DoesNotContain(jobSummaries.Deserialise(Bytes("GetJobsByDate", "start", day.AddDays(1), "end", day.AddDays(2), "secKey", Key), true)
                .Cast<jobSummary>(), x => x.Id == j.Id);
            // MinValue dates and empty strings are sent for filters the test leaves unused, and
            // from/to are omitted; the client reference and delivery postcode must narrow the
            // result to this job.
            jobSummaries found = jobSummaries.Deserialise(Bytes("SearchJobs", "start", DateTime.MinValue, "end", DateTime.MinValue, "reference", "",
                "cref", j.CRef, "name", "", "postcode", "BA1 9ZZ", "from", null, "to", null, "secKey", Key), true);
            Assert.Equal(j.Id, found.Cast<jobSummary>().Single().Id);
            Assert.Contains(jobSummaries.Deserialise(Bytes("GetStockInfo", "start", day, "end", day.AddDays(1), "secKey", Key), true).Cast<jobSummary>(), x => x.Id == j.Id);

            Call("SetJobState", "Id", j.Id, "jobstate", (int)JobState.Accepted, "secKey", Key);
            // SetCompleted marks the delivery leg done at 14:00, which comes back as
            // DriverCompleted.
            Call("SetCompleted", "JobLegID", to.Id, "dt", day.AddHours(14), "secKey", Key);
            back = job.Deserialise(Bytes("GetWebJob", "id", j.Id, "secKey", Key), true);
            Assert.Equal(JobState.Accepted, back.JobState);
            // The exact match shows the unzoned DateTime round trip keeps the clock time.
            Assert.Equal(day.AddHours(14), back.JobLegs.Cast<jobLeg>().Single(l => l.Id == to.Id).DriverCompleted);
            // GetWebJobs filters by the job state sent as an int.
            Assert.Contains(jobSummaries.Deserialise(Bytes("GetWebJobs", "secKey", Key, "jobType", (int)JobState.Accepted), true).Cast<jobSummary>(), x => x.Id == j.Id);
            Assert.Contains(jobSummaries.Deserialise(Bytes("GetJobs", "secKey", Key), true).Cast<jobSummary>(), x => x.Id == j.Id);

            routes rs = new routes();
            route r = new route { Description = Fresh("Round"), Start = day };
            // The leg records its route Id, and the route also holds the leg in Jobs.
            from.RouteId = r.Id;
            r.Jobs.Add(from);
            rs.List.Add(r);
            Call("SaveRoutes", "b", routes.Serialise(rs, true), "secKey", Key);
            // Routes for the day are fetched and this one picked out by Id.
            route rb = routes.Deserialise(Bytes("GetRoutess", "date", day, "secKey", Key), true).GetById(r.Id);
            Assert.Equal(r.Description, rb.Description);
            Assert.Equal(from.Id, rb.Jobs.Cast<jobLeg>().Single().Id);
        }

        [Fact]
        public void DriverWithVehicleLocationAndPod()
        {
            vehicle v = new vehicle { Registration = Fresh("R"), Number = "7", Notes = "Long wheelbase" };
            Call("SaveVehicle", "bvehicle", vehicle.Serialise(v, true), "secKey", Key);
            // XML element names are case sensitive, so "vehicleId" here and "vehicleid" below must
            // each match that method's parameter name.
            Assert.Equal(v.Registration, vehicle.Deserialise(Bytes("GetVehicle", "vehicleId", v.Id, "secKey", Key), true).Registration);
            Assert.Equal("Long wheelbase", vehicle.Deserialise(Bytes("LoadVehicle", "vehicleid", v.Id, "secKey", Key), true).Notes);
            Assert.Contains(vehicles.Deserialise(Bytes("GetVehicles", "secKey", Key), true).Cast<vehicle>(), x => x.Id == v.Id);

            driver d = new driver { Firstname = "Dan", Surname = Fresh("Driver"), DefaultVehicle = v };
            d.Addresses.Add(new address { Street = "3 Depot Rd", Town = "Derby", Postcode = "DE1 3AA", PersonID = d.Id });
            // SaveDriver answers with a DataSet; a driver built from its tables must have the same
            // Id.
            Assert.Equal(d.Id, new driver(DataSetOf(Call("SaveDriver", "bDriver", driver.Serialise(d, true), "secKey", Key)).Tables).Id);
            // The loaded driver carries its default vehicle and address.
            driver back = new driver(DataSetOf(Call("LoadDriver", "Id", d.Id, "secKey", Key)).Tables);
            Assert.Equal(d.Surname, back.Surname);
            Assert.Equal(v.Id, back.DefaultVehicle.Id);
            Assert.Equal("DE1 3AA", back.Addresses.Cast<address>().Single().Postcode);

            // GetDriverLocation must return this driver's saved coordinates.
            Call("SaveLocation", "bLocation", location.Serialise(new location { PersonID = d.Id, Longitude = -1.47, Latitude = 52.92 }, true), "secKey", Key);
            location at = location.Deserialise(Bytes("GetDriverLocation", "DriverID", d.Id, "secKey", Key), true);
            Assert.Equal(52.92, at.Latitude);
            Assert.Equal(-1.47, at.Longitude);

            // A single-leg job is saved only to give the POD a leg to belong to; the answer is
            // ignored.
            job j = new job { CRef = Fresh("pod") };
            jobLeg leg = j.AddNewLeg();
            leg.Address = new address { Street = "4 Dock", Town = "Hull", Postcode = "HU2 4AA" };
            Bytes("SaveWebJob", "webjob", job.Serialise(j, true), "secKey", Key);
            // OwnerID and OwnerType Jobleg attach the POD to that leg, so it comes back in the
            // leg's PODs.
            pod p = new pod { PODName = "Signed by Pat", PODNumber = "P1", OwnerID = leg.Id, OwnerType = PODOwnerType.Jobleg, PodType = PODType.PDA,
                PODTime = new DateTime(2030, 5, 6, 7, 8, 0), PODImage = new byte[] { 1, 2, 3, 4 }, Filename = "pod.jpg" };
            Call("SavePOD", "bPOD", pod.Serialise(p, true), "secKey", Key);
            pod pb = job.Deserialise(Bytes("GetWebJob", "id", j.Id, "secKey", Key), true).JobLegs.Cast<jobLeg>().Single().PODs.Single();
            Assert.Equal(p.Id, pb.Id);
            Assert.Equal("Signed by Pat", pb.PODName);
            // The image bytes must survive the round trip unchanged.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, pb.PODImage);
        }

        [Fact]
        public void StockItemsWithHistoryAndWarehouse()
        {
            // The warehouse is written through WarehouseManager against the database, and the
            // service reads it back below.
            WarehouseManager wm = new WarehouseManager(Db.Cached());
            wm.NewWarehouse();
            warehouse w = wm.CurrentWarehouse;
            w.Description = Fresh("Depot");
            w.Address = new address { Street = "5 Yard", Town = "Leeds", Postcode = "LS9 5AA" };
            warehouseLocation bay = new warehouseLocation(w) { Description = "Bay 1", WarehouseID = w.Id };
            w.Locations.Add(bay);
            wm.Save();

            string clientNumber = Fresh("C");
            Guid owner = Guid.NewGuid(), collection = Guid.NewGuid(), delivery = Guid.NewGuid();
            DateTime day = new DateTime(2035, 6, 1);
            stockItems items = new stockItems();
            // Two crates with the same client number, item numbers "-0" and "-1", both collected
            // into the bay on the same day.
            for (int i = 0; i < 2; i++)
                items.Add(new stockItem { ItemNumber = clientNumber + "-" + i, ClientNumber = clientNumber, Description = "Crate", OwnerId = owner,
                    LocatiobID = bay.Id, SaveLocation = true, Action = StockActionType.Collection, ActionID = collection, HistoryID = Guid.NewGuid(), Date = day });
            stockActions actions = new stockActions();
            actions.Add(new stockAction { Action = StockActionType.Collection, Consignment = clientNumber });
            // The collection action is saved with the client number as its consignment before the
            // stock that refers to it.
            Assert.Equal("true", Call("SaveActions", "bActions", stockActions.Serialise(actions, true), "secKey", Key).Value);
            Call("SaveStock", "bStock", stockItems.Serialise(items, true), "secKey", Key);
            // The first crate is saved again as a delivery two days later, with a new HistoryID,
            // which should add a second history entry.
            stockItem moved = (stockItem)items[0];
            moved.Action = StockActionType.Delivery;
            moved.ActionID = delivery;
            moved.HistoryID = Guid.NewGuid();
            moved.Date = day.AddDays(2);
            stockItems one = new stockItems();
            one.Add(moved);
            Call("SaveStock", "bStock", stockItems.Serialise(one, true), "secKey", Key);

            // Guid.Empty and "" go in the filters left unused, leaving warehouse and client number
            // to select the items.
            stockItems found = stockItems.Deserialise(Bytes("GetStockItems", "heldby", Guid.Empty, "stocktype", Guid.Empty, "locationid", Guid.Empty,
                "warehouseid", w.Id, "itemNumber", "", "clientnum", clientNumber, "ownerid", Guid.Empty, "secKey", Key), true);
            // Both items appear once each, even though the first was saved twice.
            Assert.Equal(new[] { clientNumber + "-0", clientNumber + "-1" }, found.Cast<stockItem>().Select(x => x.ItemNumber).OrderBy(x => x));
            Assert.Equal(2, stockItems.Deserialise(Bytes("GetWareHouseLocationItems", "locationID", bay.Id, "secKey", Key), true).Count);
            // LoadCustomerNumbers answers with one child element per number.
            Assert.Contains(clientNumber, Call("LoadCustomerNumbers", "secKey", Key).Elements().Select(e => e.Value));
            stockItems history = stockItems.Deserialise(Bytes("GetStockItemHistory", "itemid", moved.Id, "secKey", Key), true);
            // The history lists the collection before the delivery.
            Assert.Equal(new[] { StockActionType.Collection, StockActionType.Delivery }, history.Cast<stockItem>().Select(x => x.Action).ToArray());
            // The window from day+1 to day+3 covers the delivery on day+2; counts are grouped by
            // client number, which ends up in each count's Description.
            stockCountCollection counts = Xml<stockCountCollection>(Bytes("GetStockBetweenDates", "start", day.AddDays(1), "end", day.AddDays(3),
                "clientid", owner, "stc", (int)StockCountType.client_number, "warehouseid", Guid.Empty, "secKey", Key), typeof(stockCount), typeof(stockItems), typeof(stockItem));
            Assert.Contains(counts.Cast<stockCount>(), c => c.Description == clientNumber);

            warehouse wb = warehouse.Deserialise(Bytes("LoadWarehouse", "warehouseid", w.Id, "secKey", Key), true);
            Assert.Equal(w.Description, wb.Description);
            Assert.Equal("Bay 1", wb.Locations.Cast<warehouseLocation>().Single().Description);
            // The warehouse list and location list are read with XmlSerializer, naming their item
            // types.
            Assert.Contains(Xml<warehouses>(Bytes("LoadWarehouses", "secKey", Key), typeof(warehouse)).Cast<warehouse>(), x => x.Id == w.Id);
            Assert.Contains(Xml<warehouseLocations>(Bytes("GetWarehouseLocations", "secKey", Key), typeof(warehouseLocation)).Cast<warehouseLocation>(), x => x.Id == bay.Id);
        }
    }
}
