using System;
using System.Data;
using System.Linq;
using TransportEntities;
using Xunit;

namespace TransportTests
{
    public class EntityRulesTests
    {
        private class Probe : entity
        {
            public bool Change(string attribute, object oldval, object newval)
            {
                return updated(attribute, oldval, newval);
            }
        }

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

            p.Change("cost", 1, 2);
            p.Change("cost", 2, 3);

            Assert.Equal("cost changed from 1 to 3", p.GetAudit());
        }

        [Fact]
        public void Audit_ChangingBackToFirstValue_DropsTheEntry()
        {
            Probe p = new Probe();

            p.Change("cost", 1, 2);
            p.Change("cost", 2, 1);

            Assert.Equal(string.Empty, p.GetAudit());
        }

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
            Assert.False(p.Saved);
        }

        [Fact]
        public void DeleteLeg_FlagsItAndMovesLaterLegsUpOne()
        {
            job j = new job();
            jobLeg[] legs = Enumerable.Range(0, 4).Select(i => j.JobLegs.AddNewLeg(j)).ToArray();

            j.JobLegs.Delete(legs[1]);

            Assert.True(legs[1].Deleted);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { legs[0], legs[2], legs[3] }.Select(l => l.Order));
            Assert.Equal(3, j.JobLegs.InUseCount);
        }

        [Fact]
        public void DeleteLeg_WithPaidCharge_IsRefused()
        {
            job j = new job();
            jobLeg leg = j.JobLegs.AddNewLeg(j);
            charge paid = Charge(lookupTypes.Client_Charges, 10m, Guid.NewGuid());
            paid.JobLegID = leg.Id;
            leg.Charges.Add(paid);

            Assert.ThrowsAny<Exception>(() => j.JobLegs.Delete(leg));
            Assert.False(leg.Deleted);
            Assert.False(paid.Deleted);
        }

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

            charges found = cs.GetTypeValues(lookupTypes.Driver_Costs | lookupTypes.Client_Charges);

            Assert.Equal(new[] { driver, client }, found.Cast<charge>());
        }

        [Fact]
        public void Charges_GzipSerialiseRoundTrip_KeepsCharges()
        {
            charges cs = new charges();
            cs.Add(Charge(lookupTypes.Client_Charges, 12.5m, Guid.NewGuid()));
            cs.Add(Charge(lookupTypes.Driver_Deductions, 3m, Guid.Empty));

            byte[] zipped = charges.Serialise(cs, true);
            charges back = charges.Deserialise(zipped, true);

            Assert.Equal(new byte[] { 0x1f, 0x8b }, zipped.Take(2));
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

            Assert.ThrowsAny<Exception>(() => new licence(string.Empty));
            Assert.ThrowsAny<Exception>(() => new licence(row));
        }
    }
}
