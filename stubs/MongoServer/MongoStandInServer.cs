// Stand-in for a MongoDB server: loopback TCP listener and wire-protocol framing (OP_QUERY/OP_REPLY handshake, OP_MSG).
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer;

/// <summary>An in-memory MongoDB stand-in for MongoDB.Driver, listening on 127.0.0.1 until disposed.</summary>
public sealed class MongoStandInServer : IDisposable
{
    private const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;
    private const int MaxMessageSize = 48_000_000;
    private readonly TcpListener _listener;
    private readonly CancellationTokenSource _stop = new();
    private readonly Commands _commands = new();
    private readonly HashSet<TcpClient> _clients = [];
    private int _requestIds;

    private MongoStandInServer(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        _ = Task.Run(AcceptLoop);
    }

    /// <summary>Starts a server on 127.0.0.1; port 0 picks a free port.</summary>
    public static MongoStandInServer Start(int port = 0) => new(port);

    public int Port { get; }

    public string ConnectionString => $"mongodb://127.0.0.1:{Port}/?directConnection=true";

    public void Dispose()
    {
        if (_stop.IsCancellationRequested) return;
        _stop.Cancel();
        _listener.Stop();
        lock (_clients)
        {
            foreach (var c in _clients) c.Dispose();
            _clients.Clear();
        }
    }

    private async Task AcceptLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch (Exception) { break; }
            lock (_clients) _clients.Add(client);
            _ = Task.Run(() => Serve(client));
        }
    }

    private async Task Serve(TcpClient client)
    {
        int connectionId = _commands.NewConnectionId();
        try
        {
            client.NoDelay = true;
            var stream = client.GetStream();
            var lengthBytes = new byte[4];
            while (!_stop.IsCancellationRequested)
            {
                await stream.ReadExactlyAsync(lengthBytes, _stop.Token);
                int length = BinaryPrimitives.ReadInt32LittleEndian(lengthBytes);
                if (length < 16 || length > MaxMessageSize) break;
                var message = new byte[length];
                lengthBytes.CopyTo(message, 0);
                await stream.ReadExactlyAsync(message.AsMemory(4), _stop.Token);
                var reply = HandleMessage(message, connectionId);
                if (reply is not null) await stream.WriteAsync(reply, _stop.Token);
            }
        }
        catch (Exception)
        {
            // Client went away, the server is stopping, or the message could not be framed: drop the connection.
        }
        finally
        {
            lock (_clients) _clients.Remove(client);
            client.Dispose();
        }
    }

    private byte[]? HandleMessage(byte[] m, int connectionId)
    {
        int requestId = Int(m, 4), opCode = Int(m, 12);
        switch (opCode)
        {
            case OpQuery:
            {
                // flags, fullCollectionName ("db.$cmd"), numberToSkip, numberToReturn, query document.
                int pos = 20;
                string fullName = CString(m, ref pos);
                pos += 8;
                var query = ReadDocument(m, ref pos);
                if (query.ElementCount > 0 && query.GetElement(0).Name is "$query" or "query") query = query[0].AsBsonDocument;
                string db = fullName.Contains('.') ? fullName[..fullName.IndexOf('.')] : fullName;
                var reply = _commands.Handle(query, db, connectionId).ToBson();
                var body = new byte[20 + reply.Length];
                BinaryPrimitives.WriteInt32LittleEndian(body.AsSpan(16), 1); // numberReturned; flags, cursorId, startingFrom stay 0
                reply.CopyTo(body, 20);
                return Frame(requestId, OpReply, body);
            }
            case OpMsg:
            {
                uint flags = (uint)Int(m, 16);
                int end = (flags & 1) != 0 ? m.Length - 4 : m.Length; // checksumPresent: trailing CRC-32C, not verified
                int pos = 20;
                BsonDocument? command = null;
                var sequences = new List<(string Name, BsonArray Docs)>();
                while (pos < end)
                {
                    byte kind = m[pos++];
                    if (kind == 0) command = ReadDocument(m, ref pos);
                    else if (kind == 1)
                    {
                        int sectionEnd = pos + Int(m, pos);
                        pos += 4;
                        string name = CString(m, ref pos);
                        var docs = new BsonArray();
                        while (pos < sectionEnd) docs.Add(ReadDocument(m, ref pos));
                        sequences.Add((name, docs));
                    }
                    else throw new InvalidDataException($"unknown OP_MSG section kind {kind}");
                }
                if (command is null) return null;
                foreach (var (name, docs) in sequences) command[name] = docs;
                // MongoDB rejects an OP_MSG command that has no $db field, while this stub falls
                // back to admin.
                string db = command.GetValue("$db", "admin").AsString;
                var reply = _commands.Handle(command, db, connectionId).ToBson();
                if ((flags & 2) != 0) return null; // moreToCome: the client wants no reply
                var body = new byte[5 + reply.Length];
                reply.CopyTo(body, 5); // flagBits 0, section kind 0
                return Frame(requestId, OpMsg, body);
            }
            default:
                // Any other opcode, including OP_COMPRESSED, which MongoDB accepts, throws here,
                // and Serve then drops the connection.
                throw new InvalidDataException($"unsupported opCode {opCode}");
        }
    }

    private byte[] Frame(int responseTo, int opCode, byte[] body)
    {
        var msg = new byte[16 + body.Length];
        BinaryPrimitives.WriteInt32LittleEndian(msg, msg.Length);
        BinaryPrimitives.WriteInt32LittleEndian(msg.AsSpan(4), Interlocked.Increment(ref _requestIds));
        BinaryPrimitives.WriteInt32LittleEndian(msg.AsSpan(8), responseTo);
        BinaryPrimitives.WriteInt32LittleEndian(msg.AsSpan(12), opCode);
        body.CopyTo(msg, 16);
        return msg;
    }

    private static int Int(byte[] m, int pos) => BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(pos));

    private static string CString(byte[] m, ref int pos)
    {
        int zero = Array.IndexOf(m, (byte)0, pos);
        string s = Encoding.UTF8.GetString(m, pos, zero - pos);
        pos = zero + 1;
        return s;
    }

    private static BsonDocument ReadDocument(byte[] m, ref int pos)
    {
        int size = Int(m, pos);
        var doc = BsonSerializer.Deserialize<BsonDocument>(m.AsSpan(pos, size).ToArray());
        pos += size;
        return doc;
    }
}
