/*
 * Tests drivers, driver locations, pods, stock items and actions, driver jobs, vehicles,
 * warehouses and stock counts. Each test saves its data through DriverManager, VehicleManager or
 * WarehouseManager and reads it back. The helpers save a vehicle or warehouse and return the
 * manager's current object. They also build stock items with random numbers and ids, so every
 * filter can match only what the test made. Scalar runs plain SQL, both to set up rows the
 * managers do not write (job, job_leg, lookup) and to check columns the managers do not return.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>DriverManager, VehicleManager and WarehouseManager against the stock procedures.</summary>
    public class DriverStockTests
    {
        static readonly string Cs = Db.Cached();
        /// <summary>
        /// Each test gets its own DriverManager, built from the connection string shared by the
        /// class.
        /// </summary>
        readonly DriverManager dm = new DriverManager(Cs);

        static object Scalar(string sql, params SqlParameter[] ps)
        {
            // Each call opens its own connection. ExecuteScalar returns the first column of the
            // first row, or null when there are no rows; callers that only insert ignore the
            // result.
            using (var conn = new SqlConnection(Cs))
            using (var cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(ps);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        static SqlParameter P(string name, object value) { return new SqlParameter(name, value); }

        static vehicle SavedVehicle(string reg)
        {
            // The vehicle gets exactly one warehouse location, which the driver and vehicle tests
            // count and read back.
            var v = new vehicle { Registration = reg, Number = "7", Notes = "n", VehicleState = VehicleState.Active };
            v.WarehouseLocations.Add(new warehouseLocation(v) { Description = "Cab" });
            var vm = new VehicleManager(Cs);
            Assert.True(vm.Save(v));
            // The manager's CurrentVehicle is returned rather than v, so callers get the object as
            // the manager holds it after saving.
            return vm.CurrentVehicle;
        }

        static warehouse SavedWarehouse(string name, params string[] locations)
        {
            var wm = new WarehouseManager(Cs);
            // NewWarehouse makes CurrentWarehouse, which the following lines fill in before Save.
            wm.NewWarehouse();
            wm.CurrentWarehouse.Description = name;
            wm.CurrentWarehouse.WarehouseType = WarehouseType.Normal;
            wm.CurrentWarehouse.Address.Street = "1 Dock Road";
            wm.CurrentWarehouse.Address.Postcode = "AB1 2CD";
            // The locations are added in the order given, and the warehouse test expects to read
            // them back in that order.
            foreach (string l in locations) wm.CurrentWarehouse.Locations.AddItem(new warehouseLocation(wm.CurrentWarehouse) { Description = l });
            Assert.True(wm.Save());
            return wm.CurrentWarehouse;
        }

        static stockItem Item(Guid stockType, Guid location, StockActionType action, DateTime when)
        {
            // Item and client numbers are a letter plus 12 hex digits. HeldBy and OwnerId are
            // fresh Guids. Filtering by any one of these therefore finds just this item.
            return new stockItem
            {
                ItemNumber = "I" + Guid.NewGuid().ToString("N").Substring(0, 12),
                ClientNumber = "C" + Guid.NewGuid().ToString("N").Substring(0, 12),
                StockTypeId = stockType, LocatiobID = location, HeldBy = Guid.NewGuid(), OwnerId = Guid.NewGuid(),
                Action = action, Date = when, HistoryID = Guid.NewGuid(), Description = "Pallet", Weight = 12.5M
            };
        }

        static void Save(params stockItem[] items)
        {
            var list = new stockItems();
            list.AddRange(items);
            // All the given items are saved in one call, through a DriverManager made for that
            // save.
            new DriverManager(Cs).SaveStockItems(list);
        }

        [Fact]
        public void DriverSavedLoadsBackWithPhoneAddressAndVehicle()
        {
            vehicle v = SavedVehicle("DRV " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var d = new driver { Firstname = "Dan", Surname = "Driver", Email = "dan@example.com", DefaultVehicle = v };
            d.Phones.Add(new phone(PhoneType.Mobile, d.Id) { Number = "07700 900123" });
            d.Addresses.Add(new address(AddressType.Home) { Street = "2 Lane", Postcode = "ZZ1 1ZZ" });

            // SaveDriver returns a DataSet, and the test fixes its table count at 16. LoadDriver's
            // tables are then turned back into a driver.
            Assert.Equal(16, dm.SaveDriver(d).Tables.Count);
            var loaded = new driver(dm.LoadDriver(d.Id).Tables);

            // PersonType is never set on d, yet it reads back as Driver.
            Assert.Equal("Dan Driver " + PersonType.Driver, loaded.Firstname + " " + loaded.Surname + " " + loaded.PersonType);
            Assert.Equal("07700 900123", ((phone)loaded.Phones[0]).Number);
            Assert.Equal("ZZ1 1ZZ", ((address)loaded.Addresses[0]).Postcode);
            Assert.Equal(v.Id, loaded.DefaultVehicle.Id);
            Assert.Single(loaded.DefaultVehicle.WarehouseLocations);
        }

        [Fact]
        public void DriverLocationIsReadByJobManager()
        {
            Guid driverId = Guid.NewGuid();
            // The arguments go longitude first, then latitude. Two positions are saved for the
            // same driver.
            dm.SaveDriverLocation(-1.25, 52.5, driverId);
            dm.SaveDriverLocation(-1.5, 53.75, driverId);

            location l = new JobManager(Cs).GetDriverLocation(driverId);

            // The second position comes back, so GetDriverLocation returns the latest one saved.
            Assert.Equal(-1.5, l.Longitude);
            Assert.Equal(53.75, l.Latitude);
            // A driver with no saved position gives null.
            Assert.Null(new JobManager(Cs).GetDriverLocation(Guid.NewGuid()));
        }

        [Fact]
        public void PodWithImageSavesAndLoads()
        {
            // The image includes 250, above 127, so a change of any byte value on the way through
            // would show.
            var p = new pod { PODName = "Signed", Filename = "sig.png", OwnerID = Guid.NewGuid(), OwnerType = PODOwnerType.Jobleg, PodType = PODType.PDA, PODImage = new byte[] { 1, 2, 3, 250 } };
            dm.SavePOD(p);   // PODNumber is null for a new pod

            pod loaded = dm.LoadPOD(p.Id);

            Assert.Equal("Signed sig.png Jobleg PDA " + p.OwnerID, string.Join(" ", loaded.PODName, loaded.Filename, loaded.OwnerType, loaded.PodType, loaded.OwnerID));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, loaded.PODImage);
            // An unknown pod id gives null, not an empty pod.
            Assert.Null(dm.LoadPOD(Guid.NewGuid()));
        }

        [Fact]
        public void StockItemsAreFoundByEachFilterAndKeepTheirHistory()
        {
            warehouse w = SavedWarehouse("Stock " + Guid.NewGuid(), "Bay 1", "Bay 2");
            Guid bay1 = ((warehouseLocation)w.Locations[0]).Id, bay2 = ((warehouseLocation)w.Locations[1]).Id;
            Guid type = Guid.NewGuid();
            stockItem a = Item(type, bay1, StockActionType.Delivery, DateTime.Now.AddHours(-1));
            stockItem b = Item(Guid.NewGuid(), bay2, StockActionType.Delivery, DateTime.Now);
            Save(a, b);

            // The ids are sorted before comparing, because the lists come back in no set order.
            Func<stockItems, Guid[]> ids = s => s.Cast<stockItem>().Select(i => i.Id).OrderBy(g => g).ToArray();
            Guid e = Guid.Empty;
            // Guid.Empty and "" mean "not filtered". Each call sets one filter: holder, stock
            // type, item number, client number, owner, and then warehouse.
            Assert.Equal(new[] { a.Id }, ids(dm.LoadStockItems(a.HeldBy, e, e, e, "", "", e)));
            Assert.Equal(new[] { a.Id }, ids(dm.LoadStockItems(e, type, e, e, "", "", e)));
            Assert.Equal(new[] { b.Id }, ids(dm.LoadStockItems(e, e, e, e, b.ItemNumber, "", e)));
            Assert.Equal(new[] { a.Id }, ids(dm.LoadStockItems(e, e, e, e, "", a.ClientNumber, e)));
            Assert.Equal(new[] { b.Id }, ids(dm.LoadStockItems(e, e, e, e, "", "", b.OwnerId)));
            // Filtering by warehouse finds both items, one in each bay.
            Assert.Equal(new[] { a.Id, b.Id }.OrderBy(g => g).ToArray(), ids(dm.LoadStockItems(e, e, e, w.Id, "", "", e)));
            Assert.Equal(new[] { b.Id }, ids(new WarehouseManager(Cs).GetWareHouseLocationsItems(bay2)));
            Assert.Equal(12.5M, ((stockItem)dm.LoadStockItems(e, e, e, e, a.ItemNumber, "", e)[0]).Weight);
            Assert.Contains(b.ClientNumber, new WarehouseManager(Cs).LoadCustomerNumbers());

            // a second movement of a: moved to bay 2 and kept there
            stockItem moved = Item(type, bay2, StockActionType.MoveLocation, DateTime.Now.AddMinutes(1));
            // The move keeps a's id and numbers, so it is saved as a new history entry for the
            // same item. SaveLocation is set so the item stays in bay 2.
            moved.Id = a.Id; moved.ItemNumber = a.ItemNumber; moved.ClientNumber = a.ClientNumber; moved.SaveLocation = true;
            Save(moved);
            stockItems history = new WarehouseManager(Cs).LoadStockItemHistory(a.Id);
            // The history lists the delivery first and the move second.
            Assert.Equal(new[] { StockActionType.Delivery, StockActionType.MoveLocation }, history.Cast<stockItem>().Select(i => i.Action).ToArray());
            // After the move, bay 2 holds both a and b.
            Assert.Equal(new[] { a.Id, b.Id }.OrderBy(g => g).ToArray(), ids(new WarehouseManager(Cs).GetWareHouseLocationsItems(bay2)));
        }

        [Fact]
        public void StockActionsAreSaved()
        {
            var action = new stockAction { Action = StockActionType.Delivery, WarehouseDescription = "Bay 9" };
            var actions = new stockActions();
            actions.Add(action);

            dm.SaveStockActions(actions);

            // The action's WarehouseDescription is stored in stock_action's description column.
            Assert.Equal("Bay 9", Scalar("select description from stock_action where stock_action_id = @id", P("@id", action.Id)));
        }

        [Fact]
        public void DriverJobsAreListedAndSetCompletedAndSetJobStateChangeLegAndJob()
        {
            Guid job = Guid.NewGuid(), leg = Guid.NewGuid(), driverId = Guid.NewGuid();
            // The job and its leg are inserted directly, both for the same driver, with job state
            // 1.
            Scalar("insert into job (job_id, job_state, driver_id) values (@j, 1, @d); insert into job_leg (job_leg_id, job_id, driver_id, time) values (@l, @j, @d, now())",
                   P("@j", job), P("@l", leg), P("@d", driverId));
            var done = new DateTime(2024, 3, 5, 14, 7, 0);

            // GetJobs returns job summaries with their legs, and the first leg is the one just
            // inserted.
            Assert.Equal(leg, ((jobLeg)((jobSummary)dm.GetJobs(driverId)[0]).Legs[0]).Id);
            dm.SetCompleted(leg, done);
            dm.SetJobState(job, 5);

            // The stored completion time must equal the given one exactly, down to the minute.
            Assert.Equal(done, Scalar("select driver_complete from job_leg where job_leg_id = @l", P("@l", leg)));
            Assert.Equal(5, Scalar("select job_state from job where job_id = @j", P("@j", job)));
        }

        [Fact]
        public void VehicleSavesLoadsAndIsListed()
        {
            string reg = "VEH " + Guid.NewGuid().ToString("N").Substring(0, 6);
            vehicle saved = SavedVehicle(reg);

            vehicle loaded = new VehicleManager(Cs).Load(saved.Id);

            Assert.Equal(reg + " 7 Active", string.Join(" ", loaded.Registration, loaded.Number, loaded.VehicleState));
            Assert.Equal("Cab", ((warehouseLocation)loaded.WarehouseLocations[0]).Description);
            Assert.Contains(new VehicleManager(Cs).GetVehicles().Cast<vehicle>(), x => x.Id == saved.Id);
            Assert.Contains(dm.GetVehicles().Cast<vehicle>(), x => x.Registration == reg);
        }

        [Fact]
        public void WarehouseWithLocationsSavesAndLoads()
        {
            string name = "WH " + Guid.NewGuid().ToString("N").Substring(0, 8);
            warehouse saved = SavedWarehouse(name, "Aisle A", "Aisle B");

            var wm = new WarehouseManager(Cs);
            Assert.True(wm.Load(saved.Id));

            Assert.Equal(name + " Normal AB1 2CD", string.Join(" ", wm.CurrentWarehouse.Description, wm.CurrentWarehouse.WarehouseType, wm.CurrentWarehouse.Address.Postcode));
            Assert.Equal(new[] { "Aisle A", "Aisle B" }, wm.CurrentWarehouse.Locations.Cast<warehouseLocation>().Select(l => l.Description));
            Assert.Contains(wm.Load().Cast<warehouse>(), x => x.Description == name);
        }

        [Fact]
        public void StockBetweenDatesCountsWhatCameInAndWentOut()
        {
            Guid type = Guid.NewGuid();
            // The stock type is written straight into lookup. The cache is then refreshed so that
            // it holds the new type before the counts are read.
            Scalar("insert into lookup (lookup_id, lookup_type_id, name, description, code, system) values (@id, 2, @n, @n, 'ST', false)", P("@id", type), P("@n", "Type " + type));
            cache.Refresh(new ClientManager(Cs).GetCache());
            warehouse w = SavedWarehouse("Count " + type, "Bay");
            Guid bay = ((warehouseLocation)w.Locations[0]).Id;
            // The window runs from ten days ago to five days ago.
            DateTime start = DateTime.Today.AddDays(-10), end = DateTime.Today.AddDays(-5);

            // "before" comes in a day before the window, "inside" comes in during it, and "after"
            // comes in after it ends. "collected" takes before's id, so it records before going
            // out on the second day of the window.
            stockItem before = Item(type, bay, StockActionType.Delivery, start.AddDays(-1));
            stockItem inside = Item(type, bay, StockActionType.Delivery, start.AddDays(1));
            stockItem after = Item(type, bay, StockActionType.Delivery, end.AddDays(1));
            stockItem collected = Item(type, bay, StockActionType.Collection, start.AddDays(2));
            collected.Id = before.Id;
            Save(before, inside, after);
            // The collection is saved on its own after the deliveries, so it becomes a later
            // movement of the item "before".
            Save(collected);

            // The counts are grouped by stock type for this warehouse. The single row for the new
            // type is picked out.
            stockCount count = new WarehouseManager(Cs).GetStockBetweenDates(start, end, Guid.Empty, StockCountType.stock_type, w.Id)
                .Cast<stockCount>().Single(c => c.StockType.Id == type);

            // Start 1 is "before", In 1 is "inside", and Out 1 is the collection. End is 1 + 1 − 1
            // = 1, and "after" is not counted at all.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { count.StartCount, count.InCount, count.OutCount, count.EndCount });
        }
    }
}
