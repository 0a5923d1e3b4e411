/*
 * Part of the stand-in for the live open platform: the signed start, heartbeat and end requests,
 * the chat socket at /sub in Packet frames, and POST /dm, through which a tester speaks in the
 * room's chat.
 */
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Bili_ObneriaSong.Models;

namespace HostStandIn;

public static class LivePlatform
{
    private static readonly string[] SignedHeaders =
    {
        "x-bili-accesskeyid", "x-bili-content-md5", "x-bili-signature-method",
        "x-bili-signature-nonce", "x-bili-signature-version", "x-bili-timestamp"
    };

    /// <summary>
    /// Open games by game id, each with its socket auth body.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> Games = new();

    private static readonly ConcurrentDictionary<Listener, string> Listeners = new();

    private class Listener
    {
        public WebSocket Socket;
        public ProtocolVersion Version;
        public readonly SemaphoreSlim Gate = new(1, 1);

        public async Task SendAsync(Packet packet)
        {
            await Gate.WaitAsync();
            try
            {
                await Socket.SendAsync(packet.ToBytes, WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            finally
            {
                Gate.Release();
            }
        }
    }

    public static void Map(WebApplication app, StandInData data)
    {
        app.MapPost("/v2/app/start", async (HttpRequest request) =>
        {
            var (error, body) = await ReadSigned(request, data);
            if (error != null)
            {
                return error;
            }
            if (body?["code"]?.ToString() != data.Room.Code)
            {
                return Error(7002, "身份码错误");
            }
            var gameId = Guid.NewGuid().ToString();
            Games[gameId] = JsonSerializer.Serialize(new { game_id = gameId, key = Guid.NewGuid().ToString("N") });
            return StandInServer.Json(new LiveResult
            {
                code = 0,
                message = "0",
                data = new Data
                {
                    game_info = new GameInfo { game_id = gameId },
                    websocket_info = new WebsocketInfo
                    {
                        auth_body = Games[gameId],
                        wss_link = new List<string> { $"ws://{request.Host}/sub" }
                    },
                    anchor_info = new AnchorInfo
                    {
                        room_id = data.Room.RoomId,
                        uname = data.Room.Uname,
                        uface = $"{StandInServer.Origin(request)}/pictures/anchor.png",
                        uid = data.Room.Uid,
                        open_id = data.Room.OpenId,
                        union_id = data.Room.UnionId
                    }
                }
            });
        });

        app.MapPost("/v2/app/heartbeat", async (HttpRequest request) =>
        {
            var (error, body) = await ReadSigned(request, data);
            // Games here stay open until /v2/app/end whether heartbeats come or not; the live open
            // platform also ends a game whose heartbeats stop.
            return error ?? (Games.ContainsKey(body?["game_id"]?.ToString() ?? "") ? Ok() : Error(7003, "场次不存在"));
        });

        app.MapPost("/v2/app/end", async (HttpRequest request) =>
        {
            var (error, body) = await ReadSigned(request, data);
            return error ?? (Games.TryRemove(body?["game_id"]?.ToString() ?? "", out _) ? Ok() : Error(7003, "场次不存在"));
        });

        app.Map("/sub", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                return Results.BadRequest();
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            await Serve(new Listener { Socket = socket });
            return Results.Empty;
        });

        app.MapPost("/dm", async (HttpRequest request) =>
        {
            var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
            var notice = JsonSerializer.Serialize(new
            {
                cmd = "LIVE_OPEN_PLATFORM_DM",
                data = new DmData
                {
                    RoomId = data.Room.RoomId,
                    open_id = body?["open_id"]?.ToString(),
                    Uname = body?["uname"]?.ToString(),
                    Msg = body?["msg"]?.ToString(),
                    MsgId = Guid.NewGuid().ToString(),
                    FansMedalLevel = body?["fans_medal_level"]?.GetValue<int>() ?? 0,
                    FansMedalName = data.Room.Uname,
                    FansMedalWearingStatus = true,
                    Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    Uface = $"{StandInServer.Origin(request)}/pictures/viewer.png"
                }
            });
            var inner = new Packet(Operation.ServerNotify, ProtocolVersion.UnCompressed, Encoding.UTF8.GetBytes(notice));
            foreach (var listener in Listeners.Keys)
            {
                await listener.SendAsync(listener.Version is ProtocolVersion.Brotli or ProtocolVersion.Zlib
                    ? new Packet(Operation.ServerNotify, listener.Version, Compress(inner.ToBytes, listener.Version))
                    : inner);
            }
            return StandInServer.Json(new { code = 0, sent = Listeners.Count });
        });
    }

    /// <summary>
    /// The first frame must be Authority with the auth body of an open game; after it, heartbeats
    /// are answered until the client closes.
    /// </summary>
    private static async Task Serve(Listener listener)
    {
        var frame = await Receive(listener.Socket);
        if (frame == null || frame.Operation != Operation.Authority
            || !Games.Values.Contains(Encoding.UTF8.GetString(frame.Body)))
        {
            await listener.SendAsync(Reply(Operation.AuthorityResponse, "{\"code\":-101}"));
            await listener.Socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "auth failed", CancellationToken.None);
            return;
        }
        listener.Version = frame.Version;
        await listener.SendAsync(Reply(Operation.AuthorityResponse, "{\"code\":0}"));
        Listeners[listener] = "";
        try
        {
            while ((frame = await Receive(listener.Socket)) != null)
            {
                if (frame.Operation == Operation.HeartBeat)
                {
                    // The reply body is four zero bytes; the live chat server puts a big-endian
                    // popularity count there instead.
                    await listener.SendAsync(new Packet(Operation.HeartBeatResponse, ProtocolVersion.HeartBeat, new byte[4]));
                }
            }
        }
        finally
        {
            Listeners.TryRemove(listener, out _);
        }
    }

    /// <summary>
    /// A client frame. Its version says how the client wants notices compressed; its own body is
    /// plain.
    /// </summary>
    private record Frame(ProtocolVersion Version, Operation Operation, byte[] Body);

    private static async Task<Frame> Receive(WebSocket socket)
    {
        using var message = new MemoryStream();
        var buffer = new byte[4096];
        try
        {
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    return null;
                }
                message.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
        }
        catch (WebSocketException)
        {
            return null;
        }
        var bytes = message.ToArray();
        var headerLength = BinaryPrimitives.ReadInt16BigEndian(bytes.AsSpan(4));
        return new Frame((ProtocolVersion)BinaryPrimitives.ReadInt16BigEndian(bytes.AsSpan(6)),
            (Operation)BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(8)), bytes[headerLength..]);
    }

    private static Packet Reply(Operation operation, string json) =>
        new(operation, ProtocolVersion.UnCompressed, Encoding.UTF8.GetBytes(json));

    private static byte[] Compress(byte[] frame, ProtocolVersion version)
    {
        using var output = new MemoryStream();
        using (Stream encoder = version == ProtocolVersion.Zlib
                   ? new ZLibStream(output, CompressionLevel.Fastest)
                   : new BrotliStream(output, CompressionLevel.Fastest))
        {
            encoder.Write(frame);
        }
        return output.ToArray();
    }

    /// <summary>
    /// Checks the key id, the body's MD5 and the HMAC-SHA256 signature of the six x-bili-* header
    /// lines; gives an error reply, or the parsed body.
    /// </summary>
    private static async Task<(IResult, JsonNode)> ReadSigned(HttpRequest request, StandInData data)
    {
        var body = await new StreamReader(request.Body).ReadToEndAsync();
        string Header(string name) => request.Headers[name].ToString();
        if (Header("x-bili-accesskeyid") != data.AccessKeyId)
        {
            return (Error(4001, "access key id 错误"), null);
        }
        if (Header("x-bili-content-md5") != Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(body))))
        {
            return (Error(4002, "content md5 错误"), null);
        }
        var stringToSign = string.Join("\n", SignedHeaders.Select(name => $"{name}:{Header(name)}"));
        var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes(data.AccessKeySecret), Encoding.UTF8.GetBytes(stringToSign));
        if (Header("Authorization") != Convert.ToHexStringLower(signature))
        {
            return (Error(4003, "签名错误"), null);
        }
        try
        {
            return (null, JsonNode.Parse(body));
        }
        catch (JsonException)
        {
            return (Error(4004, "请求体错误"), null);
        }
    }

    private static IResult Ok() => StandInServer.Json(new { code = 0, message = "0", data = new { } });

    private static IResult Error(int code, string message) => StandInServer.Json(new { code, message, data = new { } });
}
