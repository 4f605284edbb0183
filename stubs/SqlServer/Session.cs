// SQL Server stand-in for this project's tests and runs: speaks TDS 7.4 (the part Mono's
// System.Data.SqlClient uses) and runs each request on PostgreSQL.
// This file: one client connection, with its PostgreSQL connection and open transaction:
// PRELOGIN, LOGIN7, SQL batches, RPCs (stored procedures, sp_executesql, and SQL Server's own
// sp_helpdb and sp_attach_single_file_db), transaction requests.
using System.Data;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

class Session(Socket socket, string pgBase, bool trace)
{
    NpgsqlConnection? pg;
    NpgsqlTransaction? tx;
    long txId;
    int packetSize = 4096;

    public void Run()
    {
        try
        {
            using var s = new NetworkStream(socket, ownsSocket: true);
            while (Packets.Read(s) is { } msg)
            {
                var w = new TdsWriter();
                int size = packetSize; // a login's answer still goes in the old packet size
                var r = new TdsReader(msg.Data);
                try
                {
                    if ((msg.Status & 0x08) != 0) EndTransaction(false); // RESETCONNECTION (0x10, RESETCONNECTIONSKIPTRAN, keeps it)
                    switch (msg.Type)
                    {
                        case 18: PreLogin(w); break;
                        case 16: Login(msg.Data, w); break;
                        case 1: r.SkipHeaders(); Execute(w, false, new NpgsqlCommand(r.Rest(), pg), true); break;
                        case 3: Rpc(r, w); break;
                        case 14: TransactionRequest(r, w); break;
                        case 6: w.Done(0xFD, 0x20, 0, 0); break; // ATTENTION acknowledged
                        default: throw new NotSupportedException($"TDS packet type {msg.Type}");
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    Fail(w = new TdsWriter(), e, 0xFD);
                }
                Packets.Write(s, w.ToArray(), size);
            }
        }
        catch (Exception e) { Console.Error.WriteLine($"connection ended: {e.Message}"); }
        finally
        {
            try { EndTransaction(false); } catch { }
            pg?.Dispose();
        }
    }

    static void PreLogin(TdsWriter w)
    {
        // Options (token, offset, length; big-endian): VERSION, ENCRYPTION, INSTOPT, THREADID, MARS.
        w.Bytes([0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF]);
        w.Bytes([11, 0, 0, 0, 0, 0, /* encryption NOT_SUP */ 2, /* instance ok */ 0, /* no MARS */ 0]);
    }

    void Login(byte[] d, TdsWriter w)
    {
        int requested = BitConverter.ToInt32(d, 8);
        string db = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), 2 * BitConverter.ToUInt16(d, 70));
        if (db == "") db = "master";
        var cs = new NpgsqlConnectionStringBuilder(pgBase) { Database = db == "master" ? "postgres" : db, Pooling = false };
        pg = new NpgsqlConnection(cs.ConnectionString);
        try { pg.Open(); }
        catch (Exception e)
        {
            // 18456 (login failed), so that SqlClient does not retry until its connect timeout
            w.Error(18456, $"Cannot open database \"{db}\" requested by the login. The login failed. {e.Message}");
            w.Done(0xFD, 2, 0, 0);
            return;
        }
        w.EnvChange(1, db, "master");
        w.EnvChange(2, "us_english", "");
        w.EnvChange(7, TdsWriter.Collation, []);
        w.LoginAck();
        if (requested >= 512) packetSize = Math.Min(requested, 32767);
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(0xFD, 0, 0, 0);
    }

    void Rpc(TdsReader r, TdsWriter w)
    {
        r.SkipHeaders();
        int nameLength = r.UShort();
        int procId = nameLength == 0xFFFF ? r.UShort() : 0;
        string proc = procId == 0 ? r.UStr(nameLength) : "";
        r.UShort(); // option flags
        var ps = new List<Param>();
        while (r.More && r.Peek() < 0x80) ps.Add(ParamReader.Read(r)); // 0xFF/0x80 would start a further RPC: not used
        NpgsqlCommand cmd;
        if (procId == 10) // sp_executesql: statement, parameter declarations, then the parameters
        {
            cmd = new NpgsqlCommand((string)ps[0].Value!, pg);
            foreach (var p in ps.Skip(2))
                cmd.Parameters.Add(new NpgsqlParameter(p.Name.TrimStart('@'), p.Type == NpgsqlDbType.Text ? NpgsqlDbType.Unknown : p.Type) { Value = p.Value ?? DBNull.Value }); // text as SQL Server converts it: to the column's type
        }
        else if (procId != 0) throw new NotSupportedException($"RPC procedure id {procId}");
        else // stored procedure sp_x @A_B, @C -> SELECT * FROM sp_x(p_a_b => $1, p_c => $2); output parameters left out
        {
            var args = ps.Where(p => !(p.ByRef && p.Value == null)).ToList();
            string name = proc.Replace("[", "").Replace("]", "");
            if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name[4..];
            string? Arg(string n) => args.FirstOrDefault(p => p.Name.Equals(n, StringComparison.OrdinalIgnoreCase))?.Value as string;
            if (name.Equals("sp_helpdb", StringComparison.OrdinalIgnoreCase)) { HelpDb(w, Arg("@dbname")); return; }
            if (name.Equals("sp_attach_single_file_db", StringComparison.OrdinalIgnoreCase)) { AttachFile(w, Arg("@dbname")!, Arg("@physname")!); return; }
            var named = args.Select((p, i) => $"p_{p.Name.TrimStart('@').ToLowerInvariant()} => ${i + 1}");
            cmd = new NpgsqlCommand($"SELECT * FROM {name}({string.Join(", ", named)})", pg);
            foreach (var p in args) cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = p.Type, Value = p.Value ?? DBNull.Value });
        }
        Execute(w, true, cmd, procId == 10);
    }

    // SQL Server's own system procedures, as LoginManager's desktop set-up uses them. A database "lives in"
    // the file <name>.mdf of the stand-in's folder; "master" is PostgreSQL's database postgres.
    static string DatabaseFile(string name) => Path.Combine(AppContext.BaseDirectory, name + ".mdf");

    // sp_helpdb [@dbname]: the databases; for @dbname, that one and then its file (an error when it does not exist).
    void HelpDb(TdsWriter w, string? dbname)
    {
        string? db = dbname == "master" ? "postgres" : dbname;
        if (db != null)
        {
            using var check = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @db", pg);
            check.Parameters.AddWithValue("db", db);
            if (check.ExecuteScalar() == null)
            {
                Fail(w, new Exception($"The database '{dbname}' does not exist. Supply a valid database name."), 0xFE);
                return;
            }
        }
        var cmd = new NpgsqlCommand("SELECT CASE datname WHEN 'postgres' THEN 'master' ELSE datname END AS name FROM pg_database"
            + " WHERE NOT datistemplate AND (@db::text IS NULL OR datname = @db) ORDER BY 1", pg);
        cmd.Parameters.AddWithValue("db", (object?)db ?? DBNull.Value);
        if (dbname != null)
        {
            cmd.CommandText += "; SELECT @name AS name, 1 AS fileid, @file AS filename, 'PRIMARY' AS filegroup, 'data only' AS usage";
            cmd.Parameters.AddWithValue("name", dbname);
            cmd.Parameters.AddWithValue("file", DatabaseFile(dbname));
        }
        Execute(w, true, cmd, false);
    }

    // sp_attach_single_file_db @dbname, @physname: creates the database and runs the file (PostgreSQL's plain
    // SQL dump of a database) in it with psql; the database is dropped again when the file fails.
    void AttachFile(TdsWriter w, string dbname, string physname)
    {
        try
        {
            string quoted = "\"" + dbname.Replace("\"", "\"\"") + "\"";
            using (var create = new NpgsqlCommand($"CREATE DATABASE {quoted}", pg)) create.ExecuteNonQuery();
            var cs = new NpgsqlConnectionStringBuilder(pgBase);
            var psql = new System.Diagnostics.ProcessStartInfo("psql", ["-q", "-X", "-v", "ON_ERROR_STOP=1", "-d", dbname, "-f", physname])
                { RedirectStandardError = true, RedirectStandardOutput = true };
            psql.Environment["PGHOST"] = cs.Host; psql.Environment["PGPORT"] = cs.Port.ToString();
            psql.Environment["PGUSER"] = cs.Username; psql.Environment["PGPASSWORD"] = cs.Password;
            using var run = System.Diagnostics.Process.Start(psql)!;
            run.StandardOutput.ReadToEndAsync();
            string errors = run.StandardError.ReadToEnd();
            run.WaitForExit();
            if (run.ExitCode != 0)
            {
                using (var drop = new NpgsqlCommand($"DROP DATABASE {quoted}", pg)) drop.ExecuteNonQuery();
                throw new Exception($"Could not attach '{physname}' as '{dbname}': {errors.Trim()}");
            }
            w.ReturnStatus(0);
            w.Done(0xFE, 0, 0, 0);
        }
        catch (Exception e) when (e is not IOException)
        {
            Fail(w, e, 0xFE);
        }
    }

    // Runs a request. In the client's transaction it runs under a savepoint, so that a failed
    // statement leaves the transaction usable as in SQL Server; an RPC outside one gets a
    // transaction of its own, since refcursors live only inside a transaction.
    void Execute(TdsWriter w, bool rpc, NpgsqlCommand cmd, bool countRows)
    {
        if (trace) Console.WriteLine($"{cmd.CommandText} [{string.Join(", ", cmd.Parameters.Select(p => p.Value))}]");
        int done = rpc ? 0xFE : 0xFD;
        var local = rpc && tx == null ? pg!.BeginTransaction() : null;
        try
        {
            tx?.Save("tds_request");
            long affected = Results(w, rpc, cmd, countRows);
            local?.Commit();
            tx?.Release("tds_request");
            if (rpc) w.ReturnStatus(0);
            w.Done(done, affected >= 0 ? 0x10 : 0, 0, Math.Max(affected, 0));
        }
        catch (Exception e) when (e is not IOException)
        {
            try { local?.Rollback(); tx?.Rollback("tds_request"); } catch { }
            if (trace) Console.WriteLine($"  error: {e.Message}");
            Fail(w, e, done);
        }
        finally
        {
            local?.Dispose();
            cmd.Dispose();
        }
    }

    // Sends each result set (each cursor's rows, for a set of refcursors); returns the rows affected
    // (for SQL text; -1 for a stored procedure).
    long Results(TdsWriter w, bool rpc, NpgsqlCommand cmd, bool countRows)
    {
        var sets = new List<ResultSet>();
        long affected;
        using (var r = cmd.ExecuteReader())
        {
            do if (r.FieldCount > 0) sets.Add(ResultSet.Read(r)); while (r.NextResult());
            affected = countRows ? r.RecordsAffected : -1; // a procedure's changes are not known
        }
        foreach (var set in sets.Where(s => !s.IsVoid))
            foreach (var s in set.IsCursors ? set.Rows.Where(c => c[0] != null).Select(c => Fetch((string)c[0]!)) : [set])
            {
                s.Write(w);
                w.Done(rpc ? 0xFF : 0xFD, 0x11, 0xC1, s.Rows.Count); // MORE | COUNT, SELECT
            }
        return affected;
    }

    ResultSet Fetch(string cursor)
    {
        using var cmd = new NpgsqlCommand($"FETCH ALL FROM \"{cursor.Replace("\"", "\"\"")}\"", pg);
        using var r = cmd.ExecuteReader();
        return ResultSet.Read(r);
    }

    void TransactionRequest(TdsReader r, TdsWriter w)
    {
        r.SkipHeaders();
        int request = r.UShort();
        var id = BitConverter.GetBytes(txId);
        switch (request)
        {
            case 5: // begin: isolation level, name
                int level = r.Byte();
                EndTransaction(false);
                tx = pg!.BeginTransaction(level switch { 3 => IsolationLevel.RepeatableRead, 4 => IsolationLevel.Serializable, _ => IsolationLevel.ReadCommitted });
                w.EnvChange(8, BitConverter.GetBytes(++txId), []);
                break;
            case 7: // commit
            case 8: // rollback (to a savepoint, when named)
                string name = r.BVarchar();
                if (request == 8 && name != "" && tx != null) { tx.Rollback(name); break; }
                EndTransaction(request == 7);
                w.EnvChange(request == 7 ? 9 : 10, [], id);
                break;
            case 9: // save
                tx?.Save(r.BVarchar());
                break;
            default: throw new NotSupportedException($"transaction request {request}");
        }
        w.Done(0xFD, 0, 0, 0);
    }

    // An error the client throws as SqlException: 2627 for a unique violation, else 50000.
    static void Fail(TdsWriter w, Exception e, int doneToken)
    {
        w.Error(e is PostgresException { SqlState: "23505" } ? 2627 : 50000, (e as PostgresException)?.MessageText ?? e.Message);
        w.Done(doneToken, 2, 0, 0); // DONE_ERROR
    }

    void EndTransaction(bool commit)
    {
        if (tx == null) return;
        try { if (commit) tx.Commit(); else tx.Rollback(); }
        finally { tx.Dispose(); tx = null; }
    }
}
