/*
 * Drives the airport transfer wizard and the admin page through Site and checks the results in the
 * database through the process managers. Transfer seeds its own airport, region, vehicle type and
 * two fares. Its Use runs a test while a local payment URL and a three-hour booking notice are
 * set. Postcode, Journey and Finish walk the wizard's steps in that order, and each one submits
 * the page that the previous call left in Site.Html. The admin tests log in a client
 * administrator, press an admin.aspx button through AdminClick, and put back what they changed in
 * finally blocks, including the exact bytes of web.config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// BookingTransfers.aspx (airport transfer wizard) and admin.aspx, driven as a browser does. The tests change
    /// site settings and the live web.config (which restarts the site) and put them back; classes run one at a time.
    /// </summary>
    [Collection("Site settings")]
    public class TransferAdminTests
    {
        /// <summary>
        /// The name prefix that the wizard's controls render with. Each field is this prefix plus
        /// its server ID, so Wiz + "txtZip" gives "ctl00$ContentPlaceHolder1$wiz$txtZip".
        /// </summary>
        const string Wiz = "ctl00$ContentPlaceHolder1$wiz$";

        /// <summary>
        /// The first 8 hex digits of a new Guid, used to make user names, descriptions and settings
        /// unique for each run.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>A client user (WebLogin takes clients only), saved through LoginManager, logged in through login.aspx.</summary>
        static Site LogIn(bool administrator)
        {
            // The password is built from the name ("pw-" + name), so the login below needs nothing
            // more than the name. The user is a Client, because the login page admits only
            // clients.
            string cs = Db.Cached(), name = "adm" + Tag();
            user u = new user { Username = name, Password = "pw-" + name, Administrator = administrator, PersonType = PersonType.Client };
            u.Firstname = "Test"; u.Surname = name;
            new LoginManager(cs).SaveUsers(new users { u });
            // Default.aspx as the ReturnUrl is a page any user can load, so ending anywhere but
            // login.aspx shows that the login worked.
            Site s = Site.LogIn(name, "pw-" + name, "Default.aspx");
            Assert.DoesNotContain("login.aspx", s.Url.ToString()); // logged in: sent on to the ReturnUrl
            return s;
        }

        static void AdminClick(Site admin, string button, Dictionary<string, string> changes = null)
        {
            // The page is loaded first so that Submit posts admin.aspx's current form and hidden
            // state. The btnSaveSettings check fails early if the user was sent away from the
            // admin page.
            admin.Get("admin.aspx");
            Assert.Contains("btnSaveSettings", admin.Html);
            var f = changes ?? new Dictionary<string, string>();
            // Any value will do, because the button's name in the post is what marks it as
            // clicked. The name is added to the caller's dictionary, so a dictionary that is
            // passed in is changed.
            f["ctl00$ContentPlaceHolder1$" + button] = "x";
            admin.Submit(f);
        }

        /// <summary>
        /// A transfer of its own: an airport serving a region whose postcode prefix is Zip, a saloon at 20.00 to the airport and
        /// 25.00 from it. While it is in use (Use) the payment page is one of this machine and bookings must be 3 hours in advance.
        /// </summary>
        class Transfer
        {
            /// <summary>
            /// Zip is "Q" plus a number from 1000 to 9998, for example "Q4821", so each Transfer's
            /// region has its own postcode prefix. PayUrl is paytest.aspx under the site root, and
            /// it is the action that the form after Finish must post to.
            /// </summary>
            public string Tag = TransferAdminTests.Tag(), Zip = "Q" + new Random().Next(1000, 9999), PayUrl = new Uri(new Uri(Site.Root), "paytest.aspx").ToString();
            public vehicleType Saloon;
            public address Airport;
            public chargeTypes Charges = new chargeTypes();

            public Transfer()
            {
                string cs = Db.Cached();
                ConfigManager cm = new ConfigManager(cs);
                Saloon = new vehicleType { Description = "Saloon " + Tag };
                cm.SaveVehicleTypes(new vehicleTypes { Saloon });
                // The region has a live item, Zip, and a deleted item, "D" + Zip. The visitor test
                // enters the deleted one and expects it to be refused.
                lookup region = new lookup(lookupTypes.Regions) { Name = "Region " + Tag };
                region.Items.Add(new lookupItem { Description = Zip, LookupId = region.Id });
                region.Items.Add(new lookupItem { Description = "D" + Zip, LookupId = region.Id, Deleted = true });
                cm.SaveLookUp(region);
                // An otherwise empty client-charge lookup, used only as the CostType of both
                // charges.
                lookup fare = new lookup(lookupTypes.Client_Charges) { Name = "Fare " + Tag };
                cm.SaveLookUp(fare);
                Airport = new address { Name = "Airport " + Tag, Street = "Terminal 1", Town = "Stansted", Postcode = "CM24 1QW" };
                // Two saloon charges at this airport: CollectAtSite costs 20 and CollectAtAirport
                // costs 25. The same Action names come back as the legs' stock actions in the
                // return test.
                foreach (var p in new[] { Tuple.Create("CollectAtSite", 20m), Tuple.Create("CollectAtAirport", 25m) })
                    Charges.Add(new chargeType { Action = p.Item1, Cost = p.Item2, Description = "Saloon to " + Tag, OwnerId = Airport.Id, Region = region, VehicleTypeId = Saloon, CostType = fare });
                // Saves the transfer that ties the airport to its charges. The airport's id is
                // then stored under the TRANSFER key with this Tag appended.
                new JobManager(cs).SaveTransfers(new List<transfer> { new transfer(Airport, Charges) });
                cm.SaveAppData(Db.Setting(applicaionInfos.TRANSFER + "_" + Tag, Airport.Id.ToString()));
            }

            /// <summary>Runs act on the site with the transfer and its settings read (settings put back after).</summary>
            public void Use(Action act)
            {
                // The notice is "3" so that the page's message reads "Bookings must be 3 hours in
                // advance.", which the visitor test expects.
                ClientPageTests.WithSettings(new Dictionary<string, string> { { applicaionInfos.PAYMENT_PROVIDER_URL, PayUrl }, { applicaionInfos.ADV_BK_HRS, "3" } }, act);
            }

            /// <summary>Steps 1 and 2 of the wizard on s: the postcode, then the journey (with the return trip's fields, if any); returns step 2's fields.</summary>
            public Dictionary<string, string> Journey(Site s, string direction, DateTime when, Dictionary<string, string> returnTrip = null)
            {
                // Zip plus " 1AB" lies in this transfer's region. Step 2 counts as reached only
                // when the saloon's id appears in the page.
                Postcode(s, Zip + " 1AB");
                Assert.Contains(Saloon.Id.ToString(), s.Html);
                // Hours are sent as two digits, and minutes are rounded down to a 5-minute step to
                // match the minute list. For example, 10:47 sends "10" and "45" (47 / 5 = 9, and 9
                // * 5 = 45).
                var step2 = new Dictionary<string, string> { { Wiz + "rblTransferType", direction }, { Wiz + "ddlVehicles", Saloon.Id.ToString() },
                    { Wiz + "txtLegDate", when.ToString("dd/MM/yyyy") }, { Wiz + "ddlLegHour", when.ToString("HH") }, { Wiz + "ddlLegMinute", (when.Minute / 5 * 5).ToString("00") },
                    { Wiz + "txtFlightNumber", "BA123" }, { Wiz + "txtDepartCity", "Malaga" }, { Wiz + "StepNavigationTemplateContainerID$StepNextButton", "Next" } };
                // The return-trip fields are laid over step 2's fields, so a caller can also
                // replace any of them.
                foreach (var f in returnTrip ?? new Dictionary<string, string>()) step2[f.Key] = f.Value;
                // The fields are returned so that a caller can change one and submit step 2 again,
                // as the visitor test does with the date.
                s.Submit(step2);
                return step2;
            }

            /// <summary>Step 1 of the wizard on s: the postcode, for this transfer's airport.</summary>
            public void Postcode(Site s, string postcode)
            {
                // Each call starts with a new GET, so step 1 is shown whatever page s was on. Both
                // the postcode and the airport choice are sent.
                s.Get("BookingTransfers.aspx");
                s.Submit(new Dictionary<string, string> { { Wiz + "txtZip", postcode }, { Wiz + "DropDownListTransfers", Airport.Id.ToString() },
                    { Wiz + "StartNavigationTemplateContainerID$StartNextButton", "Next" } });
            }

            /// <summary>Finish: the job sent to the payment page, as saved.</summary>
            public job Finish(Site s)
            {
                // The Finish page must be a form that posts to PayUrl. Its hidden cartId holds the
                // new job's id, which is used to load the job as saved. The regex expects the
                // attributes in the order name, type, value.
                s.Submit(new Dictionary<string, string> { { Wiz + "FinishNavigationTemplateContainerID$FinishButton", "Finish" } });
                Assert.Matches("<form[^>]*action=\"" + Regex.Escape(PayUrl) + "\"", s.Html);
                return new JobManager(Db.Cached()).Load(new Guid(Regex.Match(s.Html, "name=\"cartId\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value));
            }
        }

        [Fact]
        public void VisitorBooksTransferAndIsSentToPayment()
        {
            // The job reference counter, read before booking. The new job's number must be at
            // least this value, and the counter must end up past it.
            int reference = int.Parse(Db.Setting(applicaionInfos.JOB_REF, "1").AppValue);
            Transfer t = new Transfer();
            t.Use(() =>
            {
                Site tile = new Site(); // a tile's Book Now button leads to the second step
                tile.Get("BookingTransfers.aspx");
                // A tile's button is named by the wizard prefix plus the first charge's id.
                tile.Submit(new Dictionary<string, string> { { Wiz + ((chargeType)t.Charges[0]).Id, "Book Now" } });
                Assert.Contains(t.Saloon.Id.ToString(), tile.Html);

                // A second browser for the main path, so the tile's wizard state does not carry
                // over into it.
                Site s = new Site();
                t.Postcode(s, "D" + t.Zip + " 1AB"); // a deleted postcode of the region
                Assert.Contains("Sorry, we have no transfer for that postcode.", s.Html);
                // 65 minutes ahead is inside the 3-hour notice. Step 2 stays on screen with the
                // validation message, and the total is already shown.
                var step2 = t.Journey(s, "To Airport", DateTime.Now.AddMinutes(65)); // inside the 3 hours
                // The total ends with the To Airport fare of 20.00, not the 25.00 fare from the
                // airport.
                Assert.EndsWith("20.00", Regex.Match(s.Html, "Total: [^<]*").Value); // the price for the choice
                Assert.Contains("Bookings must be 3 hours in advance.", s.Html); // cvDate's message
                Assert.Contains("txtFlightNumber", s.Html);
                step2[Wiz + "txtLegDate"] = "31/02/2030"; // a date that can't be read is refused
                s.Submit(step2);
                Assert.Contains("Bookings must be ", s.Html);
                // A week ahead passes the notice, so step 3's contact fields appear.
                step2[Wiz + "txtLegDate"] = DateTime.Today.AddDays(7).ToString("dd/MM/yyyy");
                s.Submit(step2);
                Assert.Contains("txtEmail", s.Html);
                Assert.DoesNotContain("ImageButtonMyAddress", s.Html); // no "Use my address" for a visitor

                s.Submit(new Dictionary<string, string> { { Wiz + "txtName", "Ann Visitor " + t.Tag }, { Wiz + "ucAddress$txtStreet", "1 High Street" }, { Wiz + "ucAddress$txtZip", "SW1A 1AA" },
                    { Wiz + "txtMobile", "07700900000" }, { Wiz + "txtEmail", "ann@example.com" }, { Wiz + "txtSpecial", "Child seat " + t.Tag },
                    { Wiz + "StepNavigationTemplateContainerID$StepNextButton", "Next" } });
                Assert.Contains("BA123", s.Html); // the legs on the last step

                // Finish loads the saved job. The payment form still shows the email and the
                // amount 20.00 as hidden fields.
                job j = t.Finish(s);
                Assert.Contains("value=\"ann@example.com\"", s.Html);
                Assert.Contains("name=\"amount\" type=\"hidden\" value=\"20.00\"", s.Html);
                // Ref is "WEB" followed by the counter's number, for example WEB1042, and the
                // counter has been advanced past that number.
                Assert.Matches("^WEB\\d+$", j.Ref);
                Assert.True(int.Parse(j.Ref.Substring(3)) >= reference);
                Assert.True(int.Parse(Db.Setting(applicaionInfos.JOB_REF, "1").AppValue) > int.Parse(j.Ref.Substring(3)));
                // A one-way trip has two legs, in order: collection at the visitor's address, then
                // the airport terminal. Only the first leg carries the single 20 charge.
                Assert.Equal(2, j.JobLegs.Count);
                Assert.Equal(1, j.JobLegs.FirstLeg.Charges.Count);
                Assert.Equal(20m, ((charge)j.JobLegs.FirstLeg.Charges[0]).Cost);
                Assert.Equal(new[] { "1 High Street SW1A 1AA", "Terminal 1 CM24 1QW" }, j.JobLegs.Cast<jobLeg>().Select(l => l.Address.Street + " " + l.Address.Postcode));
                // The special instructions become the job's first note under a fixed heading.
                Assert.Contains("***SPECIAL INSTRUCTION*** Child seat " + t.Tag, ((note)j.Notes[0]).NoteText);
            });
        }

        [Fact]
        public void ClientBooksReturnFromAirportWithMyAddress()
        {
            Transfer t = new Transfer();
            t.Use(() =>
            {
                // The customer's Home street, "1 Home Street" plus its Tag, is what the page must
                // fill in when asked to use the client's address.
                var c = new ClientPageTests.Customer();
                Site s = Site.LogIn(c.Name, c.Password, "Default.aspx");
                // The outbound trip is from the airport at 10:00 a week ahead, and the return is a
                // week after that. "on" is what a ticked checkbox posts.
                t.Journey(s, "From Airport", DateTime.Today.AddDays(7).AddHours(10), new Dictionary<string, string> { { Wiz + "cbReturn", "on" },
                    { Wiz + "txtReturnDate", DateTime.Today.AddDays(14).ToString("dd/MM/yyyy") }, { Wiz + "txtReturnFlightNumber", "BA456" }, { Wiz + "txtDepartCityReturn", "Malaga" } });
                // An image button posts its click as name.x and name.y. Submit skips image inputs,
                // so the test adds both names here itself.
                s.Submit(new Dictionary<string, string> { { Wiz + "ucAddress$ImageButtonMyAddress.x", "1" }, { Wiz + "ucAddress$ImageButtonMyAddress.y", "1" } });
                Assert.Contains("1 Home Street " + c.Tag, s.Html); // the Home address in the boxes
                s.Submit(new Dictionary<string, string> { { Wiz + "txtName", "Ann " + c.Tag }, { Wiz + "txtMobile", "07700900000" }, { Wiz + "txtEmail", "ann@example.com" },
                    { Wiz + "StepNavigationTemplateContainerID$StepNextButton", "Next" } });

                job j = t.Finish(s); // Mono starts a multi-line box's text with the tabs of its indent, and a browser sends them back
                // Four legs, in order: pick-up at the airport, drop at home, pick-up at home, drop
                // at the airport. The home legs have no reference, which gives the leading space.
                Assert.Equal(new[] { "BA123 Terminal 1", " 1 Home Street " + c.Tag, " 1 Home Street " + c.Tag, "BA456 Terminal 1" },
                    j.JobLegs.Cast<jobLeg>().Select(l => l.LegReference + " " + l.Address.Street.Trim()));
                // Each leg has exactly one stock action. Airport legs are CollectAtAirport and
                // home legs are CollectAtSite, the two charges' Action names.
                Assert.Equal(new[] { "CollectAtAirport", "CollectAtSite", "CollectAtSite", "CollectAtAirport" },
                    j.JobLegs.Cast<jobLeg>().Select(l => ((stockAction)Assert.Single(l.StockActions)).Action.ToString()));
            });
        }

        [Fact]
        public void PostcodeWithNoTransferIsRefused()
        {
            // Post sends only the hidden fields and these two, with no airport chosen. The wizard
            // must stay on step 1 with its postcode box.
            Site s = new Site();
            s.Get("BookingTransfers.aspx");
            s.Post(new Dictionary<string, string> { { Wiz + "txtZip", "ZZ99 9ZZ" }, { Wiz + "StartNavigationTemplateContainerID$StartNextButton", "Next" } });
            Assert.Contains("Sorry, we have no transfer for that postcode.", s.Html);
            Assert.Contains(Wiz + "txtZip", s.Html);
        }

        [Fact]
        public void AdministratorSavesSetting()
        {
            Site admin = LogIn(true);
            // Read before the change, with "50" as the fallback, and written back in finally so
            // that later tests see the old speed.
            string old = Db.Setting(applicaionInfos.AVERAGE_SPEED, "50").AppValue;
            try
            {
                AdminClick(admin, "btnSaveSettings", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtSpeed", "61" } });
                Assert.Equal("61", Db.Setting(applicaionInfos.AVERAGE_SPEED, "50").AppValue);
                admin.Get("admin.aspx");
                Assert.Contains("value=\"61\"", admin.Html);
                Assert.Matches("id=\"ctl00_ContentPlaceHolder1_lblDbError\"[^>]*></span>", admin.Html); // loadSettings ran to the end
            }
            finally
            {
                // AdminClick reloads admin.aspx before clicking, so the old value is put back even
                // after an assertion has failed.
                AdminClick(admin, "btnSaveSettings", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtSpeed", old } });
            }
        }

        [Fact]
        public void OnlyAdministratorsReachAdminPage()
        {
            // A logged-in client who is not an administrator is sent to login.aspx just as an
            // anonymous visitor is.
            Site client = LogIn(false);
            client.Get("admin.aspx");
            Assert.Contains("login.aspx", client.Url.ToString());
            Site visitor = new Site();
            visitor.Get("admin.aspx");
            Assert.Contains("login.aspx", visitor.Url.ToString());
        }

        [Fact]
        public void UpdateDatabaseKeepsProceduresWorking()
        {
            Site admin = LogIn(true);
            // After the update, the JOB_REF setting, the transfers query and the wizard's transfer
            // list must all still work.
            AdminClick(admin, "btnUpdateDb");
            Assert.Contains("Update completed", admin.Html);
            Assert.NotEmpty(new ConfigManager(Db.Cached()).GetAppData(null, applicaionInfos.JOB_REF));
            new JobManager(Db.Cached()).GetTransfers();
            admin.Get("BookingTransfers.aspx");
            Assert.Contains("DropDownListTransfers", admin.Html);
        }

        [Fact]
        public void WebConfigSaveWritesStyleNameAndTheSiteUsesIt()
        {
            // Walks up parent folders from the test run's base directory until the site's
            // web.config is found below one of them.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "fenberel/src/web.config"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string path = Path.Combine(dir, "fenberel/src/web.config");
            // The exact bytes are kept so that finally can write the file back unchanged.
            byte[] original = File.ReadAllBytes(path);
            string style = "style" + Tag();
            // A home block under the new style name plus "home". The home page shows it only once
            // the site uses the saved style.
            new ConfigManager(Db.Cached()).SaveWebtext(style + "home", "Home text of " + style);
            Site admin = LogIn(true);
            try
            {
                AdminClick(admin, "btnSaveConfig", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtStyleName", style } });
                Assert.Contains("web.config saved", admin.Html);
                string saved = File.ReadAllText(path);
                Assert.Contains("value=\"" + style + "\"", saved);
                Assert.Contains("pickupDirectoryLocation=", saved); // the mail settings are kept
                System.Threading.Thread.Sleep(2000);   // the site restarts a second after its answer
                admin.Get("Default.aspx");
                Assert.Contains("Home text of " + style, admin.Html);
            }
            finally
            {
                // Writing the file back restarts the site again, so the site is loaded once more
                // before the next test uses it.
                File.WriteAllBytes(path, original);
                System.Threading.Thread.Sleep(1000);   // and on the file put back, before the next test
                admin.Get("Default.aspx");
            }
        }
    }
}
