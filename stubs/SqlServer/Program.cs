// Stand-in for SQL Server: speaks enough TDS on 127.0.0.1:1433 for Mono's System.Data.SqlClient and
// hands every statement on to PostgreSQL on 127.0.0.1:5432. A login becomes a PostgreSQL connection
// with the client's user, password and database; results, row counts and errors go back as TDS tokens.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

static class Program
{
    static async Task Main()
    {
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => new TdsSession(client).Run());
        }
    }
}

class TdsSession(TcpClient client)
{
    const int PacketSize = 4096;
    readonly NetworkStream stream = client.GetStream();
    NpgsqlConnection connection;

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte[] payload))
            {
                // Message types not listed here, such as transaction manager requests, get no
                // reply at all, whereas SQL Server answers them.
                switch (type)
                {
                    case 0x12: Send(PreLoginReply()); break;
                    case 0x10: if (!Login(payload)) return; break;
                    case 0x01: Execute(Batch(payload), []); break;
                    case 0x03: ExecuteRpc(payload); break;
                    // An attention is acknowledged at once and cancels nothing, because each
                    // request has already finished; SQL Server stops the running request.
                    case 0x06: Send(Done(0xFD, 0x0020, 0)); break;
                }
            }
        }
        catch (Exception ex) when (ex is IOException or SocketException) { }
        finally
        {
            connection?.Dispose();
            client.Dispose();
        }
    }

    #region Packets

    bool ReadMessage(out byte type, out byte[] payload)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        byte status;
        do
        {
            if (!ReadExactly(header)) { payload = null; return false; }
            type = header[0];
            status = header[1];
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(body)) { payload = null; return false; }
            message.Write(body);
        } while ((status & 0x01) == 0);
        payload = message.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        try { stream.ReadExactly(buffer); return true; }
        catch (EndOfStreamException) { return false; }
    }

    void Send(byte[] payload)
    {
        byte packetId = 1;
        for (int offset = 0; offset < payload.Length || offset == 0; offset += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, length);
            stream.Write(packet);
            if (last) break;
        }
    }

    #endregion

    #region Login

    static byte[] PreLoginReply()
    {
        // Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS; then their data.
        byte[] table = [0x00, 0, 26, 0, 6, 0x01, 0, 32, 0, 1, 0x02, 0, 33, 0, 1, 0x03, 0, 34, 0, 0, 0x04, 0, 34, 0, 1, 0xFF];
        byte[] data = [0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02, 0x00, 0x00];
        return [.. table, .. data];
    }

    bool Login(byte[] p)
    {
        string Field(int at) => Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);
        string user = Field(40);
        var password = new byte[BitConverter.ToUInt16(p, 46) * 2];
        for (int i = 0; i < password.Length; i++)
        {
            int b = p[BitConverter.ToUInt16(p, 44) + i] ^ 0xA5;
            password[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
        }
        string database = Field(68);
        // SQL Server opens the login's default database when none is named; this stub opens
        // master.
        if (database == string.Empty) database = "master";

        var builder = new NpgsqlConnectionStringBuilder
        {
            Host = "127.0.0.1", Port = 5432, Username = user, Password = Encoding.Unicode.GetString(password), Database = database
        };
        try
        {
            connection = new NpgsqlConnection(builder.ConnectionString);
            connection.Open();
        }
        catch (Exception ex)
        {
            // The login is checked by PostgreSQL with the same user and password, not against SQL
            // Server logins.
            SendError(18456, 14, "Login failed for user '" + user + "'. " + ex.Message);
            return false;
        }

        var w = new TdsWriter();
        w.EnvChange(1, w => { w.BVarChar(database); w.BVarChar("master"); });
        // The packet size is fixed at 4096 whatever the client asks for, while SQL Server takes
        // the client's size.
        w.EnvChange(4, w => { w.BVarChar(PacketSize.ToString()); w.BVarChar(PacketSize.ToString()); });
        w.EnvChange(7, w => { w.Byte(5); w.Bytes([0x09, 0x04, 0xD0, 0x00, 0x34]); w.Byte(0); });
        w.Token(0xAD, w => { w.Byte(1); w.Bytes([0x74, 0x00, 0x00, 0x04]); w.BVarChar("SQL Server stand-in"); w.Bytes([15, 0, 0, 0]); });
        Send([.. w.ToArray(), .. Done(0xFD, 0, 0)]);
        return true;
    }

    #endregion

    #region Requests

    static int SkipAllHeaders(byte[] p) => BitConverter.ToInt32(p, 0);

    static string Batch(byte[] p)
    {
        int start = SkipAllHeaders(p);
        return Encoding.Unicode.GetString(p, start, p.Length - start);
    }

    void ExecuteRpc(byte[] p)
    {
        var r = new TdsReader(p, SkipAllHeaders(p));
        int nameLength = r.UShort();
        if (nameLength != 0xFFFF || r.UShort() != 10)
        {
            // SQL Server runs any procedure called by RPC; this stub refuses all but
            // sp_executesql.
            SendError(2812, 16, "Only sp_executesql is supported.");
            return;
        }
        r.UShort();
        string sql = null;
        var parameters = new List<NpgsqlParameter>();
        for (int i = 0; r.More; i++)
        {
            var (name, value) = r.Parameter();
            if (i == 0) sql = (string)value;
            else if (i > 1) parameters.Add(new NpgsqlParameter(name.TrimStart('@'), value));
        }
        Execute(sql, parameters, rpc: true);
    }

    void Execute(string sql, List<NpgsqlParameter> parameters, bool rpc = false)
    {
        var w = new TdsWriter();
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            using var command = new NpgsqlCommand(TSql.Translate(sql), connection);
            command.Parameters.AddRange(parameters.ToArray());
            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount > 0)
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    w.Result(reader, rows);
                    w.Bytes(Done(done, 0x0011, rows.Count));
                }
            } while (reader.NextResult());
            // Npgsql counts the rows of INSERT, UPDATE and DELETE once their results are read;
            // SqlClient takes a count only when the current command is not a SELECT.
            if (reader.RecordsAffected >= 0) w.Bytes(Done(done, 0x0011, reader.RecordsAffected, 0));
        }
        catch (Exception ex) when (ex is NpgsqlException or InvalidOperationException or NotSupportedException or InvalidCastException)
        {
            // Every error goes back as number 50000 with severity 16 and PostgreSQL's text,
            // instead of SQL Server's own error number.
            SendError(50000, 16, ex is PostgresException pg ? pg.MessageText : ex.Message);
            return;
        }
        if (rpc)
        {
            w.Byte(0x79);
            w.Int(0);
        }
        w.Bytes(Done(rpc ? (byte)0xFE : (byte)0xFD, 0, 0));
        Send(w.ToArray());
    }

    #endregion

    #region Tokens

    static byte[] Done(byte token, ushort status, long count, ushort command = 0xC1)
    {
        var w = new TdsWriter();
        w.Byte(token);
        w.UShort(status);
        w.UShort(command);
        w.Long(count);
        return w.ToArray();
    }

    /// <summary>An ERROR token and a DONE that marks the error: SqlClient throws SqlException.</summary>
    void SendError(int number, byte severity, string message)
    {
        var w = new TdsWriter();
        w.Token(0xAA, w =>
        {
            w.Int(number); w.Byte(1); w.Byte(severity); w.UsVarChar(message); w.BVarChar("SQL Server stand-in"); w.BVarChar(""); w.Int(1);
        });
        Send([.. w.ToArray(), .. Done(0xFD, 0x0002, 0)]);
    }

    #endregion
}
