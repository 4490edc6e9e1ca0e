// Stand-in for SQL Server, which does not run on these machines. It speaks as much TDS as the
// SqlClient of .NET Framework and Mono needs (PRELOGIN without encryption, LOGIN7 for any user,
// SQL batches) and hands each statement to SQLite:
//   dotnet run --project stubs/SqlServer -- PORT DATADIR
// A name DB..TABLE is table TABLE in DATADIR/DB.db; a name without a database is in DATADIR/master.db.
// Every column comes back as NVARCHAR; SET statements are taken without effect.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

int port = int.Parse(args[0]);
string dataDir = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
Directory.CreateDirectory(dataDir);
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, data in {dataDir}");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new TdsSession(client, dataDir).Run());
}

class TdsSession
{
    const int PacketSize = 4096;
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly SqliteConnection db;
    readonly string dataDir;
    readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public TdsSession(TcpClient client, string dataDir)
    {
        this.client = client;
        this.dataDir = dataDir;
        stream = client.GetStream();
        db = new SqliteConnection("Pooling=False;Data Source=" + Path.Combine(dataDir, "master.db"));
    }

    public void Run()
    {
        try
        {
            db.Open();
            while (true)
            {
                (byte type, byte[] payload) = ReadMessage();
                // RPC requests (type 0x03) get an error here, while SQL Server runs them.
                // SqlClient sends RPC for commands with parameters and for stored procedures.
                if (type == 0x12) Send(PreLoginAnswer());
                else if (type == 0x10) Send(LoginAnswer());
                else if (type == 0x01) Send(Batch(payload));
                else if (type == 0x06) Send(Done(0x20, 0));
                else Send(Error("TDS message type " + type + " is not supported"));
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        finally
        {
            db.Dispose();
            client.Dispose();
        }
    }

    (byte, byte[]) ReadMessage()
    {
        MemoryStream message = new MemoryStream();
        byte type, status;
        do
        {
            byte[] header = ReadExactly(8);
            type = header[0];
            status = header[1];
            int length = (header[2] << 8) | header[3];
            message.Write(ReadExactly(length - 8));
        } while ((status & 0x01) == 0);
        return (type, message.ToArray());
    }

    byte[] ReadExactly(int count)
    {
        byte[] buffer = new byte[count];
        stream.ReadExactly(buffer, 0, count);
        return buffer;
    }

    void Send(byte[] payload)
    {
        int offset = 0, packetId = 1;
        do
        {
            int chunk = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + chunk >= payload.Length;
            int length = chunk + 8;
            byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)(length >> 8), (byte)length, 0, 0, (byte)packetId++, 0 };
            stream.Write(header);
            stream.Write(payload, offset, chunk);
            offset += chunk;
        } while (offset < payload.Length);
    }

    static byte[] PreLoginAnswer()
    {
        // Options VERSION (12.0), ENCRYPTION (not supported), INSTOPT, THREADID (empty), MARS (off).
        byte[] version = { 12, 0, 0, 0, 0, 0 };
        byte[][] values = { version, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[0], new byte[] { 0x00 } };
        MemoryStream answer = new MemoryStream();
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            answer.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)(values[i].Length >> 8), (byte)values[i].Length });
            offset += values[i].Length;
        }
        answer.WriteByte(0xFF);
        foreach (byte[] value in values) answer.Write(value);
        return answer.ToArray();
    }

    /// <summary>
    /// LOGIN7 is answered without reading its payload, so any user name and password succeed and no
    /// database is switched to. SQL Server instead checks the login and moves to the requested
    /// database. Here, names without a database always go to master.db.
    /// </summary>
    static byte[] LoginAnswer()
    {
        TokenWriter w = new TokenWriter();
        // ENVCHANGE: packet size.
        byte[] size = Encoding.Unicode.GetBytes(PacketSize.ToString());
        w.Byte(0xE3); w.UShort(1 + 1 + size.Length + 1 + size.Length); w.Byte(4);
        w.Byte((byte)(size.Length / 2)); w.Bytes(size); w.Byte((byte)(size.Length / 2)); w.Bytes(size);
        // LOGINACK: SQL interface, TDS 7.4, program name, server version 12.0.
        byte[] name = Encoding.Unicode.GetBytes("SqlServerStandIn");
        w.Byte(0xAD); w.UShort(1 + 4 + 1 + name.Length + 4); w.Byte(1);
        w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.Byte((byte)(name.Length / 2)); w.Bytes(name); w.Bytes(new byte[] { 12, 0, 0, 0 });
        w.Bytes(Done(0x00, 0));
        return w.ToArray();
    }

    byte[] Batch(byte[] payload)
    {
        int headers = BitConverter.ToInt32(payload, 0);
        if (headers < 4 || headers > payload.Length) headers = 0;
        string sql = Encoding.Unicode.GetString(payload, headers, payload.Length - headers);
        TokenWriter w = new TokenWriter();
        List<string> statements = Split(sql);
        for (int i = 0; i < statements.Count; i++)
        {
            ushort more = (ushort)(i < statements.Count - 1 ? 0x01 : 0x00);
            string statement = statements[i];
            if (Regex.IsMatch(statement, @"^\s*SET\s", RegexOptions.IgnoreCase))
            {
                w.Bytes(Done(more, 0));
                continue;
            }
            try
            {
                using SqliteCommand command = db.CreateCommand();
                // The statement reaches SQLite with only its DB..TABLE names changed. So T-SQL
                // that SQLite lacks, such as TOP or GETDATE(), fails here, though SQL Server
                // accepts it.
                command.CommandText = Rewrite(statement);
                using SqliteDataReader reader = command.ExecuteReader();
                if (reader.FieldCount > 0)
                {
                    w.Bytes(Rows(reader, out long count));
                    w.Bytes(Done((ushort)(0x10 | more), count));
                }
                else
                {
                    w.Bytes(Done((ushort)(0x10 | more), Math.Max(reader.RecordsAffected, 0)));
                }
            }
            catch (SqliteException ex)
            {
                return w.Bytes(Error(ex.Message)).ToArray();
            }
        }
        if (statements.Count == 0) w.Bytes(Done(0x00, 0));
        return w.ToArray();
    }

    /// <summary>DB..TABLE becomes "DB".TABLE, with DATADIR/DB.db attached on first use.</summary>
    string Rewrite(string statement)
    {
        return Regex.Replace(statement, @"\b(\w+)\.\.(\w+)", m =>
        {
            string name = m.Groups[1].Value;
            if (attached.Add(name))
            {
                using SqliteCommand attach = db.CreateCommand();
                attach.CommandText = "ATTACH DATABASE $path AS \"" + name + "\"";
                attach.Parameters.AddWithValue("$path", Path.Combine(dataDir, name + ".db"));
                attach.ExecuteNonQuery();
            }
            return "\"" + name + "\"." + m.Groups[2].Value;
        });
    }

    /// <summary>Splits a batch at the semicolons that stand outside quotes and brackets.</summary>
    static List<string> Split(string sql)
    {
        List<string> statements = new List<string>();
        StringBuilder current = new StringBuilder();
        char quote = '\0';
        foreach (char c in sql)
        {
            if (quote != '\0')
            {
                if (c == quote) quote = '\0';
            }
            else if (c == '\'' || c == '"') quote = c;
            else if (c == '[') quote = ']';
            else if (c == ';')
            {
                if (current.ToString().Trim().Length > 0) statements.Add(current.ToString());
                current.Clear();
                continue;
            }
            current.Append(c);
        }
        if (current.ToString().Trim().Length > 0) statements.Add(current.ToString());
        return statements;
    }

    static byte[] Rows(SqliteDataReader reader, out long count)
    {
        TokenWriter w = new TokenWriter();
        // COLMETADATA: every column NVARCHAR(4000), nullable, Latin1_General collation.
        w.Byte(0x81); w.UShort(reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            w.Bytes(new byte[4]); w.UShort(0x0001);
            w.Byte(0xE7); w.UShort(8000); w.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
            byte[] name = Encoding.Unicode.GetBytes(reader.GetName(i));
            w.Byte((byte)(name.Length / 2)); w.Bytes(name);
        }
        count = 0;
        while (reader.Read())
        {
            count++;
            w.Byte(0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i))
                {
                    w.UShort(0xFFFF);
                    continue;
                }
                string value = Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                // Text longer than 4000 characters is cut to 4000, while SQL Server returns the
                // full value of a longer column.
                byte[] data = Encoding.Unicode.GetBytes(value.Length > 4000 ? value.Substring(0, 4000) : value);
                w.UShort(data.Length); w.Bytes(data);
            }
        }
        return w.ToArray();
    }

    static byte[] Done(ushort status, long count)
    {
        TokenWriter w = new TokenWriter();
        w.Byte(0xFD); w.UShort(status); w.UShort(0xC1); w.Bytes(BitConverter.GetBytes(count));
        return w.ToArray();
    }

    static byte[] Error(string message)
    {
        byte[] text = Encoding.Unicode.GetBytes(message);
        byte[] server = Encoding.Unicode.GetBytes("SqlServerStandIn");
        TokenWriter w = new TokenWriter();
        w.Byte(0xAA); w.UShort(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4);
        // Every error goes out as number 50000, state 1, class 16, whatever SQLite reported,
        // whereas SQL Server gives each error its own number and severity.
        w.Bytes(BitConverter.GetBytes(50000)); w.Byte(1); w.Byte(16);
        w.UShort(text.Length / 2); w.Bytes(text);
        w.Byte((byte)(server.Length / 2)); w.Bytes(server);
        w.Byte(0);
        w.Bytes(BitConverter.GetBytes(0));
        w.Bytes(Done(0x02, 0));
        return w.ToArray();
    }
}

class TokenWriter
{
    readonly MemoryStream data = new MemoryStream();
    public TokenWriter Byte(byte b) { data.WriteByte(b); return this; }
    public TokenWriter UShort(int v) { data.WriteByte((byte)v); data.WriteByte((byte)(v >> 8)); return this; }
    public TokenWriter Bytes(byte[] b) { data.Write(b); return this; }
    public byte[] ToArray() => data.ToArray();
}
