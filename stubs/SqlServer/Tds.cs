// SQL Server stand-in for this project's tests and runs: speaks TDS 7.4 (the part Mono's
// System.Data.SqlClient uses) and runs each request on PostgreSQL.
// This file: TDS packets, and reading/writing the values and tokens of a message.
using System.Text;

namespace SqlServerStandIn;

record Message(byte Type, byte Status, byte[] Data);

static class Packets
{
    // One whole message: the packets up to the one marked END_OF_MESSAGE. Null when the client hung up.
    public static Message? Read(Stream s)
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!ReadFull(s, header)) return null;
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFull(s, body)) return null;
            if (first) { type = header[0]; status = header[1]; }
            data.Write(body);
            if ((header[1] & 1) != 0) return new Message(type, status, data.ToArray());
        }
    }

    static bool ReadFull(Stream s, byte[] b)
    {
        for (int n = 0, got; n < b.Length; n += got)
            if ((got = s.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    // Sends data as packets of type 4 (tabular result) of at most size bytes each.
    public static void Write(Stream s, byte[] data, int size)
    {
        var m = new MemoryStream();
        byte id = 1;
        int off = 0;
        do
        {
            int n = Math.Min(size - 8, data.Length - off);
            bool last = off + n == data.Length;
            m.Write([4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0]);
            m.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        s.Write(m.GetBuffer(), 0, (int)m.Length);
        s.Flush();
    }
}

// Reads the little-endian values of a request.
class TdsReader(byte[] d)
{
    public int Pos;
    public bool More => Pos < d.Length;
    public byte Peek() => d[Pos];
    public byte Byte() => d[Pos++];
    public ushort UShort() { Pos += 2; return BitConverter.ToUInt16(d, Pos - 2); }
    public int Int() { Pos += 4; return BitConverter.ToInt32(d, Pos - 4); }
    public long Long() { Pos += 8; return BitConverter.ToInt64(d, Pos - 8); }
    public byte[] Bytes(int n) { Pos += n; return d[(Pos - n)..Pos]; }
    public string UStr(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarchar() => UStr(Byte());
    public string Rest() => UStr((d.Length - Pos) / 2);

    // ALL_HEADERS (transaction descriptor and the like): skipped.
    public void SkipHeaders() => Pos += BitConverter.ToInt32(d, Pos);

    // A PARTLENGTH value: total length, then chunks each with its length, ended by a zero chunk.
    public byte[]? Plp()
    {
        if (Long() == -1) return null;
        var m = new MemoryStream();
        for (int n; (n = Int()) != 0;) m.Write(Bytes(n));
        return m.ToArray();
    }
}

// Builds a response: values and the tokens the stand-in sends.
class TdsWriter
{
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    readonly MemoryStream m = new();

    public byte[] ToArray() => m.ToArray();
    public void Byte(int b) => m.WriteByte((byte)b);
    public void UShort(int v) => m.Write(BitConverter.GetBytes((ushort)v));
    public void Int(int v) => m.Write(BitConverter.GetBytes(v));
    public void Long(long v) => m.Write(BitConverter.GetBytes(v));
    public void Bytes(byte[] b) => m.Write(b);
    public void BVarchar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void Done(int token, int status, int curCmd, long count)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        Byte(0xE3); UShort(3 + 2 * (newValue.Length + oldValue.Length)); Byte(type);
        BVarchar(newValue); BVarchar(oldValue);
    }

    public void EnvChange(int type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length); Byte(type);
        Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue);
    }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        Byte(0xAD); UShort(1 + 4 + 1 + 2 * prog.Length + 4);
        Byte(1); Bytes([0x74, 0x00, 0x00, 0x04]); // TDS 7.4
        BVarchar(prog); Bytes([11, 0, 0, 0]);     // version 11.0
    }

    public void Error(int number, string message)
    {
        if (message.Length > 4000) message = message[..4000];
        const string server = "standin";
        Byte(0xAA); UShort(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4);
        Int(number); Byte(1); Byte(16);
        UShort(message.Length); Bytes(Encoding.Unicode.GetBytes(message));
        BVarchar(server); BVarchar(""); Int(1);
    }

    public void ReturnStatus(int value) { Byte(0x79); Int(value); }
}
