// SQL Server stand-in for this project's tests and runs: speaks TDS 7.4 (the part Mono's
// System.Data.SqlClient uses) and runs each request on PostgreSQL.
// This file: settings and the listener; each client connection gets its own thread (Session).
//   SqlServerStandIn [--port N] [--pg "Npgsql connection string"] [--trace]
// Defaults: port 1433 (or env SQLSERVER_PORT); PostgreSQL from env PGHOST, PGPORT, PGUSER,
// PGPASSWORD (defaults 127.0.0.1, 5432, postgres, postgres); keys in --pg override those.
using System.Net;
using System.Net.Sockets;

string? Arg(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

int port = int.Parse(Arg("--port") ?? Env("SQLSERVER_PORT", "1433"));
string pg = $"Host={Env("PGHOST", "127.0.0.1")};Port={Env("PGPORT", "5432")};Username={Env("PGUSER", "postgres")};"
    + $"Password={Env("PGPASSWORD", "postgres")};" + (Arg("--pg") ?? "");
bool trace = args.Contains("--trace");

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var socket = listener.AcceptSocket();
    socket.NoDelay = true;
    new Thread(new SqlServerStandIn.Session(socket, pg, trace).Run) { IsBackground = true }.Start();
}
