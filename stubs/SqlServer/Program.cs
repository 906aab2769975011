// Stand-in for SQL Server: speaks on 127.0.0.1:1433 the part of TDS that the site's SqlClient uses, and hands
// each stored procedure call on to PostgreSQL, where the procedures are functions (Database/Loyality.sql):
// NAME with @IP_X = v becomes name(ip_x => v); output parameters take the columns of the same name of its row.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

// Accepts loopback connections, one thread each, and answers TDS requests by running the named
// function in PostgreSQL. Unlike SQL Server, it never reads the login's user or password, so any
// login is accepted, and its prelogin reply offers no encryption.
var db = NpgsqlDataSource.Create("Host=/var/run/postgresql;Database=loyality;Username=root");
byte[] collation = { 9, 4, 0xD0, 0, 0x34 };
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => { try { Serve(client.GetStream()); } catch (IOException) { } finally { client.Close(); } }).Start();
}

void Serve(Stream s)
{
    while (true)
    {
        var (type, message) = Read(s);
        var o = new BinaryWriter(new MemoryStream());
        // Only prelogin, login and RPC packets get an answer. Any other type, such as a SQL batch,
        // is read and dropped with no reply, where SQL Server would answer a batch with its
        // results.
        if (type == 0x12) // PRELOGIN: a version, and encryption not supported
            o.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
        else if (type == 0x10) // LOGIN7: LOGINACK for TDS 7.4, the packet size, the collation
        {
            Token(o, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(t, "Loyality"); t.Write(16); });
            Token(o, 0xE3, t => { t.Write((byte)4); BVar(t, "4096"); BVar(t, "4096"); });
            Token(o, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(collation); t.Write((byte)0); });
            Done(o, 0xFD);
        }
        else if (type == 3)
            Rpc(new BinaryReader(new MemoryStream(message)), o);
        else continue;
        Send(s, ((MemoryStream)o.BaseStream).ToArray());
    }
}

void Rpc(BinaryReader r, BinaryWriter o)
{
    r.ReadBytes(r.ReadInt32() - 4);
    var proc = Str(r, r.ReadUInt16());
    r.ReadUInt16();
    var inputs = new List<(string Name, object Value)>();
    var outputs = new List<(int Ordinal, string Name)>();
    while (r.BaseStream.Position < r.BaseStream.Length)
    {
        var name = Str(r, r.ReadByte());
        var output = (r.ReadByte() & 1) != 0;
        var value = Value(r);
        if (output) outputs.Add((inputs.Count + outputs.Count, name));
        else inputs.Add((name.TrimStart('@'), value));
    }
    try
    {
        using var cmd = db.CreateCommand($"select * from {proc}({string.Join(", ", inputs.Select((p, i) => $"{p.Name} => ${i + 1}"))})");
        foreach (var p in inputs) cmd.Parameters.Add(new NpgsqlParameter { Value = p.Value });
        using var reader = cmd.ExecuteReader();
        if (outputs.Count > 0 && reader.Read())
            foreach (var (ordinal, name) in outputs)
            {
                o.Write((byte)0xAC); o.Write((short)ordinal); BVar(o, name); o.Write((byte)1); o.Write(0); o.Write((short)1);
                NVarChar(o); Cell(o, false, reader[name.TrimStart('@').ToLowerInvariant()]);
            }
        else if (outputs.Count == 0)
        {
            o.Write((byte)0x81); o.Write((short)reader.FieldCount);
            for (var i = 0; i < reader.FieldCount; i++)
            {
                o.Write(0); o.Write((short)1);
                if (IsInt(reader, i)) o.Write(new byte[] { 0x26, 4 }); else NVarChar(o);
                BVar(o, reader.GetName(i));
            }
            while (reader.Read())
            {
                o.Write((byte)0xD1);
                for (var i = 0; i < reader.FieldCount; i++) Cell(o, IsInt(reader, i), reader[i]);
            }
        }
    }
    catch (Exception e)
    {
        var text = e is PostgresException p ? p.MessageText : e.Message;
        // Every failure comes back as error number 50000 with severity 16, whatever caused it,
        // where SQL Server reports each error under its own number.
        Token(o, 0xAA, t => { t.Write(50000); t.Write((byte)1); t.Write((byte)16); t.Write((short)text.Length); t.Write(Encoding.Unicode.GetBytes(text)); BVar(t, "Loyality"); BVar(t, proc); t.Write(1); });
    }
    Done(o, 0xFE);
}

object Value(BinaryReader r)
{
    var type = r.ReadByte();
    if (type == 0x26) // INTN
    {
        r.ReadByte();
        return r.ReadByte() == 0 ? DBNull.Value : r.ReadInt32();
    }
    if (type != 0xE7) throw new NotSupportedException("TDS type " + type);
    var max = r.ReadUInt16();
    r.ReadBytes(5);
    if (max != 0xFFFF)
    {
        var length = r.ReadUInt16();
        return length == 0xFFFF ? DBNull.Value : Str(r, length / 2);
    }
    if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
    var text = new MemoryStream(); // nvarchar(max): chunks up to one of length 0
    for (int length; (length = r.ReadInt32()) > 0;) text.Write(r.ReadBytes(length));
    return Encoding.Unicode.GetString(text.ToArray());
}

bool IsInt(NpgsqlDataReader reader, int i) => reader.GetFieldType(i) == typeof(int);

void NVarChar(BinaryWriter o) { o.Write((byte)0xE7); o.Write((short)8000); o.Write(collation); }

void Cell(BinaryWriter o, bool isInt, object value)
{
    if (isInt) { if (value is int n) { o.Write((byte)4); o.Write(n); } else o.Write((byte)0); return; }
    if (value is DBNull) { o.Write((ushort)0xFFFF); return; }
    var bytes = Encoding.Unicode.GetBytes(value is DateOnly date ? date.ToString("yyyy-MM-dd") : Convert.ToString(value, CultureInfo.InvariantCulture)!);
    o.Write((ushort)bytes.Length); o.Write(bytes);
}

// DONE tokens here never set the count bit or a row count, even after rows were sent, where SQL
// Server can report the number of rows.
void Done(BinaryWriter o, byte token) { o.Write(token); o.Write(new byte[12]); } // status, command and row count all 0

void Token(BinaryWriter o, byte token, Action<BinaryWriter> body)
{
    var t = new BinaryWriter(new MemoryStream());
    body(t);
    o.Write(token); o.Write((short)t.BaseStream.Length); o.Write(((MemoryStream)t.BaseStream).ToArray());
}

void BVar(BinaryWriter o, string text) { o.Write((byte)text.Length); o.Write(Encoding.Unicode.GetBytes(text)); }

string Str(BinaryReader r, int chars) => Encoding.Unicode.GetString(r.ReadBytes(chars * 2));

(byte, byte[]) Read(Stream s)
{
    var message = new MemoryStream();
    var header = new byte[8];
    do
    {
        s.ReadExactly(header);
        var body = new byte[(header[2] << 8 | header[3]) - 8];
        s.ReadExactly(body);
        message.Write(body);
    } while ((header[1] & 1) == 0);
    return (header[0], message.ToArray());
}

void Send(Stream s, byte[] data)
{
    for (int at = 0, id = 1; ; id++)
    {
        var n = Math.Min(4088, data.Length - at);
        var last = at + n == data.Length;
        s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0 });
        s.Write(data, at, n);
        at += n;
        if (last) return;
    }
}
