/*
 * Integration tests that run JobManager against a real SQL database, using the connection string
 * from Db.Cached. Static fields insert the shared lookups and vehicle type once, writing them both
 * to the database and to the in-memory cache. NewJob builds a two-leg job and SavedJob stores it;
 * the tests then load, search, route and save it again. The job_reference counter in app_data is
 * read around each save to check when a new reference number is taken.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// JobManager against the database: jobs with their legs, charges, notes and stock, searches,
    /// routes, transfers and addresses. Each test makes its own rows with fresh ids, on a day of
    /// its own far ahead, so that tests do not see each other's jobs.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Static initialisers run once, on first use of the class, so these rows are shared by
        /// every test in it.
        /// </summary>
        static readonly string Cs = Db.Cached();
        static readonly Random Rnd = new Random();
        static readonly lookup ClientCharge = NewLookup(lookupTypes.Client_Charges, "CC");
        static readonly lookup DriverCost = NewLookup(lookupTypes.Driver_Costs, "DC");
        static readonly lookup Delivery = NewLookup(lookupTypes.Delivery_Service, "NEXT");
        static readonly vehicleType Van = NewVehicleType("Van");

        readonly JobManager jm = new JobManager(Cs);
        /// <summary>
        /// Rnd.Next(2000, 200000) puts each test's day between about 5 and 550 years ahead.
        /// </summary>
        readonly DateTime day = DateTime.Today.AddDays(Rnd.Next(2000, 200000));
        /// <summary>
        /// The tag is a six-digit string put into names, streets, postcodes and phone numbers, so
        /// searches match only this test's rows.
        /// </summary>
        readonly string tag = Rnd.Next(100000, 999999).ToString();

        /// <summary>
        /// nameValues alternates parameter name and value, so it needs an even length;
        /// ExecuteScalar returns the first column of the first row, or null when there is no row.
        /// </summary>
        static object Sql(string sql, params object[] nameValues)
        {
            using (var conn = new SqlConnection(Cs))
            using (var cmd = new SqlCommand(sql, conn))
            {
                for (int i = 0; i < nameValues.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        static lookup NewLookup(lookupTypes type, string code)
        {
            var l = new lookup(type) { Code = code };
            // The lookup's Name fills both the name and the description columns.
            Sql("INSERT INTO lookup (lookup_id, lookup_type_id, code, name, description) VALUES (@id, @type, @code, @name, @name)",
                "@id", l.Id, "@type", (int)type, "@code", code, "@name", l.Name);
            cache.Lookups.Add(l);
            return l;
        }

        static vehicleType NewVehicleType(string description)
        {
            var vt = new vehicleType { Id = Guid.NewGuid(), Description = description };
            Sql("INSERT INTO vehicle_type (vehicle_type_id, description) VALUES (@id, @d)", "@id", vt.Id, "@d", description);
            cache.VehicleTypes.Add(vt);
            return vt;
        }

        static person NewClient(string company)
        {
            var p = new person(PersonType.Client) { Id = Guid.NewGuid(), Company = company };
            Sql("INSERT INTO person (person_id, type, company, firstname, lastname) VALUES (@id, @type, @c, 'Ann', 'Lee')",
                "@id", p.Id, "@type", (int)PersonType.Client, "@c", company);
            return p;
        }

        static int Counter()
        {
            // app_value is read as text and parsed; if the row is missing, Sql returns null and
            // int.Parse throws.
            return int.Parse((string)Sql("SELECT app_value FROM app_data WHERE app_value_name = 'job_reference'"));
        }

        /// <summary>A job for client with two legs at 9:00 and 11:00 on day, each with a client
        /// charge and a driver cost, a note, and a collection of one item on the first leg.</summary>
        job NewJob(person client)
        {
            var j = new job { JobName = "Move " + tag, Client = client, VehicleType = Van, DeliveryService = Delivery };
            for (int i = 0; i < 2; i++)
            {
                jobLeg leg = j.AddNewLeg();
                // Legs fall at 9:00 and 11:00 on day, with distances 10 and 12, which gives the 22
                // checked after loading.
                leg.DateTime = day.AddHours(9 + 2 * i);
                leg.Distance = 10 + 2 * i;
                leg.Address.Street = string.Format("{0} Mill Lane {1}", i + 1, tag);
                leg.Address.Town = "Leeds";
                // Postcodes end in the leg index, LS+tag+0 and LS+tag+1, which the postcode
                // searches depend on.
                leg.Address.Postcode = "LS" + tag + i;
                leg.Address.PersonID = client.Id;
                // Both addresses carry the client's id, but only the first is in the address book.
                leg.Address.Addressbook = i == 0;
                leg.PhoneNumber = "0113 " + tag;
                // Client fares of 25.50 and 26.50 sum to 52, and driver pay of 12 on each leg sums
                // to 24.
                leg.Charges.Add(new charge(ClientCharge) { Cost = 25.50m + i, Description = "Fare", JobLegID = leg.Id, JobID = j.Id });
                leg.Charges.Add(new charge(DriverCost) { Cost = 12.00m, Description = "Pay", JobLegID = leg.Id, JobID = j.Id });
            }
            jobLeg first = (jobLeg)j.JobLegs[0];
            // The action and its item take the job, leg and action ids before saving, so they load
            // back under the first leg.
            var action = new stockAction { JobID = j.Id, JobLegID = first.Id, Action = StockActionType.Collection, Consignment = "C" + tag };
            action.Items.Add(new stockItem { ActionID = action.Id, Description = "Box", Weight = 2.5m, ClientNumber = "K" + tag });
            first.StockActions.Add(action);
            j.Notes.Add(new note(j) { NoteText = "Fragile" });
            return j;
        }

        job SavedJob(out person client)
        {
            client = NewClient("Acme " + tag);
            job j = NewJob(client);
            jm.Save(j);
            return j;
        }

        [Fact]
        public void SavedJobLoadsBackWithItsLegsChargesTotalsAndANewReference()
        {
            // Saving a new job takes exactly one number: if the counter reads 41, the reference is
            // the WEB JobPreFix value followed by 41 and the counter becomes 42.
            int before = Counter();
            person client;
            job j = SavedJob(out client);

            Assert.Equal(before + 1, Counter());
            job loaded = jm.Load(j.Id);
            Assert.Equal(cache.AppInfo.GetByValueName("JobPreFix", "WEB").AppValue + before, loaded.Ref);
            Assert.Equal("Move " + tag, loaded.JobName);
            Assert.Equal(client.Id, loaded.Client.Id);
            Assert.Equal(Van.Id, loaded.VehicleType.Id);
            Assert.Equal(Delivery.Id, loaded.DeliveryService.Id);
            Assert.Equal(new[] { "LS" + tag + "0", "LS" + tag + "1" },
                loaded.JobLegs.Cast<jobLeg>().Select(l => l.Address.Postcode).ToArray());
            Assert.Equal(j.JobLegs.Cast<jobLeg>().Select(l => l.Time), loaded.JobLegs.Cast<jobLeg>().Select(l => l.Time));
            Assert.Equal(22m, loaded.JobLegs.Distance);
            Assert.Equal(4, loaded.JobLegs.Charges.Count);
            Assert.Equal(52m, loaded.JobLegs.Charges.GetTotal(lookupTypes.Client_Charges));
            Assert.Equal(24m, loaded.JobLegs.Charges.GetTotal(lookupTypes.Driver_Costs));
            // The client total is also stored on the job row and must match the 52 summed from the
            // client charges.
            Assert.Equal(52m, (decimal)Sql("SELECT client_cost FROM job WHERE job_id = @id", "@id", j.Id));

            stockAction action = loaded.JobLegs.StockActions.Cast<stockAction>().Single();
            Assert.Equal("C" + tag, action.Consignment);
            stockItem item = action.Items.Cast<stockItem>().Single();
            Assert.Equal(2.5m, item.Weight);
            Assert.Equal("K" + tag, item.ClientNumber);
            Assert.Equal("Fragile", loaded.Notes.Cast<note>().Single().NoteText);
        }

        [Fact]
        public void SavingAgainKeepsTheReferenceAndReturnsTheUpdatedJob()
        {
            person client;
            job j = SavedJob(out client);
            // The counter is read after the first save, so only the second save is measured, and
            // an existing job must not take another number.
            int before = Counter();
            job loaded = jm.Load(j.Id);
            loaded.JobName = "Renamed " + tag;
            ((jobLeg)loaded.JobLegs[1]).Address.Postcode = "YO" + tag;

            job again = new job(jm.Save(loaded).Tables);  // as Save() rebuilds it

            Assert.Equal(before, Counter());
            Assert.Equal(loaded.Ref, again.Ref);
            Assert.Equal("Renamed " + tag, again.JobName);
            Assert.Equal("YO" + tag, ((jobLeg)again.JobLegs[1]).Address.Postcode);
            Assert.Equal(4, again.JobLegs.Charges.Count);
        }

        [Fact]
        public void JobWithoutALegIsRefusedAndTakesNoNumber()
        {
            int before = Counter();
            var j = new job { Client = NewClient("Empty " + tag) };

            // A job with no legs fails with MinLocationException, and neither a number nor a job
            // row may be written.
            Assert.Throws<MinLocationException>(() => jm.Save(j));
            Assert.Equal(before, Counter());
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT count(*) FROM job WHERE job_id = @id", "@id", j.Id)));
        }

        [Fact]
        public void JobIsFoundByDatesReferencePostcodeNamePhoneAndClient()
        {
            person client;
            job j = SavedJob(out client);
            string none = string.Empty;

            // This test's legs are the only ones on day, so the range from day to the next day
            // finds exactly this job.
            jobSummaries byDate = jm.Get(day, day.AddDays(1));
            Assert.Equal(new[] { j.Id }, byDate.Cast<jobSummary>().Select(s => s.Id).ToArray());
            Assert.Equal(2, byDate.ByID(j.Id).Legs.Count);
            // Here MinValue dates and empty strings are passed for the filters not under test.
            Assert.NotNull(jm.Get(DateTime.MinValue, DateTime.MinValue, j.Ref, none, none, none, null, null).ByID(j.Id));
            Assert.NotNull(jm.Get(DateTime.MinValue, DateTime.MinValue, none, none, none, "LS" + tag + "1", null, null).ByID(j.Id));
            // A postcode ending in 9 matches no leg, so the job must not be found.
            Assert.Null(jm.Get(DateTime.MinValue, DateTime.MinValue, none, none, none, "LS" + tag + "9", null, null).ByID(j.Id));
            Assert.NotNull(jm.Get(DateTime.MinValue, DateTime.MinValue, none, none, "Acme " + tag, none, null, null).ByID(j.Id));
            Assert.NotNull(jm.Get((int)j.JobState, false, "0113 " + tag).ByID(j.Id));
            // The same phone search with a null state and true as the second argument must not
            // find the job.
            Assert.Null(jm.Get(null, true, "0113 " + tag).ByID(j.Id));
            Assert.Equal(new[] { j.Id }, jm.GetClientJobs(client.Id, Guid.Empty).Cast<jobSummary>().Select(s => s.Id).ToArray());
            // The next day holds none of this test's legs.
            Assert.Empty(jm.Get(day.AddDays(1), day.AddDays(2)).Cast<jobSummary>());
        }

        [Fact]
        public void NoteSavedWithSaveNotesLoadsWithTheJob()
        {
            person client;
            job j = SavedJob(out client);
            // The notes are saved on their own through SaveNotes, apart from Save, and must still
            // load with the job.
            var n = new notes(j);
            n.Add(new note(j) { NoteText = "Call on arrival " + tag });

            jm.SaveNotes(n);

            Assert.Contains("Call on arrival " + tag, jm.Load(j.Id).Notes.Cast<note>().Select(x => x.NoteText));
        }

        [Fact]
        public void RoutesAreSavedAndReadBackByDate()
        {
            person client;
            job j = SavedJob(out client);
            var master = new route { Description = "North " + tag };
            // The daily route points to the master by id, starts at 8:00 on day and holds the
            // first leg; both routes share a description.
            var daily = new route { Description = "North " + tag, Master = master.Id, Start = day.AddHours(8) };
            jobLeg leg = (jobLeg)j.JobLegs[0];
            leg.RouteId = daily.Id;
            daily.Jobs.Add(leg);
            var rs = new routes();
            rs.List.Add(master);
            rs.List.Add(daily);

            jm.SaveRoutes(rs);

            routes loaded = jm.GetRoutes(day);
            Assert.NotNull(loaded.GetById(master.Id));
            // GetByDate resolves the master to its daily route for day, which must carry the one
            // leg.
            route r = loaded.GetByDate(loaded.GetById(master.Id), day);
            Assert.Equal(daily.Id, r.Id);
            Assert.Equal(new[] { leg.Id }, r.Jobs.Cast<jobLeg>().Select(l => l.Id).ToArray());
            // Asking for the next day must not return the daily route.
            Assert.Null(jm.GetRoutes(day.AddDays(1)).GetById(daily.Id));
        }

        [Fact]
        public void TransfersAreSavedAndReadBack()
        {
            var a = new address(AddressType.Business) { Name = "Airport " + tag, Street = "Terminal 1", Postcode = "M90" };
            // The charge type is owned by the address, identified by the address id and the
            // address type's name.
            var ct = new chargeType { OwnerId = a.Id, OwnerType = typeof(address).ToString(), Cost = 30m, Description = "Airport run" };
            var t = new transfer(a, new chargeTypes { ct });
            cache.AppInfo.GetByValueName("transfer" + tag, a.Id.ToString());

            jm.SaveTransfers(new List<transfer> { t });

            // GetTransfers returns every transfer, so the one for this address is picked out by
            // its id.
            transfer loaded = jm.GetTransfers().Single(x => x.AddressId == a.Id);
            Assert.Equal("Airport " + tag, loaded.Name);
            Assert.Equal(30m, loaded.ChargeTypes.Cast<chargeType>().Single().Cost);
            Assert.Equal("Airport run", jm.GetChargeTypes(a.Id).Cast<chargeType>().Single().Description);
        }

        [Fact]
        public void DriverLocationIsReadBackAndNullWhenUnknown()
        {
            Guid driver = Guid.NewGuid();
            // An unknown driver id gives null rather than a location.
            Assert.Null(jm.GetDriverLocation(driver));

            // SaveDriverLocation takes longitude first and then latitude, as the assertions below
            // show.
            new DriverManager(Cs).SaveDriverLocation(-1.55, 53.8, driver);

            location l = jm.GetDriverLocation(driver);
            Assert.Equal(53.8, l.Latitude);
            Assert.Equal(-1.55, l.Longitude);
        }

        [Fact]
        public void StockInfoAttachesActionsAndItemsToTheirJobs()
        {
            person client;
            job j = SavedJob(out client);
            jobLeg first = (jobLeg)j.JobLegs[0];

            jobSummaries found = jm.GetStockInfo(day, day.AddDays(1));

            // GetStockInfo must attach the saved collection and its item to the right job summary
            // and leg.
            stockAction action = found.ByID(j.Id).GetLegByID(first.Id).StockActions.Cast<stockAction>().Single();
            Assert.Equal("C" + tag, action.Consignment);
            Assert.Equal("Box", action.Items.Cast<stockItem>().Single().Description);
        }

        [Fact]
        public void AddressesAreFoundByStreetAndByPerson()
        {
            person client;
            job j = SavedJob(out client);
            address first = ((jobLeg)j.JobLegs[0]).Address;

            // Both streets contain "Mill Lane" and the tag, so the street search finds two; by
            // person, only the first address, the one in the address book, is expected.
            Assert.Equal(2, jm.GetAddresses("Mill Lane " + tag).Count);
            Assert.Equal(new[] { first.Id }, jm.GetAddresses(client.Id).Cast<address>().Select(a => a.Id).ToArray());
        }
    }
}
