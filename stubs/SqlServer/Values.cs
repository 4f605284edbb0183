// SQL Server stand-in for this project's tests and runs: speaks TDS 7.4 (the part Mono's
// System.Data.SqlClient uses) and runs each request on PostgreSQL.
// This file: RPC parameter values in (TDS type -> PostgreSQL type) and result sets out
// (PostgreSQL column -> TDS COLMETADATA and ROW tokens).
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

record Param(string Name, bool ByRef, NpgsqlDbType Type, object? Value);

static class ParamReader
{
    static readonly DateTime Epoch = new(1900, 1, 1);
    static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252)!; // the collation's code page

    // Fixed-length TDS types, as the nullable type and length they stand for.
    static readonly Dictionary<byte, (byte Type, int Len)> Fixed = new()
    {
        [0x30] = (0x26, 1), [0x34] = (0x26, 2), [0x38] = (0x26, 4), [0x7F] = (0x26, 8), // tinyint..bigint
        [0x32] = (0x68, 1), [0x3B] = (0x6D, 4), [0x3E] = (0x6D, 8),                    // bit, real, float
        [0x3A] = (0x6F, 4), [0x3D] = (0x6F, 8), [0x7A] = (0x6E, 4), [0x3C] = (0x6E, 8), // datetimes, money
    };

    // One RPC parameter: name, status flags, TYPE_INFO, value.
    public static Param Read(TdsReader r)
    {
        string name = r.BVarchar();
        bool byRef = (r.Byte() & 1) != 0;
        byte type = r.Byte();
        var (t, v) = ReadValue(r, type);
        return new Param(name, byRef, t, v);
    }

    static (NpgsqlDbType, object?) ReadValue(TdsReader r, byte type)
    {
        switch (type)
        {
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: // varchar, char, nvarchar, nchar (max: PLP)
            {
                bool max = r.UShort() == 0xFFFF;
                r.Bytes(5); // collation
                var b = max ? r.Plp() : ShortLen(r);
                var enc = type >= 0xE7 ? Encoding.Unicode : Ansi;
                return (NpgsqlDbType.Text, b == null ? null : enc.GetString(b));
            }
            case 0xA5: case 0xAD: // varbinary, binary (max: PLP)
                return (NpgsqlDbType.Bytea, r.UShort() == 0xFFFF ? r.Plp() : ShortLen(r));
            case 0x23: case 0x63: case 0x22: // text, ntext, image
            {
                r.Int();
                if (type != 0x22) r.Bytes(5);
                int n = r.Int();
                var b = n == -1 ? null : r.Bytes(n);
                if (type == 0x22) return (NpgsqlDbType.Bytea, b);
                return (NpgsqlDbType.Text, b == null ? null : (type == 0x63 ? Encoding.Unicode : Ansi).GetString(b));
            }
            case 0x6A: case 0x6C: // decimal, numeric
            {
                r.Byte(); r.Byte();
                byte scale = r.Byte();
                int n = r.Byte();
                if (n == 0) return (NpgsqlDbType.Numeric, null);
                bool negative = r.Byte() == 0;
                var mag = new byte[16];
                Array.Copy(r.Bytes(n - 1), mag, n - 1);
                int Part(int i) => BitConverter.ToInt32(mag, i * 4);
                return (NpgsqlDbType.Numeric, new decimal(Part(0), Part(1), Part(2), negative, scale));
            }
        }
        int maxLen, len;
        if (Fixed.TryGetValue(type, out var f)) { type = f.Type; maxLen = len = f.Len; }
        else { maxLen = r.Byte(); len = r.Byte(); }
        var d = r.Bytes(len);
        object? v = null;
        switch (type)
        {
            case 0x24: // uniqueidentifier
                return (NpgsqlDbType.Uuid, len == 0 ? null : new Guid(d));
            case 0x26: // tinyint, smallint, int, bigint
                if (len > 0) v = len switch { 1 => (object)(short)d[0], 2 => BitConverter.ToInt16(d), 4 => BitConverter.ToInt32(d), _ => BitConverter.ToInt64(d) };
                return (maxLen switch { 8 => NpgsqlDbType.Bigint, 4 => NpgsqlDbType.Integer, _ => NpgsqlDbType.Smallint }, v);
            case 0x68: // bit
                return (NpgsqlDbType.Boolean, len == 0 ? null : d[0] != 0);
            case 0x6D: // real, float
                if (len > 0) v = len == 4 ? (object)BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
                return (maxLen == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double, v);
            case 0x6E: // smallmoney, money (hi 32 bits first)
                if (len > 0) v = (len == 4 ? BitConverter.ToInt32(d) : (long)BitConverter.ToInt32(d) << 32 | BitConverter.ToUInt32(d, 4)) / 10000m;
                return (NpgsqlDbType.Numeric, v);
            case 0x6F: // smalldatetime (days, minutes), datetime (days, 1/300 s)
                if (len == 4) v = Epoch.AddDays(BitConverter.ToUInt16(d)).AddMinutes(BitConverter.ToUInt16(d, 2));
                if (len == 8) v = Epoch.AddDays(BitConverter.ToInt32(d)).AddMilliseconds((int)(BitConverter.ToUInt32(d, 4) * 10 / 3.0 + 0.5));
                return (NpgsqlDbType.Timestamp, v);
        }
        // Any other parameter type ends here with NotSupportedException, so date, time, datetime2
        // and similar parameters that SQL Server accepts are refused by this stub.
        throw new NotSupportedException($"parameter type 0x{type:X2}");
    }

    static byte[]? ShortLen(TdsReader r)
    {
        int n = r.UShort();
        return n == 0xFFFF ? null : r.Bytes(n);
    }
}

// A result set read whole from PostgreSQL. Kinds: g uniqueidentifier, s smallint, i int, l bigint,
// b bit, d datetime, f float, r real, m decimal, y varbinary(max), t nvarchar(max).
class ResultSet
{
    public List<(string Name, char Kind, string PgType)> Columns = [];
    public List<object?[]> Rows = [];

    public bool IsCursors => Columns is [{ PgType: "refcursor" }];
    public bool IsVoid => Columns is [{ PgType: "void" }];

    public static ResultSet Read(NpgsqlDataReader r)
    {
        var set = new ResultSet();
        for (int i = 0; i < r.FieldCount; i++)
        {
            var t = r.GetFieldType(i);
            char kind = t == typeof(Guid) ? 'g' : t == typeof(short) ? 's' : t == typeof(int) ? 'i'
                : t == typeof(long) ? 'l' : t == typeof(bool) ? 'b' : t == typeof(DateTime) || t == typeof(DateOnly) ? 'd'
                : t == typeof(double) ? 'f' : t == typeof(float) ? 'r' : t == typeof(decimal) ? 'm'
                : t == typeof(byte[]) ? 'y' : 't';
            set.Columns.Add((r.GetName(i), kind, r.GetDataTypeName(i)));
        }
        if (set.IsVoid) return set;
        while (r.Read())
        {
            var row = new object?[r.FieldCount];
            for (int i = 0; i < row.Length; i++)
                row[i] = r.IsDBNull(i) ? null : set.Columns[i].Kind == 't' ? Convert.ToString(r.GetValue(i)) : r.GetValue(i);
            set.Rows.Add(row);
        }
        return set;
    }

    public void Write(TdsWriter w)
    {
        // decimal: precision 38, the largest scale among the column's values (PostgreSQL keeps a
        // numeric(p,s) column's values at scale s).
        var scales = Columns.Select((c, i) => c.Kind == 'm' ? Rows.Select(row => row[i] is decimal x ? (int)x.Scale : 0).DefaultIfEmpty(0).Max() : 0).ToArray();
        // SQL Server sends each decimal column's declared precision and scale; this stub sends
        // precision 38 and a scale taken from the rows, which is 0 when there are no rows.
        w.Byte(0x81); w.UShort(Columns.Count);
        for (int i = 0; i < Columns.Count; i++)
        {
            // Every column is marked nullable with user type 0, whereas SQL Server sets the
            // nullable flag from each column's definition.
            w.Int(0); w.UShort(1); // user type; flags: nullable
            switch (Columns[i].Kind)
            {
                case 'g': w.Byte(0x24); w.Byte(16); break;
                case 's': w.Byte(0x26); w.Byte(2); break;
                case 'i': w.Byte(0x26); w.Byte(4); break;
                case 'l': w.Byte(0x26); w.Byte(8); break;
                case 'b': w.Byte(0x68); w.Byte(1); break;
                case 'd': w.Byte(0x6F); w.Byte(8); break;
                case 'f': w.Byte(0x6D); w.Byte(8); break;
                case 'r': w.Byte(0x6D); w.Byte(4); break;
                case 'm': w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(scales[i]); break;
                case 'y': w.Byte(0xA5); w.UShort(0xFFFF); break;
                default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(TdsWriter.Collation); break;
            }
            w.BVarchar(Columns[i].Name);
        }
        foreach (var row in Rows)
        {
            w.Byte(0xD1);
            for (int i = 0; i < row.Length; i++) WriteValue(w, Columns[i].Kind, row[i], scales[i]);
        }
    }

    static void WriteValue(TdsWriter w, char kind, object? v, int scale)
    {
        if (v == null)
        {
            if (kind is 'y' or 't') w.Long(-1); else w.Byte(0);
            return;
        }
        switch (kind)
        {
            case 'g': w.Byte(16); w.Bytes(((Guid)v).ToByteArray()); break;
            case 's': w.Byte(2); w.Bytes(BitConverter.GetBytes((short)v)); break;
            case 'i': w.Byte(4); w.Int((int)v); break;
            case 'l': w.Byte(8); w.Long((long)v); break;
            case 'b': w.Byte(1); w.Byte((bool)v ? 1 : 0); break;
            case 'f': w.Byte(8); w.Bytes(BitConverter.GetBytes((double)v)); break;
            case 'r': w.Byte(4); w.Bytes(BitConverter.GetBytes((float)v)); break;
            case 'd':
                var dt = v is DateOnly day ? day.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                w.Byte(8); w.Int((dt.Date - new DateTime(1900, 1, 1)).Days);
                w.Int((int)(dt.TimeOfDay.TotalMilliseconds * 0.3 + 0.5));
                break;
            case 'm':
                var m = (decimal)v;
                if (m.Scale < scale) m += new decimal(0, 0, 0, false, (byte)scale); // adding 0.00.. raises the scale
                var bits = decimal.GetBits(m);
                w.Byte(17); w.Byte(m < 0 ? 0 : 1); w.Int(bits[0]); w.Int(bits[1]); w.Int(bits[2]); w.Int(0);
                break;
            default:
                var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                w.Long(b.Length);
                if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
                w.Int(0);
                break;
        }
    }
}
