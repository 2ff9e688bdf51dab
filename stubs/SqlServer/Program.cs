// Stand-in for SQL Server, which cannot be had on this machine: it speaks the part of TDS 7.4 (with MARS)
// that System.Data.SqlClient sends for the pages, on 127.0.0.1:1433, and hands each SQL batch to
// PostgreSQL, whose rows it returns. The only T-SQL it rewrites is "select top N ..." to "... limit N".
// Its one argument is the PostgreSQL connection string; the database is the one that LOGIN7 names.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

var pgSetting = args.Length > 0 ? args[0] : "Host=127.0.0.1;Username=postgres";
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Connection(client.GetStream(), pgSetting).Run());
}

class Connection(NetworkStream net, string pgSetting)
{
    NpgsqlConnection pg;
    // Keyed by SMP session id; -1 is the plain TDS of the login, before MARS framing starts.
    readonly Dictionary<int, MemoryStream> requests = new();
    readonly Dictionary<int, uint> sequence = new(), window = new();

    public void Run()
    {
        try
        {
            var head = new byte[16];
            while (net.Read(head, 0, 1) == 1)
            {
                if (head[0] == 0x53)
                {
                    // SMP header: id, flags, session id, length, sequence, window. Only DATA (8) carries TDS.
                    net.ReadExactly(head, 1, 15);
                    int sid = BitConverter.ToUInt16(head, 2);
                    var packet = new byte[BitConverter.ToInt32(head, 4) - 16];
                    net.ReadExactly(packet);
                    if (head[1] != 8) continue;
                    window[sid] = BitConverter.ToUInt32(head, 8) + 4;
                    Receive(sid, packet);
                }
                else
                {
                    net.ReadExactly(head, 1, 7);
                    var packet = new byte[head[2] << 8 | head[3]];
                    Array.Copy(head, packet, 8);
                    net.ReadExactly(packet, 8, packet.Length - 8);
                    Receive(-1, packet);
                }
            }
        }
        catch (Exception e) { Console.Error.WriteLine(e.Message); }
        finally { pg?.Dispose(); net.Dispose(); }
    }

    void Receive(int sid, byte[] packet)
    {
        if (!requests.TryGetValue(sid, out var request)) requests[sid] = request = new MemoryStream();
        request.Write(packet, 8, packet.Length - 8);
        if ((packet[1] & 1) == 0) return;
        requests.Remove(sid);
        var data = request.ToArray();
        var reply = new MemoryStream();
        var w = new BinaryWriter(reply);
        switch (packet[0])
        {
            case 0x12: // PRELOGIN: VERSION 15.0, ENCRYPTION not supported, MARS on
                w.Write(new byte[] { 0, 0, 16, 0, 6, 1, 0, 22, 0, 1, 4, 0, 23, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2, 1 });
                break;
            case 0x10: // LOGIN7: any credentials; the database name is at the offset and length in bytes 68-71
                var db = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), BitConverter.ToUInt16(data, 70) * 2);
                pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(pgSetting) { Database = db, SearchPath = "dbo" }.ConnectionString);
                pg.Open();
                var name = Encoding.Unicode.GetBytes("SqlServer");
                w.Write((byte)0xAD);
                w.Write((ushort)(10 + name.Length));
                w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                w.Write(name);
                w.Write(new byte[] { 15, 0, 0, 0 });
                Done(w, 0, 0, 0);
                break;
            case 0x01: // SQL batch: ALL_HEADERS, whose first 4 bytes give its length, then the SQL text
                int at = BitConverter.ToInt32(data, 0);
                Batch(w, reply, Encoding.Unicode.GetString(data, at, data.Length - at));
                break;
            default: // ATTENTION
                Done(w, 0x20, 0, 0);
                break;
        }
        Send(sid, reply.ToArray());
    }

    void Batch(BinaryWriter w, MemoryStream reply, string sql)
    {
        sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        try
        {
            using var reader = new NpgsqlCommand(sql, pg).ExecuteReader();
            var types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToArray();
            if (types.Length > 0)
            {
                w.Write((byte)0x81);
                w.Write((ushort)types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    w.Write(0u); // user type
                    w.Write((ushort)1); // nullable
                    if (types[i] == typeof(int)) w.Write(new byte[] { 0x26, 4 });
                    else if (types[i] == typeof(DateTime)) w.Write(new byte[] { 0x6F, 8 });
                    else w.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }); // nvarchar(4000), collation
                    var column = Encoding.Unicode.GetBytes(reader.GetName(i));
                    w.Write((byte)(column.Length / 2));
                    w.Write(column);
                }
            }
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < types.Length; i++)
                {
                    bool isNull = reader.IsDBNull(i);
                    if (types[i] == typeof(int))
                    {
                        w.Write((byte)(isNull ? 0 : 4));
                        if (!isNull) w.Write(reader.GetInt32(i));
                    }
                    else if (types[i] == typeof(DateTime))
                    {
                        w.Write((byte)(isNull ? 0 : 8));
                        if (isNull) continue;
                        var time = reader.GetDateTime(i);
                        w.Write((time.Date - new DateTime(1900, 1, 1)).Days);
                        w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
                    }
                    else if (isNull) w.Write((ushort)0xFFFF);
                    else
                    {
                        var text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                        w.Write((ushort)text.Length);
                        w.Write(text);
                    }
                }
            }
            Done(w, 0x10, 0xC1, rows);
        }
        catch (PostgresException e)
        {
            // ERROR token: number, state, class 16, message, server, procedure, line; then DONE with the error bit
            reply.SetLength(0);
            var message = Encoding.Unicode.GetBytes(e.MessageText);
            w.Write((byte)0xAA);
            w.Write((ushort)(14 + message.Length));
            w.Write(50000);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)(message.Length / 2));
            w.Write(message);
            w.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
            Done(w, 2, 0xC1, 0);
        }
    }

    static void Done(BinaryWriter w, ushort status, ushort command, long rows)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    // Sends a reply as TDS packets of at most 8000 bytes, each in an SMP DATA frame once MARS is on.
    void Send(int sid, byte[] data)
    {
        for (int at = 0; ; )
        {
            int n = Math.Min(data.Length - at, 8000 - 8);
            bool last = at + n == data.Length;
            var frame = new MemoryStream();
            var w = new BinaryWriter(frame);
            if (sid >= 0)
            {
                w.Write(new byte[] { 0x53, 8 });
                w.Write((ushort)sid);
                w.Write(16 + 8 + n);
                w.Write(sequence[sid] = sequence.GetValueOrDefault(sid) + 1);
                w.Write(window[sid]);
            }
            w.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 0, 0 });
            w.Write(data, at, n);
            net.Write(frame.ToArray());
            if (last) return;
            at += n;
        }
    }
}
