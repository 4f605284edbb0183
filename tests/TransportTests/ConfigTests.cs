/*
 * Saves settings, lookups, web text and vehicle types through ConfigManager and reads each back.
 * The last test then checks that a cache refresh built from ClientManager.GetCache sees the same
 * data. Every name comes from a fresh Guid, so rows left by earlier runs never match a filter. The
 * helpers only build unsaved objects, and each test does its own saving and checking.
 */
using System;
using System.Linq;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// Issue 4: settings, lookups, web text and vehicle types through ConfigManager, and the cache.
    /// The cache is static, so the database test classes share one collection and do not run at once.
    /// </summary>
    [Collection("Database")]
    public class ConfigTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, but Db.Cached loads the static cache only
        /// once. Every test therefore starts with a filled cache.
        /// </summary>
        private readonly string cs = Db.Cached();

        private static string NewName(string prefix)
        {
            // Format "N" gives 32 hex digits without hyphens, so the name is the prefix followed
            // by 32 characters.
            return prefix + Guid.NewGuid().ToString("N");
        }

        private static applicationInfo Setting(string name, string value)
        {
            // Each call returns a separate object. The first test uses this to save a second
            // object under a name that is already stored.
            applicationInfo info = new applicationInfo();
            info.AppValueName = name;
            info.AppValue = value;
            return info;
        }

        private static lookup NewLookup(lookupItem item)
        {
            // The lookup is put under Stock_Types. The lookup test relies on this when it checks
            // that Driver_Deductions does not list it.
            lookup l = new lookup(lookupTypes.Stock_Types);
            l.Name = NewName("lookup ");
            l.Code = "T1";
            // The item's LookupId is set to the parent's id before the item is added, so the saved
            // item points back at this lookup.
            item.LookupId = l.Id;
            item.Type = lookupItemType.postcode;
            l.Items.Add(item);
            return l;
        }

        [Fact]
        public void AppDataIsSavedAndReadBackByNameAndId()
        {
            ConfigManager cm = new ConfigManager(cs);
            applicationInfo info = Setting(NewName("test_setting_"), "first");
            cm.SaveAppData(info);
            info.AppValue = "second";
            // The same object is saved a second time. The read-back of "second" shows that the
            // save updated the row rather than adding a new one.
            cm.SaveAppData(info);

            // The name is passed upper-cased and still finds the row, so GetAppData matches names
            // here without regard to case.
            applicaionInfos byName = cm.GetAppData(null, info.AppValueName.ToUpperInvariant());
            Assert.Equal("second", byName.GetByValueName(info.AppValueName, "missing").AppValue);
            // An empty name with an id selects by id alone, and exactly one row comes back.
            applicaionInfos byId = cm.GetAppData(info.Id, string.Empty);
            Assert.Single(byId);
            Assert.Equal(info.AppValueName, ((applicationInfo)byId[0]).AppValueName);

            // The same name under a new id (as GetByValueName makes for a missing name) updates the stored row.
            cm.SaveAppData(Setting(info.AppValueName, "third"));
            Assert.Equal("third", cm.GetAppData(null, info.AppValueName).GetByValueName(info.AppValueName, "").AppValue);
        }

        [Fact]
        public void LookupsAreSavedReadBackAndDeleted()
        {
            ConfigManager cm = new ConfigManager(cs);
            lookup l = NewLookup(new lookupItem { Description = "LS1" });
            cm.SaveLookUp(l);

            // GetLookUps filters by the lookup type's numeric value, and GetLookupTypeValue then
            // picks this lookup out by its id.
            lookup back = cm.GetLookUps((int)lookupTypes.Stock_Types).GetLookupTypeValue(l.Id);
            Assert.Equal(l.Name, back.Name);
            Assert.Equal("T1", back.Code);
            Assert.False(back.Deleted);
            Assert.DoesNotContain(cm.GetLookUps((int)lookupTypes.Driver_Deductions).Cast<lookup>(), x => x.Id == l.Id);

            // The delete only takes effect once the lookup is saved. A null type filter still
            // returns the lookup, flagged Deleted, so the row stays stored.
            l.Delete();
            cm.SaveLookUp(l);
            Assert.True(cm.GetLookUps(null).GetLookupTypeValue(l.Id).Deleted);
        }

        [Fact]
        public void WebTextIsSavedAndReadBackByNameAndListed()
        {
            ConfigManager cm = new ConfigManager(cs);
            string name = NewName("page_");
            cm.SaveWebtext(name, "<p>first</p>");
            // The second save replaces the first text. The pound sign checks that non-ASCII text
            // comes back unchanged.
            cm.SaveWebtext(name, "<p>Hello £ world</p>");

            Assert.Equal("<p>Hello £ world</p>", cm.GetWebText(name));
            // An unknown name gives an empty string, not null.
            Assert.Equal("", cm.GetWebText(NewName("missing_")));
            Assert.Contains(name, cm.GetAllWebTextNames());
        }

        [Fact]
        public void VehicleTypesSettingsAndLookupsAreSeenByTheCache()
        {
            ConfigManager cm = new ConfigManager(cs);
            lookup l = NewLookup(new lookupItem { Description = "LS2" });
            cm.SaveLookUp(l);
            applicationInfo info = Setting(NewName("test_setting_"), "cached");
            cm.SaveAppData(info);

            vehicleType vt = new vehicleType();
            vt.Description = NewName("van ");
            vt.Capacity = 3.5m;
            vt.Weight = 1200m;
            vt.Length = 4.25m;
            charge price = new charge(l);
            price.Cost = 12.5m;
            price.Description = "per mile";
            // The charge gets the vehicle type's id before it is added, and the lookup passed to
            // its constructor becomes its Type.
            price.VehicletypeID = vt.Id;
            vt.Charges.Add(price);
            vehicleTypes types = new vehicleTypes();
            types.Add(vt);
            cm.SaveVehicleTypes(types);

            // Refresh replaces the static cache and returns true on success, which is why the
            // database test classes never run at once.
            Assert.True(cache.Refresh(new ClientManager(cs).GetCache()));
            vehicleType cached = cache.VehicleTypes.ById(vt.Id);
            Assert.Equal(vt.Description, cached.Description);
            Assert.Equal(3.5m, cached.Capacity);
            Assert.Equal(4.25m, cached.Length);
            charge cachedPrice = (charge)Assert.Single(cached.Charges);
            Assert.Equal(12.5m, cachedPrice.Cost);
            Assert.Equal(l.Id, cachedPrice.Type.Id);
            Assert.Equal("cached", cache.AppInfo.GetByValueName(info.AppValueName, "").AppValue);
            // The database must already hold MsgSvrIp with this value; otherwise this line fails.
            Assert.Equal("127.0.0.1", cache.AppInfo.GetByValueName("MsgSvrIp", "").AppValue);
            Assert.Equal("LS2", Assert.Single(cache.Lookups.GetLookupTypeValue(l.Id).Items).Description);
        }
    }
}
