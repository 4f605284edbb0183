using System;
using System.Collections.Generic;
using System.IO;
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
        const string Wiz = "ctl00$ContentPlaceHolder1$wiz$";

        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>A client user (WebLogin takes clients only), saved through LoginManager, logged in through login.aspx.</summary>
        static Site LogIn(bool administrator)
        {
            string cs = Db.Cached(), name = "adm" + Tag();
            user u = new user { Username = name, Password = "pw-" + name, Administrator = administrator, PersonType = PersonType.Client };
            u.Firstname = "Test"; u.Surname = name;
            new LoginManager(cs).SaveUsers(new users { u });
            Site s = Site.LogIn(name, "pw-" + name, "Default.aspx");
            Assert.DoesNotContain("login.aspx", s.Url.ToString()); // logged in: sent on to the ReturnUrl
            return s;
        }

        static void AdminClick(Site admin, string button, Dictionary<string, string> changes = null)
        {
            admin.Get("admin.aspx");
            Assert.Contains("ASPxButton1", admin.Html);
            var f = changes ?? new Dictionary<string, string>();
            f["ctl00$ContentPlaceHolder1$" + button] = "x";
            admin.Submit(f);
        }

        [Fact]
        public void VisitorBooksTransferAndIsSentToPayment()
        {
            string cs = Db.Cached(), tag = Tag(), zip = "Q" + new Random().Next(1000, 9999);
            ConfigManager cm = new ConfigManager(cs);
            // A vehicle, a region whose postcode prefix is zip, a cost type; a transfer address owning two charges.
            vehicleType vt = new vehicleType { Description = "Saloon " + tag };
            cm.SaveVehicleTypes(new vehicleTypes { vt });
            lookup region = new lookup(lookupTypes.Regions) { Name = "Region " + tag };
            region.Items.Add(new lookupItem { Description = zip, LookupId = region.Id });
            cm.SaveLookUp(region);
            lookup fare = new lookup(lookupTypes.Client_Charges) { Name = "Fare " + tag };
            cm.SaveLookUp(fare);
            address airport = new address { Name = "Airport " + tag, Street = "Terminal 1", Town = "Stansted", Postcode = "CM24 1QW" };
            chargeTypes cts = new chargeTypes();
            foreach (var p in new[] { Tuple.Create("CollectAtSite", 20m), Tuple.Create("CollectAtAirport", 25m) })
                cts.Add(new chargeType { Action = p.Item1, Cost = p.Item2, Description = "Saloon to " + tag, OwnerId = airport.Id, Region = region, VehicleTypeId = vt, CostType = fare });
            new JobManager(cs).SaveTransfers(new List<transfer> { new transfer(airport, cts) });
            applicationInfo serves = Db.Setting(applicaionInfos.TRANSFER + "_" + tag, airport.Id.ToString());
            cm.SaveAppData(serves);
            applicationInfo url = Db.Setting(applicaionInfos.PAYMENT_PROVIDER_URL, "");
            string oldUrl = url.AppValue, payUrl = new Uri(new Uri(Site.Root), "paytest.aspx").ToString();
            url.AppValue = payUrl;
            cm.SaveAppData(url);
            int reference = int.Parse(Db.Setting(applicaionInfos.JOB_REF, "1").AppValue);
            Site admin = LogIn(true);
            try
            {
                AdminClick(admin, "Button3"); // reload the site's cache

                Site tile = new Site(); // a tile's Book Now button leads to the second step
                tile.Get("BookingTransfers.aspx");
                tile.Submit(new Dictionary<string, string> { { Wiz + ((chargeType)cts[0]).Id, "Book Now" } });
                Assert.Contains(vt.Id.ToString(), tile.Html);

                Site s = new Site();
                s.Get("BookingTransfers.aspx");
                s.Submit(new Dictionary<string, string> { { Wiz + "txtZip", zip + " 1AB" }, { Wiz + "DropDownListTransfers", airport.Id.ToString() },
                    { Wiz + "StartNavigationTemplateContainerID$StartNextButton", "Next" } });
                Assert.Contains(vt.Id.ToString(), s.Html);
                Assert.EndsWith("20.00", Regex.Match(s.Html, "Total: [^<]*").Value); // the price for the choice

                var step2 = new Dictionary<string, string> { { Wiz + "rblTransferType", "To Airport" }, { Wiz + "rblVehicles", vt.Id.ToString() },
                    { Wiz + "txtLegDate", "31/02/2030" }, { Wiz + "DropDownList3", "10" }, { Wiz + "DropDownList4", "30" },
                    { Wiz + "txtFlightNumber", "BA123" }, { Wiz + "txtDepartCity", "Malaga" }, { Wiz + "StepNavigationTemplateContainerID$StepNextButton", "Next" } };
                s.Submit(step2); // a date that can't be read is refused
                Assert.Contains("Bookings must be ", s.Html); // cvDate's message
                Assert.Contains("txtFlightNumber", s.Html);
                step2[Wiz + "txtLegDate"] = DateTime.Today.AddDays(7).ToString("dd/MM/yyyy");
                s.Submit(step2);
                Assert.Contains("txtEmail", s.Html);

                s.Submit(new Dictionary<string, string> { { Wiz + "txtName", "Ann Visitor " + tag }, { Wiz + "ucAddress$txtStreet", "1 High Street" }, { Wiz + "ucAddress$txtZip", "SW1A 1AA" },
                    { Wiz + "txtMobile", "07700900000" }, { Wiz + "txtEmail", "ann@example.com" }, { Wiz + "txtSpecial", "Child seat " + tag },
                    { Wiz + "StepNavigationTemplateContainerID$StepNextButton", "Next" } });
                Assert.Contains("BA123", s.Html); // the legs on the last step

                s.Submit(new Dictionary<string, string> { { Wiz + "FinishNavigationTemplateContainerID$FinishButton", "Finish" } });
                Assert.Matches("<form[^>]*action=\"" + Regex.Escape(payUrl) + "\"", s.Html);
                Assert.Contains("value=\"ann@example.com\"", s.Html);
                Assert.Contains("name=\"amount\" type=\"hidden\" value=\"20.00\"", s.Html);
                Guid jobId = new Guid(Regex.Match(s.Html, "name=\"cartId\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value);

                job j = new JobManager(cs).Load(jobId);
                Assert.Matches("^WEB\\d+$", j.Ref);
                Assert.True(int.Parse(j.Ref.Substring(3)) >= reference);
                Assert.True(int.Parse(Db.Setting(applicaionInfos.JOB_REF, "1").AppValue) > int.Parse(j.Ref.Substring(3)));
                Assert.Equal(2, j.JobLegs.Count);
                Assert.Equal(1, j.JobLegs.FirstLeg.Charges.Count);
                Assert.Equal(20m, ((charge)j.JobLegs.FirstLeg.Charges[0]).Cost);
                Assert.Contains("***SPECIAL INSTRUCTION*** Child seat " + tag, ((note)j.Notes[0]).NoteText);
            }
            finally
            {
                url.AppValue = oldUrl;
                cm.SaveAppData(url);
                AdminClick(admin, "Button3");
            }
        }

        [Fact]
        public void PostcodeWithNoTransferIsRefused()
        {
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
            string old = Db.Setting(applicaionInfos.AVERAGE_SPEED, "50").AppValue;
            try
            {
                AdminClick(admin, "ASPxButton1", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtSpeed", "61" } });
                Assert.Equal("61", Db.Setting(applicaionInfos.AVERAGE_SPEED, "50").AppValue);
                admin.Get("admin.aspx");
                Assert.Contains("value=\"61\"", admin.Html);
                Assert.Matches("id=\"ctl00_ContentPlaceHolder1_lblDbError\"[^>]*></span>", admin.Html); // loadSettings ran to the end
            }
            finally
            {
                AdminClick(admin, "ASPxButton1", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtSpeed", old } });
            }
        }

        [Fact]
        public void OnlyAdministratorsReachAdminPage()
        {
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
            AdminClick(admin, "btnCreateDb");
            Assert.Contains("Update completed", admin.Html);
            Assert.NotEmpty(new ConfigManager(Db.Cached()).GetAppData(null, applicaionInfos.JOB_REF));
            new JobManager(Db.Cached()).GetTransfers();
            admin.Get("BookingTransfers.aspx");
            Assert.Contains("DropDownListTransfers", admin.Html);
        }

        [Fact]
        public void WebConfigSaveWritesStyleNameAndTheSiteUsesIt()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "003_fenberel/src/web.config"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string path = Path.Combine(dir, "003_fenberel/src/web.config");
            byte[] original = File.ReadAllBytes(path);
            string style = "style" + Tag();
            new ConfigManager(Db.Cached()).SaveWebtext(style + "home", "Home text of " + style);
            Site admin = LogIn(true);
            try
            {
                AdminClick(admin, "Button2", new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$txtStyleName", style } });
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
                File.WriteAllBytes(path, original);
                System.Threading.Thread.Sleep(1000);   // and on the file put back, before the next test
                admin.Get("Default.aspx");
            }
        }
    }
}
