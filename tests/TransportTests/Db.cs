using System;
using TransportEntities;
using TransportProcesses;

// The cache and the site's settings are shared: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TransportTests
{
    /// <summary>
    /// The database the tests use: transport_db through the SQL Server stand-in, or TRANSPORT_CS.
    /// The cache is filled once from it, as the web site does at its start.
    /// </summary>
    public static class Db
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("TRANSPORT_CS")
            ?? "Data Source=127.0.0.1,1433;Initial Catalog=transport_db;User ID=sa;Password=x";

        private static bool loaded;

        public static string Cached()
        {
            lock (typeof(Db))
            {
                if (!loaded) loaded = cache.Refresh(new ClientManager(ConnectionString).GetCache());
            }
            return ConnectionString;
        }

        /// <summary>A setting as the database holds it (the default when it has none).</summary>
        public static applicationInfo Setting(string name, string def)
        {
            return new ConfigManager(Cached()).GetAppData(null, name).GetByValueName(name, def);
        }
    }
}
