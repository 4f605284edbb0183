/*
 * Exercises the people-related managers against the test database. Each test builds entities in
 * memory and saves them through LoginManager, ClientManager, PersonManager or ContactManager. It
 * then reads them back through a fresh manager or a list query and compares fields. Usernames,
 * company names and phone numbers get random parts from Guid or Random, so runs can share one
 * database without their rows meeting. The Database collection keeps these tests from running in
 * parallel with the other tests in that xUnit collection.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// Issue 5: users and logins, clients, persons, contacts and bills through their managers.
    /// </summary>
    [Collection("Database")]
    public class PeopleTests
    {
        /// <summary>
        /// Connection string for every manager in the class; xUnit builds a new instance per test,
        /// so Db.Cached() is called once for each test.
        /// </summary>
        private readonly string cs = Db.Cached();

        /// <summary>
        /// Builds an unsaved user of the given person type; every user made here has the password
        /// "secret1", which the login checks depend on.
        /// </summary>
        private static user NewUser(PersonType type, string username)
        {
            user u = new user();
            u.PersonType = type;
            u.Firstname = "Ann";
            u.Surname = "User";
            u.Username = username;
            u.Password = "secret1";
            return u;
        }

        /// <summary>
        /// Wraps single users in a users collection, the type SaveUsers accepts.
        /// </summary>
        private static users Users(params user[] list)
        {
            users result = new users();
            foreach (user u in list) result.Add(u);
            return result;
        }

        /// <summary>
        /// "u" plus the first 12 of the 32 lower-case hex digits that the "N" format gives, so 13
        /// characters; the lower case matters where tests upper-case the name.
        /// </summary>
        private static string NewUsername()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        [Fact]
        public void SavedUserLogsInAndTheLoginIsListed()
        {
            LoginManager lm = new LoginManager(cs);
            string name = NewUsername();
            lm.SaveUsers(Users(NewUser(PersonType.Client, name)));

            // The upper-cased name still logs in, and the answer carries the stored lower-case
            // username, so the lookup ignores case.
            login web = lm.WebLogin(name.ToUpperInvariant(), "secret1");
            Assert.NotNull(web);
            Assert.Equal(name, web.User.Username);
            // A wrong password gives null, not an exception.
            Assert.Null(lm.WebLogin(name, "wrong1"));
            // The successful web login leaves a login record that LoadLogins can find by its key.
            Assert.NotNull(lm.LoadLogins().ByKey(web.Key));

            // The desktop Login path is only exercised here with the client user.
            login desk = lm.Login(name, "secret1");
            Assert.Equal(name, desk.User.Username);
            Assert.Null(lm.Login(name, "wrong1"));

            string driver = NewUsername();
            lm.SaveUsers(Users(NewUser(PersonType.Driver, driver)));
            // A driver with the right password is refused by WebLogin with an exception carrying
            // this exact message, unlike the null for a wrong password.
            Assert.Equal("Only clients can login.", Assert.Throws<Exception>(() => lm.WebLogin(driver, "secret1")).Message);
        }

        [Fact]
        public void SameUsernameTwiceGivesError2627()
        {
            LoginManager lm = new LoginManager(cs);
            string name = NewUsername();
            lm.SaveUsers(Users(NewUser(PersonType.Client, name)));

            // Only the case differs from the first save, yet the second save throws, and the test
            // expects SqlException number 2627.
            SqlException e = Assert.Throws<SqlException>(() => lm.SaveUsers(Users(NewUser(PersonType.Client, name.ToUpperInvariant()))));
            Assert.Equal(2627, e.Number);
        }

        [Fact]
        public void ClientIsSavedLoadedAndFound()
        {
            client c = new client();
            c.Company = "Client " + Guid.NewGuid().ToString("N");
            c.Firstname = "Carl";
            c.Surname = "Client";
            c.Office = "Leeds";
            c.ClientState = ClientState.Web_Client;
            address a = new address(AddressType.Home);
            // The street spans two lines, so the round trip also checks that an embedded newline
            // survives save and load.
            a.Street = "1 High St" + Environment.NewLine + "Flat 2";
            a.Town = "Leeds";
            a.Postcode = "LS1 1AA";
            a.X = -1.55;
            a.Y = 53.8;
            c.Addresses.Add(a);
            // A seven-digit number from 1000000 to 9999998, since Next excludes its upper bound;
            // the phone search below uses it.
            string number = new Random().Next(1000000, 9999999).ToString();
            phone p = new phone(PhoneType.Mobile, c.Id);
            p.Area = "07700";
            p.Number = number;
            c.Phones.Add(p);
            contact k = new contact(PersonType.Contact);
            k.Surname = "Contact";
            k.Phones.Add(new phone(PhoneType.Business, k.Id) { Number = "555" });
            c.Contacts.Add(k);
            chargeType price = new chargeType();
            price.Cost = 30m;
            price.Description = "van per hour";
            c.ChargeTypes.Add(price);

            // SaveClient's result exposes Tables, and a client rebuilt from them must carry the
            // saved company.
            client saved = new client(new ClientManager(cs).SaveClient(c).Tables);
            Assert.Equal(c.Company, saved.Company);

            // A new manager loads by Id, so nothing comes from the first manager's state.
            client back = new ClientManager(cs).LoadClient(c.Id);
            Assert.Equal(ClientState.Web_Client, back.ClientState);
            Assert.Equal("Leeds", back.Office);
            address backAddress = (address)Assert.Single(back.Addresses);
            Assert.Equal(a.Street, backAddress.Street);
            Assert.Equal(AddressType.Home, backAddress.AddressType);
            Assert.Equal(-1.55, backAddress.X);
            Assert.Equal(53.8, backAddress.Y);
            phone backPhone = Assert.Single(back.Phones.Cast<phone>());
            Assert.Equal(PhoneType.Mobile, backPhone.PhoneType);
            Assert.Equal(number, backPhone.Number);
            person backContact = (person)Assert.Single(back.Contacts);
            Assert.Equal(k.Id, backContact.Id);
            Assert.Equal("555", Assert.Single(backContact.Phones.Cast<phone>()).Number);
            Assert.Equal(30m, ((chargeType)Assert.Single(back.ChargeTypes)).Cost);

            PersonManager pm = new PersonManager(cs);
            Assert.Contains(pm.GetPeople(FindType.Client).Cast<person>(), x => x.Id == c.Id);
            Assert.DoesNotContain(pm.GetPeople(FindType.Driver).Cast<person>(), x => x.Id == c.Id);
            // The search text is area and number joined by a space, e.g. "07700 1234567"; the test
            // expects exactly this client to match.
            Assert.Equal(c.Id, ((person)Assert.Single(pm.GetPeople(FindType.Client, "07700 " + number))).Id);
        }

        [Fact]
        public void PersonIsSavedAndLoaded()
        {
            PersonManager pm = new PersonManager(cs);
            // NewPerson creates currentPerson, which the next lines fill; Save writes that person.
            pm.NewPerson(PersonType.Driver);
            pm.currentPerson.Firstname = "Dan";
            pm.currentPerson.Surname = "Driver";
            pm.currentPerson.Email = "dan@example.com";
            pm.currentPerson.Image = new byte[] { 1, 2, 3 };
            pm.currentPerson.Phones.Add(new phone(PhoneType.Home, pm.currentPerson.Id) { Number = "123456" });
            // The Id is taken before Save so a separate manager can load the person afterwards.
            Guid id = pm.currentPerson.Id;
            Assert.True(pm.Save());

            person back = new PersonManager(cs).Load(id);
            Assert.Equal("Driver", back.Surname);
            Assert.Equal("dan@example.com", back.Email);
            Assert.Equal(PersonType.Driver, back.PersonType);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.Image);
            Assert.Equal("123456", Assert.Single(back.Phones.Cast<phone>()).Number);
        }

        [Fact]
        public void ContactIsSavedAndListedByItsOwner()
        {
            // A fresh owner Id, so GetContacts returns only the contact made in this test.
            Guid owner = Guid.NewGuid();
            ContactManager cm = new ContactManager(cs);
            cm.NewContact();
            cm.Contact.ContactOwner = owner;
            cm.Contact.Firstname = "Cath";
            cm.Contact.Surname = "Contact";
            cm.Contact.JobTitle = "Buyer";
            cm.Contact.Phones.Add(new phone(PhoneType.Business, cm.Contact.Id) { Number = "5550" });
            Assert.True(cm.Save());
            Assert.Equal("Buyer", cm.Contact.JobTitle);

            person listed = Assert.Single(new ContactManager(cs).GetContacts(owner).Cast<person>());
            Assert.Equal(cm.Contact.Id, listed.Id);
            Assert.Equal(owner, listed.ContactOwner);
            Assert.Equal("Contact", listed.Surname);

            ContactManager other = new ContactManager(cs); // listed first, without the phone number
            other.NewContact();
            other.Contact.ContactOwner = owner;
            other.Contact.Surname = "Another";
            Assert.True(other.Save());
            // The other contact is listed first but has no phone, so returning the first contact's
            // Id shows the phone text chose the match.
            Assert.Equal(cm.Contact.Id, new PersonManager(cs).GetPeople(FindType.Contact, owner, "5550").Id);
        }

        [Fact]
        public void BillsAndChargesComeBackFromSaveBills()
        {
            // The owner person is never saved; bill and charge refer to it only by its Id.
            person owner = new person(PersonType.Client);
            bill b = new bill(owner);
            b.Amount = 10.5m;
            bills newBills = new bills();
            newBills.Add(b);
            charge ch = new charge(new lookup(lookupTypes.Client_Payments_and_Credit));
            ch.Cost = 4.25m;
            ch.Description = "waiting time";
            ch.PersonID = owner.Id;
            // BillID ties the charge to the bill, and SaveBills hands it back under the saved
            // bills' Charges.
            ch.BillID = b.Id;
            charges newCharges = new charges();
            newCharges.Add(ch);

            bills saved = new PersonManager(cs).SaveBills(newBills, newCharges, PersonType.Client);

            bill back = (bill)Assert.Single(saved);
            Assert.Equal(10.5m, back.Amount);
            Assert.Equal(owner.Id, back.OwnerID);
            // The billing number is assigned during save, so it is checked only for being
            // positive.
            Assert.True(back.BillingNumber > 0);
            charge backCharge = (charge)Assert.Single(saved.Charges);
            Assert.Equal(4.25m, backCharge.Cost);
            Assert.Equal(b.Id, backCharge.BillID);
        }

        [Fact]
        public void NoLicencesAndSaveOptionsRefreshesTheCache()
        {
            LoginManager lm = new LoginManager(cs);
            // The test database is expected to hold no licences.
            Assert.Empty(lm.GetLicences());
            Assert.True(lm.SaveOptions());
            // After SaveOptions the static cache must hold MsgSvrIp with this value, showing the
            // cache was reloaded.
            Assert.Equal("127.0.0.1", cache.AppInfo.GetByValueName("MsgSvrIp", "").AppValue);
        }
    }
}
