/*
 * Tests driver login refusal, the desktop settings file, server and database checks, attaching a
 * database from a dump, and desktop login and logout. Several tests point cache.Databases at one
 * database built from the test connection string. LoginManager then runs its master and desktop
 * work against the test server. Users are saved with random names and one shared password. HelpDb
 * reads file paths through sp_helpdb on master. The tests change static cache state (Databases,
 * currentLogin) and do not restore it, except that the attach test refreshes the cache at its end.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TransportEntities;
using TransportProcesses;
using Xunit;

namespace TransportTests
{
    /// <summary>
    /// DriverManager.Login and LoginManager's desktop set-up. These use cache.Databases, so they run
    /// together in this class. sp_helpdb and sp_attach_single_file_db need the stand-in of this branch.
    /// </summary>
    public class DesktopTests
    {
        /// <summary>
        /// Every saved user gets this password, and the refused cases use "wrong1".
        /// </summary>
        const string Password = "secret1";
        /// <summary>
        /// Static initialisation calls Db.Cached the first time the class is used, so the cache is
        /// filled before any test runs.
        /// </summary>
        static readonly string Cs = Db.Cached();
        /// <summary>
        /// The connection string is parsed so its server, catalog, user and password can be copied
        /// into database objects.
        /// </summary>
        static readonly SqlConnectionStringBuilder Server = new SqlConnectionStringBuilder(Cs);

        static database TestDatabase(string name = null)
        {
            // A null name gives the test catalog. Any other name gives a database with that name
            // on the same server, reached with the same SQL login.
            return new database(true)
            {
                Servername = Server.DataSource, Databasename = name ?? Server.InitialCatalog,
                Username = Server.UserID, Password = Server.Password, Authentication = dbConnectionTypes.SQL
            };
        }

        static void UseDatabase(database d)
        {
            // Clearing the list first makes d the only entry, so cache.Databases.Default can only
            // be d.
            cache.Databases.Clear();
            cache.Databases.Add(d);
        }

        static user SavedUser(PersonType type, bool admin = false)
        {
            // The username is "u" plus 12 hex digits, 13 characters in all, and unique for each
            // call.
            var u = new user { Username = "u" + Guid.NewGuid().ToString("N").Substring(0, 12), Password = Password, Administrator = admin, PersonType = type, Firstname = "Test" };
            var list = new users();
            list.Add(u);
            new LoginManager(Cs).SaveUsers(list);
            return u;
        }

        static DataSet HelpDb(string name)
        {
            // Connecting to master lets sp_helpdb report on a database that may be attached or
            // dropped.
            using (var conn = new SqlConnection(TestDatabase().MasterConnectionString))
            {
                // sp_helpdb with a name returns two result sets. The tests read the second, which
                // lists the files; its first row's "filename" is the data file path.
                var da = new SqlDataAdapter(new SqlCommand("sp_helpdb", conn) { CommandType = CommandType.StoredProcedure });
                da.SelectCommand.Parameters.Add("@dbname", SqlDbType.VarChar, 128).Value = name;
                var ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
        }

        [Fact]
        public void DriverLoginIsRefusedWithoutLicencesAndForWrongPasswordOrNonDriver()
        {
            user driverUser = SavedUser(PersonType.Driver), operatorUser = SavedUser(PersonType.Operator);
            var dm = new DriverManager(Cs);

            // LoadUser reads the saved user back, and the password is unchanged.
            Assert.Equal(Password, new LoginManager(Cs).LoadUser(driverUser.Username).Password);
            // There are no driver licences, so the next line refuses even the correct password.
            Assert.Equal(0, dm.GetLicences().UserCount(PersonType.Driver));
            Assert.Null(dm.Login(driverUser.Username, Password));
            Assert.Null(dm.Login(driverUser.Username, "wrong1"));
            Assert.Null(dm.Login(operatorUser.Username, Password));
            // None of the refused attempts may leave a login row for either user.
            Assert.DoesNotContain(new LoginManager(Cs).LoadLogins().Cast<login>(), l => l.User.Id == driverUser.Id || l.User.Id == operatorUser.Id);
        }

        [Fact]
        public void SettingsFileIsWrittenAndReadBackWithThePassword()
        {
            // Mono reads HOME once at start, so the user's own settings file is kept and put back.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "melsalio_setup.xml");
            // The existing file is kept as bytes. The finally block writes it back, or deletes the
            // test's file when there was none before.
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                database d = TestDatabase();
                // The space and semicolon are characters that matter in a connection string, and
                // they must survive the file round trip.
                d.Password = "pa ss;word";
                d.SecKey = "key-1";
                UseDatabase(d);
                Assert.True(LoginManager.CreateDBFile());

                // Clearing the list before loading proves that LoadDBFile fills cache.Databases
                // from the file alone.
                cache.Databases.Clear();
                Assert.True(LoginManager.LoadDBFile());

                database loaded = cache.Databases.Default;
                Assert.Equal(d.Id, loaded.Id);
                Assert.Equal(Server.InitialCatalog, loaded.Databasename);
                Assert.Equal(Server.DataSource, loaded.Servername);
                Assert.Equal(dbConnectionTypes.SQL, loaded.Authentication);
                Assert.Equal("pa ss;word", loaded.Password);
                Assert.Equal("key-1", loaded.SecKey);
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(file, kept); else File.Delete(file);
            }
        }

        [Fact]
        public void DatabaseAndServerAreCheckedThroughMaster()
        {
            UseDatabase(TestDatabase());
            var lm = new LoginManager(Cs);
            Assert.True(lm.ServerOK);
            Assert.True(lm.DatabaseOK);

            // The same LoginManager reports a different DatabaseOK after the swap. The test
            // therefore expects the check to follow cache.Databases, not the connection string lm
            // was made with.
            UseDatabase(TestDatabase("no_such_db_" + Guid.NewGuid().ToString("N")));
            Assert.True(lm.ServerOK);
            Assert.False(lm.DatabaseOK);
        }

        [Fact]
        public void AttachDBMakesADatabaseFromADumpAndEndsItsLogins()
        {
            string name = "attached_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string dump = Path.GetTempFileName();
            // This leaves an active login in the dumped data, so the later empty LoadLogins shows
            // that attaching ends it.
            Assert.NotNull(new LoginManager(Cs).Login(SavedUser(PersonType.Operator).Username, Password)); // a login still active in the file
            var pgDump = new ProcessStartInfo("pg_dump", string.Format("--no-owner --no-privileges -f {0} {1}", dump, Server.InitialCatalog)) { UseShellExecute = false };
            // Each default is set only when that variable is missing from the environment, so a
            // caller's own values win.
            foreach (var v in new[] { "PGHOST=127.0.0.1", "PGPORT=5432", "PGUSER=postgres", "PGPASSWORD=postgres" })
                if (Environment.GetEnvironmentVariable(v.Split('=')[0]) == null) pgDump.EnvironmentVariables[v.Split('=')[0]] = v.Split('=')[1];
            // The attach cannot go ahead unless the dump finished with exit code 0.
            using (var p = Process.Start(pgDump)) { p.WaitForExit(); Assert.Equal(0, p.ExitCode); }

            // The cache points at the existing test database, while lm uses a connection string
            // for the new name.
            UseDatabase(TestDatabase());
            var lm = new LoginManager(TestDatabase(name).ConnectionString);
            try
            {
                lm.AttachDB(name, dump);   // copies the file beside master's, attaches it, then runs sp_clean_db in it

                // The attached file must lie in the same folder as master's data file, named after
                // the database with ".mdf" added.
                Assert.Equal(Path.Combine(Path.GetDirectoryName(HelpDb("master").Tables[1].Rows[0]["filename"].ToString()), name + ".mdf"),
                             HelpDb(name).Tables[1].Rows[0]["filename"].ToString());
                Assert.Empty(lm.LoadLogins());
                // Refreshing from the attached database must fill AppInfo, so the settings came
                // across in the dump.
                Assert.True(lm.RefreshCache());
                Assert.True(cache.AppInfo.Count > 0);
            }
            finally
            {
                File.Delete(dump);
                // The path is read before the drop, because sp_helpdb cannot report on a dropped
                // database.
                string copy = HelpDb(name).Tables[1].Rows[0]["filename"].ToString();
                // Pooled connections to the attached database are closed, so they do not keep it
                // in use.
                SqlConnection.ClearAllPools();
                Assert.True(lm.RunCommandScript(string.Format("DROP DATABASE \"{0}\" WITH (FORCE)", name)));
                File.Delete(copy);
                // The cache is reloaded from the test database, so later tests do not see the
                // attached copy's data.
                new LoginManager(Cs).RefreshCache();
            }
        }

        [Fact]
        public void DesktopUserLogsInIsAdminAndLogsOut()
        {
            user admin = SavedUser(PersonType.Operator, true);
            UseDatabase(TestDatabase());
            cache.currentLogin = Guid.NewGuid(); // a desktop program of its own: other tests logged in under the same key
            var lm = new LoginManager(Cs);

            Assert.Null(lm.Login(admin.Username, "wrong1"));
            login l = lm.Login(admin.Username, Password);
            // The login's key is the program's currentLogin as a string.
            Assert.Equal(cache.currentLogin.ToString(), l.Key);
            Assert.Equal(admin.Id, l.User.Id);

            Assert.True(lm.RefreshCache());
            Assert.True(lm.IsAdmin(admin.Username, Password));
            Assert.False(lm.IsAdmin(admin.Username, "wrong1"));

            // The first Logout ends the login. The second returns false because that key no longer
            // has a login.
            Assert.True(lm.Logout());
            Assert.Null(lm.LoadLogins().ByKey(l.Key));
            Assert.False(lm.Logout());
        }
    }
}
