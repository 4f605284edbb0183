/*
 * Unit tests for entity rules. They check how change tracking builds the audit text and moves
 * SavedState, and how a job's leg list renumbers legs and guards deletes. They also check that
 * charge lists total and filter by type, and that copies, XML output, gzip serialisation and
 * cached serialisers keep their values. Helpers build one-row DataTables and typed charges, so
 * entities can be loaded through their row constructors. The connection string test changes the
 * shared cache and puts it back in a finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TransportEntities;
using Xunit;

namespace TransportTests
{
    public class EntityRulesTests
    {
        /// <summary>
        /// Gives the tests a way to call the entity's updated method through Change, which returns
        /// its result: false when old and new values are equal, true otherwise.
        /// </summary>
        private class Probe : entity
        {
            public bool Change(string attribute, object oldval, object newval)
            {
                return updated(attribute, oldval, newval);
            }
        }

        /// <summary>A table of one row; each column takes its value's type (text for DBNull).</summary>
        private static DataRow Row(string[] columns, params object[] values)
        {
            DataTable t = new DataTable();
            // Columns and values pair by index, so values needs at least as many items as columns.
            for (int i = 0; i < columns.Length; i++)
                t.Columns.Add(columns[i], values[i] == DBNull.Value ? typeof(string) : values[i].GetType());
            // Rows.Add returns the new row, and callers reach its table through the Table
            // property.
            return t.Rows.Add(values);
        }

        /// <summary>
        /// Builds a charge whose type lookup holds the given lookupTypes value; the bill id and
        /// Deleted flag are what GetBillTotal filters on.
        /// </summary>
        private static charge Charge(lookupTypes type, decimal cost, Guid bill, bool deleted = false)
        {
            charge c = new charge(new lookup(type));
            c.Cost = cost;
            c.BillID = bill;
            c.Deleted = deleted;
            return c;
        }

        [Fact]
        public void Audit_KeepsFirstOldValueAndLatestNewValue()
        {
            Probe p = new Probe();

            // Two changes to one attribute fold into one entry: 1 to 2 and then 2 to 3 reads as 1
            // to 3.
            p.Change("cost", 1, 2);
            p.Change("cost", 2, 3);

            Assert.Equal("cost changed from 1 to 3", p.GetAudit());
        }

        [Fact]
        public void Audit_ChangingBackToFirstValue_DropsTheEntry()
        {
            Probe p = new Probe();

            // Going back to the first old value leaves no net change, so the entry is removed and
            // the audit is empty.
            p.Change("cost", 1, 2);
            p.Change("cost", 2, 1);

            Assert.Equal(string.Empty, p.GetAudit());
        }

        [Fact]
        public void Audit_NullFirstValueChangedTwice_KeepsOneEntry()
        {
            Probe p = new Probe();

            // A null first value is written as nothing, which gives the two spaces between "from"
            // and "to" in the expected text.
            p.Change("name", null, "a");
            p.Change("name", "a", "b");

            Assert.Equal("name changed from  to b", p.GetAudit());
        }

        [Fact]
        public void TypeChange_MarksLoadedPhoneAndWarehouseDirty()
        {
            // Both start Clean, as a loaded entity would, so the type setters alone must move them
            // to Dirty.
            phone ph = new phone(PhoneType.Home) { SavedState = EntitySavedState.Clean };
            warehouse w = new warehouse { SavedState = EntitySavedState.Clean };

            ph.PhoneType = PhoneType.Mobile;
            w.WarehouseType = WarehouseType.Box;

            Assert.Equal(EntitySavedState.Dirty, ph.SavedState);
            Assert.Equal(EntitySavedState.Dirty, w.SavedState);
        }

        /// <summary>
        /// A New entity stays New after a real change while a Clean one becomes Dirty; in both
        /// cases a change from 5 to 5 is no change and writes no audit.
        /// </summary>
        [Theory]
        [InlineData(EntitySavedState.New, EntitySavedState.New)]
        [InlineData(EntitySavedState.Clean, EntitySavedState.Dirty)]
        public void Update_ChangesStateOnlyWhenValueDiffers(EntitySavedState start, EntitySavedState after)
        {
            Probe p = new Probe { SavedState = start };

            Assert.False(p.Change("cost", 5, 5));
            Assert.Equal(start, p.SavedState);
            Assert.Equal(string.Empty, p.GetAudit());

            Assert.True(p.Change("cost", 5, 6));
            Assert.Equal(after, p.SavedState);
            // Saved is false after a real change from either starting state.
            Assert.False(p.Saved);
        }

        [Fact]
        public void DeleteLeg_FlagsItAndMovesLaterLegsUpOne()
        {
            job j = new job();
            // The expected Orders below show legs numbered from 1, so these four start as 1 to 4.
            jobLeg[] legs = Enumerable.Range(0, 4).Select(i => j.JobLegs.AddNewLeg(j)).ToArray();

            // A leg with an id is only flagged Deleted and stays in the list; the legs after it
            // move from 3 and 4 to 2 and 3, and InUseCount leaves out the flagged leg.
            j.JobLegs.Delete(legs[1]);

            Assert.True(legs[1].Deleted);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { legs[0], legs[2], legs[3] }.Select(l => l.Order));
            Assert.Equal(3, j.JobLegs.InUseCount);
        }

        [Fact]
        public void DeleteNeverSavedLeg_RemovesItAndMovesLaterLegsUpOne()
        {
            job j = new job();
            jobLeg[] legs = Enumerable.Range(0, 3).Select(i => j.JobLegs.AddNewLeg(j)).ToArray();
            // An empty Id marks a leg that was never saved, and Delete removes such a leg from the
            // list instead of flagging it.
            legs[0].Id = Guid.Empty;

            j.JobLegs.Delete(legs[0]);

            Assert.Equal(new[] { legs[1], legs[2] }, j.JobLegs.Cast<jobLeg>());
            Assert.Equal(new[] { 1, 2 }, new[] { legs[1].Order, legs[2].Order });
        }

        [Fact]
        public void MoveDown_LastLegAfterADeletedOne_IsOutOfRange()
        {
            job j = new job();
            jobLeg[] legs = Enumerable.Range(0, 3).Select(i => j.JobLegs.AddNewLeg(j)).ToArray();
            // The flagged third leg does not count as a place to move to, so MoveDown(2) throws a
            // plain Exception with this message.
            j.JobLegs.Delete(legs[2]);

            Assert.Equal("Cannot move job leg, out of range.", Assert.Throws<Exception>(() => j.JobLegs.MoveDown(2)).Message);
        }

        [Fact]
        public void DeleteLeg_WithPaidCharge_IsRefused()
        {
            job j = new job();
            jobLeg leg = j.JobLegs.AddNewLeg(j);
            charge paid = Charge(lookupTypes.Client_Charges, 10m, Guid.NewGuid());
            // A non-empty BillID makes this charge paid here, and JobLegID ties it to the leg;
            // Delete must throw and leave both the leg and the charge unflagged.
            paid.JobLegID = leg.Id;
            leg.Charges.Add(paid);

            Assert.ThrowsAny<Exception>(() => j.JobLegs.Delete(leg));
            Assert.False(leg.Deleted);
            Assert.False(paid.Deleted);
        }

        /// <summary>
        /// The mode picks which pair of lookup types counts as costs and as deductions.
        /// </summary>
        [Theory]
        [InlineData(BillingMode.Client, lookupTypes.Client_Charges, lookupTypes.Client_Payments_and_Credit)]
        [InlineData(BillingMode.Driver, lookupTypes.Driver_Costs, lookupTypes.Driver_Deductions)]
        public void BillTotal_IsChargesLessDeductionsOfThatBillOnly(BillingMode mode, lookupTypes cost, lookupTypes deduction)
        {
            Guid bill = Guid.NewGuid();
            charges cs = new charges();
            cs.Add(Charge(cost, 100m, bill));
            cs.Add(Charge(cost, 20m, bill));
            cs.Add(Charge(deduction, 30m, bill));
            cs.Add(Charge(cost, 500m, bill, deleted: true));
            cs.Add(Charge(cost, 700m, Guid.NewGuid()));
            cs.Add(Charge(lookupTypes.Vehicle_Costs, 900m, bill));

            // Only live charges on this bill count: 100 plus 20, less the 30 deduction, gives 90.
            // The deleted 500, the 700 on another bill and the 900 vehicle cost, which belongs to
            // neither mode, are left out.
            Assert.Equal(90m, cs.GetBillTotal(bill, mode));
        }

        [Fact]
        public void TypeValues_CombinedFlags_MatchEachNamedType()
        {
            charges cs = new charges();
            charge driver = Charge(lookupTypes.Driver_Costs, 1m, Guid.Empty);
            charge client = Charge(lookupTypes.Client_Charges, 2m, Guid.Empty);
            cs.Add(driver);
            cs.Add(client);
            cs.Add(Charge(lookupTypes.Vehicle_Costs, 4m, Guid.Empty));

            // The lookupTypes values combine as flags, so one call matches both named types; the
            // vehicle cost matches neither, and the result keeps insertion order.
            charges found = cs.GetTypeValues(lookupTypes.Driver_Costs | lookupTypes.Client_Charges);

            Assert.Equal(new[] { driver, client }, found.Cast<charge>());
        }

        [Fact]
        public void Charges_GzipSerialiseRoundTrip_KeepsCharges()
        {
            charges cs = new charges();
            cs.Add(Charge(lookupTypes.Client_Charges, 12.5m, Guid.NewGuid()));
            cs.Add(Charge(lookupTypes.Driver_Deductions, 3m, Guid.Empty));

            // Passing true compresses, and Deserialise must be given the same flag.
            byte[] zipped = charges.Serialise(cs, true);
            charges back = charges.Deserialise(zipped, true);

            // The first two bytes are the gzip magic number, which shows the output really is
            // compressed.
            Assert.Equal(new byte[] { 0x1f, 0x8b }, zipped.Take(2));
            // The comparison uses tuples of id, cost, bill and type value rather than object
            // identity.
            Assert.Equal(
                cs.Cast<charge>().Select(c => Tuple.Create(c.ChargeID, c.Cost, c.BillID, c.Type.Type)),
                back.Cast<charge>().Select(c => Tuple.Create(c.ChargeID, c.Cost, c.BillID, c.Type.Type)));
        }

        [Fact]
        public void Licence_EmptyOrUnreadableKey_IsRefused()
        {
            DataTable t = new DataTable();
            t.Columns.Add("licence_data", typeof(string));
            DataRow row = t.Rows.Add("not a licence");

            // An empty key string and a row whose licence_data cannot be read must both throw; any
            // exception type passes.
            Assert.ThrowsAny<Exception>(() => new licence(string.Empty));
            Assert.ThrowsAny<Exception>(() => new licence(row));
        }

        [Fact]
        public void Copies_CarryEveryField()
        {
            person p = new person { Firstname = "Ann", Surname = "Smith" };
            // A user built from a person takes its names and Id, and the person's own fields stay
            // as they were.
            user fromPerson = new user(p);
            Assert.Equal(new[] { "Ann", "Smith", "Ann" }, new[] { fromPerson.Firstname, fromPerson.Surname, p.Firstname });
            Assert.Equal(p.Id, fromPerson.Id);
            Assert.Equal("@", fromPerson.MsgAddress);

            user u = new user { Username = "annuser", Firstname = "Ann" };
            user copy = u.Copy();
            Assert.Equal(new[] { "annuser", "Ann" }, new[] { copy.Username, copy.Firstname });

            account a = new account();
            Assert.Equal(a.Id, a.Copy().Id);

            charge c = new charge { VehicletypeID = Guid.NewGuid() };
            Assert.Equal(c.VehicletypeID, c.Copy().VehicletypeID);

            stockItem changed = new stockItem { SpecialInstructions = "Fragile", MasterPartId = Guid.NewGuid(), OwnerId = Guid.NewGuid() };
            stockItem item = new stockItem();
            // This Copy overload copies from its argument into item, the opposite direction to the
            // parameterless Copy calls above.
            item.Copy(changed);
            Assert.Equal(Tuple.Create("Fragile", changed.MasterPartId, changed.OwnerId), Tuple.Create(item.SpecialInstructions, item.MasterPartId, item.OwnerId));

            login l = new login(new user());
            MemoryStream ms = new MemoryStream();
            new XmlSerializer(typeof(login)).Serialize(ms, l);
            // The byte-array constructor reads back what XmlSerializer wrote and must keep both
            // the login's id and its user's id.
            login back = new login(ms.ToArray());
            Assert.Equal(Tuple.Create(l.Id, l.User.Id), Tuple.Create(back.Id, back.User.Id));
        }

        [Fact]
        public void PersonLoadedFromTables_CanBeCopied()
        {
            DataSet ds = new DataSet();
            // The person row stores DBNull for image and the person type as its int value; it goes
            // in the first of the four tables passed to the constructor.
            ds.Tables.Add(Row(new[] { "firstname", "middlename", "suffix", "lastname", "title", "email", "company", "image", "person_id", "type", "person_deleted" },
                "Dan", "", "", "Driver", "", "", "", DBNull.Value, Guid.NewGuid(), (int)PersonType.Driver, false).Table);
            // The three added tables are empty, so loading and copying must work with no related
            // rows.
            for (int i = 0; i < 3; i++) ds.Tables.Add();

            person copy = new person(ds.Tables).Copy();

            Assert.Equal("Driver", copy.Surname);
        }

        [Fact]
        public void Xml_KeepsLoadedIdsAndMarkup()
        {
            Guid vehicle = Guid.NewGuid(), provider = Guid.NewGuid();
            DataRow chargeRow = Row(new[] { "cost", "description", "charge_id", "type", "vehicle_id" }, 5m, "fuel", Guid.NewGuid(), Guid.Empty, vehicle);
            DataRow providerRow = Row(new[] { "payment_provider_id", "currency", "provider", "person_id", "business_email", "payment_provider_deleted", "payment_provider_created", "payment_provider_edited", "key" },
                provider, 0, 0, 1, "pay@example.com", DateTime.Now, DateTime.Now, DateTime.Now, "k");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<actions/>");
            XmlNode chargeNode = doc.CreateElement("charge"), providerNode = doc.CreateElement("provider");
            new charge(chargeRow).UpdateXml(chargeNode, doc);
            new paymentProvider(providerRow).UpdateXml(providerNode, doc);
            // UpdateXml writes the loaded ids as attributes named after their columns.
            Assert.Equal(vehicle.ToString(), chargeNode.Attributes["vehicle_id"].Value);
            Assert.Equal(provider.ToString(), providerNode.Attributes["payment_provider_id"].Value);

            stockActions actions = new stockActions();
            actions.Add(new stockAction());
            // ToXMLParent gives the actions root with each action element inside it.
            Assert.StartsWith("<actions><action ", actions.ToXMLParent(doc, Guid.Empty));

            lookups ls = new lookups();
            ls.Add(new lookup(lookupTypes.Regions) { Name = "North" });
            // After the gzip round trip the expected names show an "Any" entry ahead of the one
            // lookup that was added.
            Assert.Equal(new[] { "Any", "North" }, lookups.Deserialise(lookups.Serialise(ls, true), true).Cast<lookup>().Select(x => x.Name));

            // An address built from one string gives back that same string as LongAddress.
            Assert.Equal("1 High St, Leeds", new address("1 High St, Leeds").LongAddress);
        }

        [Fact]
        public void GZip_GivesBackExactlyTheBytesHoweverWellTheyCompress()
        {
            // 100000 identical bytes compress very well, which tests that decompression returns
            // every byte and not only what a single read yields.
            byte[] data = Enumerable.Repeat((byte)'a', 100000).ToArray();

            Assert.Equal(data, GZipTest.GZipDecompress(GZipTest.GZipCompress(data)));
            // ReadAllBytesFromStream returns the number of bytes read: 120 from a 120-byte stream,
            // although the buffer holds 150.
            Assert.Equal(120, GZipTest.ReadAllBytesFromStream(new MemoryStream(new byte[120]), new byte[150]));
        }

        [Fact]
        public void DbConnection_SqlLogInTakesTheDatabasesCredentials()
        {
            database db = new database(true) { Authentication = dbConnectionTypes.SQL, Username = "sa", Password = "pw1" };
            // The expected string shows that the connection is built from the first cached
            // database, so this one goes in at index 0; the finally block removes it for the other
            // tests.
            cache.Databases.Insert(0, db);
            try
            {
                Assert.Contains("User id=sa;pwd=pw1;", new dbConnection().ConnectionString);
            }
            finally
            {
                cache.Databases.Remove(db);
            }
        }

        [Fact]
        public void Serialisers_AreBuiltOnceAndKept()
        {
            Type[] types = { typeof(applicaionInfos), typeof(bills), typeof(charges), typeof(chargeTypes), typeof(client), typeof(contacts), typeof(driver),
                typeof(job), typeof(jobLeg), typeof(jobSummaries), typeof(login), typeof(lookups), typeof(people), typeof(person), typeof(routes),
                typeof(stockActions), typeof(stockItems), typeof(user), typeof(users), typeof(vehicle), typeof(vehicles), typeof(vehicleTypes),
                typeof(warehouse), typeof(warehouses) };
            foreach (Type t in types)
            {
                // DeclaredOnly picks the Serialiser each type declares itself rather than an
                // inherited one, and two reads must return the same instance.
                System.Reflection.PropertyInfo p = t.GetProperty("Serialiser", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly);
                Assert.Same(p.GetValue(null), p.GetValue(null));
            }
            Assert.Same(transfer.ListSerialiser, transfer.ListSerialiser);
        }
    }
}
