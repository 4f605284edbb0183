/*
 * Drives the client pages through Site, which gets pages and posts forms like a browser, then
 * checks the returned HTML and, through the managers, the saved data. Each Customer is a fresh
 * client with its own van, delivery service, mileage lookup, £2-per-mile charge and login, all
 * named with a random 8-character tag so names from different tests and runs differ. StartBooking
 * picks that van and service on NewBooking.aspx. Book goes on to place both legs with AddLocation,
 * add a note and a stock item, complete the booking and load the saved job. Tests that need other
 * site settings run inside WithSettings, which saves the values, presses admin.aspx's reload, and
 * afterwards restores and reloads. The xUnit collection attribute keeps these tests from running
 * alongside others in the same collection while settings are changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// The client's pages, driven as a browser does: NewAccount.aspx, bookings.aspx, NewBooking.aspx.
    /// The booking tests change site settings (reloaded through admin.aspx's reload button) and put them back.
    /// </summary>
    [Collection("Site settings")]
    public class ClientPageTests
    {
        /// <summary>
        /// ASP.NET prefix for controls inside the master page's ContentPlaceHolder1; a posted field
        /// name is this prefix followed by the control id.
        /// </summary>
        const string P = "ctl00$ContentPlaceHolder1$";
        static readonly Random Rnd = new Random();
        /// <summary>
        /// The first 8 of the 32 hex digits of a new Guid in "N" form, such as "3f2a9c1b".
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        static string Field(string html, string name)
        {
            // The name is inserted into the pattern unescaped, so it is matched as a regular
            // expression. The name attribute must come before the value attribute in the tag, and
            // only the first matching input is used.
            Match m = Regex.Match(html, "<input[^>]*name=\"" + name + "\"[^>]*value=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>An administrator presses admin.aspx's reload button, so the site reads settings, lookups and vehicle types again.</summary>
        static void Reload()
        {
            // A new administrator is created on every call, so nothing depends on an earlier
            // Reload's login.
            string name = "adm" + Tag();
            user u = new user { Username = name, Password = "pw-" + name, Administrator = true, PersonType = PersonType.Client };
            u.Firstname = "Admin"; u.Surname = name;
            new LoginManager(Db.Cached()).SaveUsers(new users { u });
            Site admin = Site.LogIn(name, "pw-" + name, "admin.aspx");
            admin.Get("admin.aspx");
            // A pressed submit button is posted as its full field name with its caption as the
            // value, as a browser does.
            admin.Submit(new Dictionary<string, string> { { P + "btnReloadSettings", "Reload settings" } });
        }

        /// <summary>A client with a home address and a mileage rate for a van of its own on a delivery service of its own, and its login.</summary>
        internal class Customer
        {
            /// <summary>
            /// Name is set in the constructor from this Tag; the password is the same for every
            /// Customer.
            /// </summary>
            public string Tag = ClientPageTests.Tag(), Name, Password = "pw-secret";
            public client Client;
            public vehicleType Van;
            public lookup Service;

            public Customer()
            {
                string cs = Db.Cached();
                ConfigManager cm = new ConfigManager(cs);
                // The van and service are saved first because the client's charge type below
                // refers to both.
                Van = new vehicleType { Id = Guid.NewGuid(), Description = "Van " + Tag };
                cm.SaveVehicleTypes(new vehicleTypes { Van });
                Service = new lookup(lookupTypes.Delivery_Service) { Name = "Same day " + Tag, Description = "Same day " + Tag };
                cm.SaveLookUp(Service);
                // The client charge that ApplyDistanceCosts puts on a leg: a client charge lookup with a "4" (mileage) item.
                lookup mileage = new lookup(lookupTypes.Client_Charges) { Name = "Mileage " + Tag, Description = "Mileage " + Tag };
                mileage.Items.Add(new lookupItem { Description = "4", LookupId = mileage.Id, Type = lookupItemType.DeliveryServiceChargeType });
                cm.SaveLookUp(mileage);

                Client = new client(PersonType.Client) { Firstname = "Ann", Surname = "Client " + Tag, Company = "Co " + Tag, Email = "ann" + Tag + "@example.com" };
                Client.Addresses.Add(new address(AddressType.Home) { PersonID = Client.Id, Street = "1 Home Street " + Tag, Town = "Leeds", Postcode = "LS1 1AA" });
                // £2 per mile for this client's van on its service: Book's 25-mile leg costs £50
                // and the address-book test's 12-mile leg costs £24.
                Client.ChargeTypes.Add(new chargeType { Description = "Van mile " + Tag, Cost = 2m, Mode = "Mileage", VehicleTypeId = Van, DeliveryService = Service, OwnerId = Client.Id });
                new ClientManager(cs).SaveClient(Client);
                Name = "cli" + Tag;
                user u = (user)Client.Copy(new user());
                u.Username = Name; u.Password = Password;
                new LoginManager(cs).SaveUsers(new users { u });
            }
        }

        /// <summary>
        /// idValues holds pairs, a control id followed by its value, so its length must be even.
        /// Each id is turned into a posted field name by s.Name.
        /// </summary>
        static void Fill(Dictionary<string, string> f, Site s, params string[] idValues)
        {
            for (int i = 0; i < idValues.Length; i += 2) f[s.Name(idValues[i])] = idValues[i + 1];
        }

        [Fact]
        public void RegistrationCreatesClientWhoCanLogIn()
        {
            string tag = Tag(), name = "reg" + tag, email = "reg" + tag + "@example.com";
            Site s = new Site();
            s.Get("NewAccount.aspx");
            var f = new Dictionary<string, string> { { P + "ButtonRegister", "Register" } };
            Fill(f, s, "TextBoxForename", "Rita", "TextBoxSurname", "Reg " + tag, "TextBoxEmail", email, "TextBoxPhone", "0113 496 0000",
                "TextBoxMobile", "07700 900123", "TextBoxStreet", "2 New Road", "TextBoxCity", "York", "TextBoxPostcode", "YO1 7HH",
                "$TextBoxUsername", name, "$TextBoxPassword", "pw-" + tag);
            s.Submit(f);
            Assert.Contains("Registration Complete", s.Html);
            // Exactly one held mail for the new address, and it carries the thank-you text.
            Assert.Contains("Thanks for registering.", Assert.Single(Mail.Holding(email)));

            Site client = Site.LogIn(name, "pw-" + tag, "bookings.aspx");
            Assert.EndsWith("bookings.aspx", client.Url.AbsolutePath);
            Assert.Contains("My bookings", client.Html);
            person saved = new LoginManager(Db.Cached()).LoadUser(name);
            Assert.Equal("Reg " + tag, saved.Surname);
            Assert.Equal(PersonType.Client, saved.PersonType);
            client.Get("NewBooking.aspx?New=1"); // the registered address is the one "My address" puts on a leg
            // The last "My address" button on the page is used, and the check below expects it to
            // fill the dropoff leg.
            string home = Regex.Matches(client.Html, "name=\"([^\"]*btnMyAddress)\"").Cast<Match>().Last().Groups[1].Value;
            client.Submit(new Dictionary<string, string> { { home, "My address" } });
            Assert.Contains("Dropoff Details: 2 New Road", client.Html);

            // A second registration under the same username in upper case must be refused, and the
            // first password must stay unchanged, so usernames compare without regard to case.
            Site again = new Site();
            again.Get("NewAccount.aspx");
            f = new Dictionary<string, string> { { P + "ButtonRegister", "Register" } };
            Fill(f, again, "TextBoxForename", "Other", "TextBoxSurname", "Person", "TextBoxEmail", "other" + email, "TextBoxPhone", "1",
                "$TextBoxUsername", name.ToUpper(), "$TextBoxPassword", "other-pw");
            again.Submit(f);
            Assert.Contains("Username taken, please try a different username.", again.Html);
            Assert.Equal("pw-" + tag, new LoginManager(Db.Cached()).LoadUser(name).Password);
        }

        [Fact]
        public void BookingsListsClientsJobWithLegs()
        {
            Customer c = new Customer();
            job j = new job { Client = c.Client, CRef = "PO " + c.Tag };
            for (int i = 0; i < 2; i++)
            {
                // Two legs three days ahead, the first at 09:00 (pickup street) and the second at
                // 10:00 (drop street).
                jobLeg leg = j.AddNewLeg();
                leg.DateTime = DateTime.Today.AddDays(3).AddHours(9 + i);
                leg.Address.Street = (i == 0 ? "Pickup Lane " : "Drop Road ") + c.Tag;
            }
            new JobManager(Db.Cached()).Save(j);

            Site s = Site.LogIn(c.Name, c.Password, "bookings.aspx");
            Assert.Contains("NewBooking.aspx?id=" + j.Id, s.Html);
            Assert.Contains("PO " + c.Tag, s.Html);
            Assert.Contains("Pickup Lane " + c.Tag, s.Html);
            Assert.Contains("Drop Road " + c.Tag, s.Html);
            Assert.Contains("images/blank.gif", s.Html); // not yet delivered
            Assert.Contains("PO " + c.Tag, s.Get("NewBooking.aspx?id=" + j.Id));
            // The job's page opened by another client's login must not show the job's reference.
            Customer other = new Customer(); // another client does not get the job
            Assert.DoesNotContain("PO " + c.Tag, Site.LogIn(other.Name, other.Password, "NewBooking.aspx?id=" + j.Id).Html);
        }

        /// <summary>A client starts a new booking with a van on its own service; returns the page and its two legs' ids.</summary>
        static Site StartBooking(Customer c, out string[] legs)
        {
            Site s = Site.LogIn(c.Name, c.Password, "NewBooking.aspx?New=1");
            Assert.Contains("Van " + c.Tag, s.Html);
            string vehicles = s.Name("ASPxRadioButtonListVehicles"), services = s.Name("ASPxRadioButtonListService");
            // The radio input whose label follows it and reads "Van " plus the tag gives the van's
            // value. Posting it with __EVENTTARGET set to the list's name raises the list's
            // postback, as an automatic postback would.
            string van = Regex.Match(s.Html, "name=\"" + Regex.Escape(vehicles) + "\" value=\"(\\d+)\"[^>]*>\\s*<label[^>]*>Van " + c.Tag).Groups[1].Value;
            s.Submit(new Dictionary<string, string> { { vehicles, van }, { "__EVENTTARGET", vehicles } });
            string service = Regex.Match(s.Html, "name=\"" + Regex.Escape(services) + "\" value=\"(\\d+)\"[^>]*>\\s*<label[^>]*>Same day " + c.Tag).Groups[1].Value;
            s.Submit(new Dictionary<string, string> { { services, service }, { "__EVENTTARGET", services } });
            Assert.Contains("Van mile " + c.Tag, s.Html); // the rate
            // A new booking starts with two legs, each carrying its id in a data-leg attribute.
            legs = Regex.Matches(s.Html, "data-leg=['\"]([0-9a-f-]+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, legs.Length);
            return s;
        }

        /// <summary>The page method AddLocation, as the map script calls it once a leg's place and distance are found.</summary>
        static void AddLocation(Site s, string x, string y, string text, string leg, string distance)
        {
            // Braces are doubled because of string.Format. The leg's address text goes in the
            // "postcode" field and the leg id in "number"; every value, the distance included, is
            // sent as a JSON string.
            s.Send(new Uri(new Uri(Site.Root), "NewBooking.aspx/AddLocation"), "application/json; charset=utf-8", string.Format(
                "{{\"x\":\"{0}\",\"y\":\"{1}\",\"postcode\":\"{2}\",\"number\":\"{3}\",\"distance\":\"{4}\"}}", x, y, text, leg, distance));
        }

        /// <summary>A client books two places with a van on its own service, a note and a stock item, and completes;
        /// returns the page's answer to Complete.</summary>
        static Site Book(Customer c, out job booked)
        {
            string[] legs;
            Site s = StartBooking(c, out legs);
            // Row "1" is the second leg, the one given the 25-mile distance below.
            Assert.Contains("FindAddress('" + legs[1] + "', '1')", HttpUtility.HtmlDecode(s.Html)); // Find runs the map script for its leg and row
            // The first leg has distance 0 and the second 25, so the cost is 25 × £2 = £50.
            AddLocation(s, "-1.55", "53.8", "LS1 4AP", legs[0], "0");
            AddLocation(s, "-1.08", "53.96", "YO1 7HH", legs[1], "25");
            // The location calls are separate requests, so the page is fetched again to show what
            // they changed.
            s.Get("NewBooking.aspx");
            Assert.Contains("LS1 4AP", s.Html);
            Assert.Contains("Cost: £50.00", s.Html); // 25 miles at £2

            s.Submit(new Dictionary<string, string> { { s.Name("notesEditor"), "Ring the bell " + c.Tag }, { s.Name("btnSaveNote"), "Save note" } });
            Assert.Contains("Ring the bell " + c.Tag, s.Html);

            s.Submit(new Dictionary<string, string> { { s.Name("btnAddStock"), "Add stock" } }); // on the first leg
            // After "Add stock" the stock popup must be visible, with no display:none style on it.
            Assert.DoesNotMatch("id=\"[^\"]*ASPxPopupControlAddStock\"[^>]*display:none", s.Html);
            s.Submit(new Dictionary<string, string> { { s.Name("txtDescription"), "Boxes " + c.Tag }, { s.Name("txtClientNumber"), "CN" + c.Tag },
                { s.Name("txtNumberOfItems"), "2" }, { s.Name("ASPxButtonSaveStock"), "Save" } });
            Assert.Contains("Boxes " + c.Tag, s.Html); // the item under its leg

            s.Submit(new Dictionary<string, string> { { s.Name("ASPxTextBoxCREF"), "PO " + c.Tag }, { s.Name("ASPxButtonCompalte"), "Complete booking" } });
            booked = null;
            // When completion leads to the payment form, the job id is read from its cartId field.
            // Otherwise the client's jobs are loaded, and Single holds only because each Customer
            // is new and has just this one job.
            string cart = Field(s.Html, "cartId");
            Guid id = cart != null ? new Guid(cart)
                : (Guid)new JobManager(Db.Cached()).GetClientJobs(c.Client.Id, Guid.Empty).Cast<jobSummary>().Single().Id;
            booked = new JobManager(Db.Cached()).Load(id);
            return s;
        }

        [Fact]
        public void AddressKeptForTheAddressBookIsOfferedInTheNextBooking()
        {
            Customer c = new Customer();
            // The reload lets the site read the van and service this Customer has just saved.
            Reload(); // the site reads its van and service
            string[] legs;
            Site s = StartBooking(c, out legs);
            s.Submit(new Dictionary<string, string> { { s.Name("ASPxButtonEdit"), "Edit" } }); // the first leg's details
            var details = new Dictionary<string, string> { { s.Name("ASPxButtonSaveLeg"), "Save" } };
            // "on" is what a browser posts for a ticked checkbox that has no value attribute;
            // ticking aspxcheckboxSave keeps the address for the address book.
            Fill(details, s, "ASPxMemoAddress", "4 Park Row " + c.Tag, "ASPxTextBoxPostcode", "LS1 5HD", "ASPxTextBoxTime", "10:30", "aspxcheckboxSave", "on");
            s.Submit(details);
            Assert.Contains("Pickup Details: 4 Park Row " + c.Tag, s.Html);

            s = StartBooking(c, out legs);
            // The last "Address book" button belongs to the second leg, hence the later dropoff
            // check.
            s.Submit(new Dictionary<string, string> { { Regex.Matches(s.Html, "name=\"([^\"]*btnAddressBook)\"").Cast<Match>().Last().Groups[1].Value, "Address book" } });
            string select = "AddCurrentAddress('4 Park Row " + c.Tag + ", LS1 5HD', '";
            Assert.Contains(select, HttpUtility.HtmlDecode(s.Html)); // its Select button puts it on the leg that the map script holds
            // This stands in for the map script's answer after Select, placing the saved address
            // on the second leg: 12 miles at £2 gives £24.
            AddLocation(s, "-1.55", "53.8", "4 Park Row " + c.Tag + ", LS1 5HD", legs[1], "12");
            s.Get("NewBooking.aspx");
            Assert.Contains("Dropoff Details: 4 Park Row " + c.Tag + ", LS1 5HD", s.Html);
            Assert.Contains("Cost: £24.00", s.Html); // 12 miles at £2
        }

        [Fact]
        public void TickingACollectedItemReachesThePage()
        {
            Customer c = new Customer();
            WithSettings(new Dictionary<string, string> { { "WEBSITE_MODE", "1" } }, () =>
            {
                string[] legs;
                Site s = StartBooking(c, out legs);
                s.Submit(new Dictionary<string, string> { { s.Name("btnAddStock"), "Add stock" } });
                // rblAction "2" saves the item as collected but not yet delivered.
                s.Submit(new Dictionary<string, string> { { s.Name("rblAction"), "2" }, { s.Name("txtDescription"), "Boxes " + c.Tag }, { s.Name("ASPxButtonSaveStock"), "Save" } }); // collected, not yet delivered
                s.Submit(new Dictionary<string, string> { { s.Name("btnAddStock"), "Add stock" } });
                // The item id is taken from the page's callback1.PerformCallback call for that
                // item.
                string item = Regex.Match(HttpUtility.HtmlDecode(s.Html), "callback1.PerformCallback\\('([0-9a-f-]+)'").Groups[1].Value;
                Assert.DoesNotMatch("<input[^>]*ChkAdd[^>]*checked", s.Html);

                // s.GetChecked() of the ticked box, through the client callback that callback1.PerformCallback sends
                s.Post(new Dictionary<string, string> { { "__CALLBACKID", Regex.Match(s.Html, "data-dx-callback=\"([^\"]*)\"").Groups[1].Value }, { "__CALLBACKPARAM", item + ";true" } });
                s.Get("NewBooking.aspx");
                s.Submit(new Dictionary<string, string> { { s.Name("btnAddStock"), "Add stock" } });
                // After a fresh Get the box is ticked, so the tick was stored on the server and
                // not only on the page.
                Assert.Matches("<input[^>]*ChkAdd[^>]*checked", s.Html);
            });
        }

        /// <summary>The defaults the code gives these settings when they are missing (what a missing one is put back as).</summary>
        static readonly Dictionary<string, string> Defaults = new Dictionary<string, string> { { "ALLOW_PAYMENT", "true" }, { "WEBSITE_MODE", "0" },
            { "BOOKING_COMPLETE_PAGE", "bookings.aspx" }, { applicaionInfos.PAYMENT_PROVIDER_URL, "" }, { applicaionInfos.PAYMENT_PROVIDER_CUR, "GBP" },
            { applicaionInfos.ADV_BK_HRS, "0" }, { "SECURE_HTML", "false" } };

        /// <summary>
        /// Every key in values must also be a key of Defaults, since Defaults[v.Key] throws
        /// KeyNotFoundException for any other key.
        /// </summary>
        internal static void WithSettings(Dictionary<string, string> values, Action act)
        {
            var old = new Dictionary<applicationInfo, string>();
            ConfigManager cm = new ConfigManager(Db.Cached());
            foreach (var v in values)
            {
                applicationInfo a = Db.Setting(v.Key, Defaults[v.Key]);
                // The old value is recorded before the change, keyed by the setting object itself,
                // so the finally block can restore it on that same object.
                old[a] = a.AppValue;
                a.AppValue = v.Value;
                cm.SaveAppData(a);
            }
            // The reload must come before act so the site uses the new values. The finally block
            // restores them even when act throws an assertion, then reloads so later tests see the
            // old settings.
            try { Reload(); act(); }
            finally
            {
                foreach (var o in old) { o.Key.AppValue = o.Value; cm.SaveAppData(o.Key); }
                Reload();
            }
        }

        [Fact]
        public void BookingWithoutPaymentIsHeldAndConfirmed()
        {
            Customer c = new Customer();
            WithSettings(new Dictionary<string, string> { { "ALLOW_PAYMENT", "0" }, { "WEBSITE_MODE", "1" }, { "BOOKING_COMPLETE_PAGE", "bookings.aspx" } }, () =>
            {
                job j;
                Site s = Book(c, out j);
                // With payment off, completion goes to BOOKING_COMPLETE_PAGE, and the job is held
                // rather than left as a draft.
                Assert.EndsWith("/bookings.aspx", s.Url.AbsolutePath);
                Assert.Equal(JobState.OnHold, j.JobState);
                Assert.Equal("PO " + c.Tag, j.CRef);
                Assert.Equal(2, j.JobLegs.Count);
                Assert.Equal("LS1 4AP", j.JobLegs.FirstLeg.Address.Street);
                // The leg charges add up to the 25-mile × £2 cost from Book.
                Assert.Equal(50m, j.JobLegs.Charges.Cast<charge>().Sum(ch => ch.Cost));
                Assert.Contains("Ring the bell " + c.Tag, j.Notes.Cast<note>().Select(n => n.NoteText));
                Assert.Contains("Boxes " + c.Tag, j.JobLegs.StockActions.Cast<stockAction>().SelectMany(a => a.Items.Cast<stockItem>()).Select(i => i.Description));
                // Exactly one .eml file in the mail folder must mention the client's email. Its
                // body starts after the first blank line, the CRLF CRLF that ends the headers.
                string eml = Assert.Single(System.IO.Directory.GetFiles(Mail.Folder, "*.eml").Select(System.IO.File.ReadAllText).Where(m => m.Contains(c.Client.Email))), body = eml.Substring(eml.IndexOf("\r\n\r\n") + 4);
                // The body is decoded from base64 only when the headers say it was sent that way.
                string mail = eml.Contains("Content-Transfer-Encoding: base64") ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(body)) : body;
                Assert.Contains("Thanks for your booking.", mail);
                Assert.Contains("Van " + c.Tag, mail);
                s.Get("NewBooking.aspx?id=" + j.Id); // the booking opens again from the list
                Assert.Contains("OnHold", s.Html);
                Assert.Contains("Ring the bell " + c.Tag, s.Html);
            });
        }

        [Fact]
        public void BookingWithPaymentIsPostedToProvider()
        {
            Customer c = new Customer();
            // The payment provider address is paytest.aspx on the site itself.
            string payUrl = new Uri(new Uri(Site.Root), "paytest.aspx").ToString();
            WithSettings(new Dictionary<string, string> { { "ALLOW_PAYMENT", "1" }, { "WEBSITE_MODE", "1" }, { applicaionInfos.PAYMENT_PROVIDER_URL, payUrl },
                { applicaionInfos.PAYMENT_PROVIDER_CUR, "GBP" } }, () =>
            {
                job j;
                Site s = Book(c, out j);
                Assert.Matches("<form[^>]*action=\"" + Regex.Escape(payUrl) + "\"", s.Html);
                // The payment form carries the job id as cartId, the £50 cost as "50.00", the
                // currency setting and the client's email.
                Assert.Equal(j.Id.ToString(), Field(s.Html, "cartId"));
                Assert.Equal("50.00", Field(s.Html, "amount"));
                Assert.Equal("GBP", Field(s.Html, "currency"));
                Assert.Equal(c.Client.Email, Field(s.Html, "email"));
                // A booking sent to payment stays a draft, and no confirmation mail is held for
                // the client.
                Assert.Equal(JobState.Draft, j.JobState);
                Assert.Empty(Mail.Holding(c.Client.Email));
            });
        }
    }
}
