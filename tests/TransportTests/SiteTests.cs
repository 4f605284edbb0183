/*
 * Drives the running site through Site and checks its public pages. Content blocks saved through
 * ConfigManager appear on Default.aspx and Info.aspx. The contact form mails only when an email is
 * given. login.aspx admits a client and refuses a wrong password or a non-client. signature.aspx
 * returns a vehicle type's picture. An administrator can edit a block, and a visitor's edit is not
 * kept while SECURE_HTML is set. Each test writes its data straight to the database and reads the
 * outcome back as HTML, using fresh names so tests do not see each other's users, blocks or mails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>The site's start: home page, content blocks, contact mail, log-in, images.</summary>
    public class SiteTests
    {
        /// <summary>
        /// "t" plus the first 12 hex digits of a new Guid, 13 characters in all, so each call gives
        /// a different user name, block name or mail token.
        /// </summary>
        static string Fresh() { return "t" + Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>A user saved through LoginManager.SaveUsers; its user name is returned.</summary>
        static string NewUser(PersonType type, bool administrator, string password)
        {
            // The user name is fresh, so the login the test uses is not one saved by an earlier
            // run.
            user u = new user { Id = Guid.NewGuid(), Username = Fresh(), Password = password, PersonType = type, Administrator = administrator };
            users us = new users();
            us.Add(u);
            new LoginManager(Db.Cached()).SaveUsers(us);
            return u.Username;
        }

        [Fact]
        public void HomeShowsContentMenuAndTitle()
        {
            // The home page shows the block saved under the same prefix that Info.aspx's cid is
            // appended to below, followed by "home".
            new ConfigManager(Db.Cached()).SaveWebtext("fenberelhome", "Welcome to Fenberel transport.");
            string html = new Site().Get("Default.aspx");
            Assert.Contains("Welcome to Fenberel transport.", html);
            Assert.Contains("<a href=\"/ContactUs.aspx\">Contact us</a>", html);
            Assert.Matches("<title>\\s*Fenberel transport\\s*</title>", html);
        }

        [Fact]
        public void InfoShowsTheNamedBlock()
        {
            string name = Fresh();
            // Info.aspx?cid=X shows the block saved under the prefix plus X, so a fresh X gives a
            // block that no other test writes.
            new ConfigManager(Db.Cached()).SaveWebtext("fenberel" + name, "Block " + name);
            Assert.Contains("Block " + name, new Site().Get("Info.aspx?cid=" + name));
        }

        [Fact]
        public void ContactUsMailsTheMessageUnlessTheEmailIsEmpty()
        {
            Site s = new Site();
            string token = Fresh(), other = Fresh();
            s.Get("ContactUs.aspx");
            // Name finds the rendered name that ends with each server ID. The leading '$' makes a
            // match require a naming separator just before the ID, so a longer name that merely
            // ends in the same letters does not match. The button's name and value tell the page
            // which button was pressed.
            Dictionary<string, string> form = new Dictionary<string, string> {
                { s.Name("TextBoxname"), "Ann " + token }, { s.Name("TextBoxEmail"), "ann@example.com" }, { s.Name("TextBoxCompany"), "Acme" },
                { s.Name("TextBoxPhone"), "0123" }, { s.Name("$TextBoxMessage"), "Message " + token }, { s.Name("$ButtonSend"), "Send" } };
            Assert.Contains("Email sent.", s.Post(form));
            // The fresh token is in both the sender's name and the message, so one held mail is
            // expected to match it, and that mail must carry the message, the sender's address and
            // the bookings address.
            string[] mails = Mail.Holding(token);
            Assert.Single(mails);
            Assert.Contains("Message " + token, mails[0]);
            Assert.Contains("ann@example.com", mails[0]);
            Assert.Contains("bookings@fenberel.local", mails[0]);

            // A new GET gives the form fresh hidden fields before the second post. With an empty
            // email there must be no confirmation and no mail for the second token.
            s.Get("ContactUs.aspx");
            s.Post(new Dictionary<string, string> { { s.Name("TextBoxname"), "Bob " + other }, { s.Name("TextBoxEmail"), "" },
                { s.Name("$TextBoxMessage"), "Message " + other }, { s.Name("$ButtonSend"), "Send" } });
            Assert.DoesNotContain("Email sent.", s.Html);
            Assert.Empty(Mail.Holding(other));
        }

        [Fact]
        public void LoginWithTheRightPasswordReachesMyAccount()
        {
            string name = NewUser(PersonType.Client, false, "secret1");
            Site s = new Site();
            // Send follows the redirect and records the final address in Url, so an anonymous
            // request is seen to end on login.aspx. Posting that page's form with the right
            // password must end on MyAccount.aspx.
            s.Get("MyAccount.aspx");
            Assert.EndsWith("/login.aspx", s.Url.AbsolutePath);
            s.Post(new Dictionary<string, string> { { s.Name("txtUsername"), name }, { s.Name("txtPassword"), "secret1" }, { s.Name("btnLogin"), "Log in" } });
            Assert.EndsWith("/MyAccount.aspx", s.Url.AbsolutePath);
            Assert.Contains("My account</h2>", s.Html);
        }

        [Fact]
        public void LoginIsRefusedWithAReason()
        {
            // Both users share one password. The client is tried with a wrong password, and the
            // driver shows that a correct password is still refused for a non-client.
            string client = NewUser(PersonType.Client, false, "secret1"), driver = NewUser(PersonType.Driver, false, "secret1");
            Site s = Site.LogIn(client, "wrong1");
            Assert.EndsWith("/login.aspx", s.Url.AbsolutePath);
            Assert.Contains("Invalid user name or password.", s.Html);
            s = Site.LogIn(driver, "secret1");
            Assert.EndsWith("/login.aspx", s.Url.AbsolutePath);
            Assert.Contains("Only clients can login.", s.Html);
            // The refused login made no session, so MyAccount.aspx still redirects to the login
            // page.
            s.Get("MyAccount.aspx");
            Assert.EndsWith("/login.aspx", s.Url.AbsolutePath);
        }

        [Fact]
        public void SignatureReturnsAVehicleTypesPicture()
        {
            // Fixed picture bytes. The test only needs them back unchanged.
            byte[] picture = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
            vehicleType vt = new vehicleType { Id = Guid.NewGuid(), Description = "Van " + Fresh(), Image = picture };
            vehicleTypes vts = new vehicleTypes();
            vts.Add(vt);
            new ConfigManager(Db.Cached()).SaveVehicleTypes(vts);
            // The site reads its cache: an administrator reloads it (admin.aspx "Reload settings").
            string admin = NewUser(PersonType.Staff, true, "secret1");
            Site s = Site.LogIn(admin, "secret1");
            s.Get("admin.aspx");
            s.Post(new Dictionary<string, string> { { s.Name("$btnReloadSettings"), "Reload settings" } });
            // A plain WebClient sends no cookies, so the picture is fetched without the
            // administrator's session, by the type and id query parameters.
            byte[] got = new WebClient().DownloadData(new Uri(new Uri(Site.Root), "signature.aspx?type=2&id=" + vt.Id));
            Assert.Equal(picture, got);
        }

        [Fact]
        public void AdministratorEditsAContentBlock()
        {
            string admin = NewUser(PersonType.Staff, true, "secret1"), name = Fresh();
            Site s = Site.LogIn(admin, "secret1");
            s.Get("Info.aspx?cid=" + name);
            // The editor's content is posted percent-escaped. The page must show it unescaped both
            // in the postback's answer and on a fresh GET, and the fresh GET proves that it was
            // saved.
            s.Post(new Dictionary<string, string> { { s.Name("Paragraph1$ASPxHtmlEditorContent"), Uri.EscapeDataString("<p>Edited " + name + "</p>") },
                { s.Name("Paragraph1$ASPxButtonSaveContent"), "Save" } });
            Assert.Contains("<p>Edited " + name + "</p>", s.Html);
            Assert.Contains("<p>Edited " + name + "</p>", s.Get("Info.aspx?cid=" + name));
        }

        [Fact]
        public void VisitorDoesNotSaveAContentBlockWhenHtmlIsSecured()
        {
            string name = Fresh();
            new ConfigManager(Db.Cached()).SaveWebtext("fenberel" + name, "Block " + name);
            // SECURE_HTML is 1 only while the action runs. The save is posted by a browser that
            // never logged in.
            ClientPageTests.WithSettings(new Dictionary<string, string> { { "SECURE_HTML", "1" } }, () =>
            {
                Site s = new Site();
                s.Get("Info.aspx?cid=" + name);
                s.Post(new Dictionary<string, string> { { s.Name("Paragraph1$ASPxHtmlEditorContent"), "Changed " + name }, { s.Name("Paragraph1$ASPxButtonSaveContent"), "Save" } });
            });
            // This is read with a new browser after the settings are put back, and the block must
            // still have its original text.
            Assert.Contains("Block " + name, new Site().Get("Info.aspx?cid=" + name));
        }
    }
}
