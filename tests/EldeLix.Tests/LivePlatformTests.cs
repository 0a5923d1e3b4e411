using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Bili_ObneriaSong.Models;
using MimeNex.BiliServices;
using MimeNex.Common;
using MimeNex.Http_service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldeLix.Tests;

[Collection("config")]
public class LivePlatformTests(StandInFixture standIn)
{
    private const string Secret = "standin-access-key-secret";
    private const string Code = "STANDIN-CODE-1";

    private BiliRequestService Requests(string secret)
    {
        var http = new HttpService(new BliveUtilsService());
        var requests = new BiliRequestService(http);
        http.InitLiveConfig(standIn.BaseUrl, "standin-access-key-id", secret);
        return requests;
    }

    private static LiveResult OneLink(string link) => new()
    {
        data = new Data { websocket_info = new WebsocketInfo { auth_body = "{}", wss_link = [link] } }
    };

    /// <summary>
    /// Speaks in the room's chat until a socket of the room has taken the message.
    /// </summary>
    private async Task<int> Say(string message, bool untilTaken = true)
    {
        using var client = new HttpClient();
        var body = JsonConvert.SerializeObject(new { uname = "听众甲", msg = message, fans_medal_level = 3, open_id = "viewer-1" });
        for (var attempt = 0; ; attempt++)
        {
            var reply = await client.PostAsync(standIn.BaseUrl + "/dm", new StringContent(body, Encoding.UTF8, "application/json"));
            var sent = (int)JObject.Parse(await reply.Content.ReadAsStringAsync())["sent"]!;
            if (sent > 0 || !untilTaken || attempt == 50)
            {
                return sent;
            }
            await Task.Delay(100);
        }
    }

    [Fact]
    public async Task StartLiveOpensAChatSocketThatCarriesTheRoomsMessagesUntilStopped()
    {
        Assert.NotEqual(0, Requests("wrong-secret").StartLive(Code, 0).code);
        Assert.NotEqual(0, Requests(Secret).StartLive("NO-SUCH-CODE", 0).code);
        var live = Requests(Secret).StartLive(Code, 0);
        Assert.Equal(0, live.code);
        Assert.Equal("小云雀", live.data.anchor_info.uname);
        Assert.StartsWith(standIn.BaseUrl.Replace("http", "ws"), live.data.websocket_info.wss_link[0]);

        var socket = new BiliLiveWebSocketService();
        var opened = new TaskCompletionSource();
        var notices = new BlockingCollection<string>();
        socket.OnOpen += _ => opened.TrySetResult();
        socket.OnDataReceived += notices.Add;
        socket.StartWebSocket(live);
        await opened.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(1, await Say("点歌 稻香"));
        Assert.True(notices.TryTake(out var notice, TimeSpan.FromSeconds(10)));
        var json = JObject.Parse(notice);
        Assert.Equal("LIVE_OPEN_PLATFORM_DM", (string)json["cmd"]!);
        Assert.Equal("点歌 稻香", (string)json["data"]!["Msg"]!);
        Assert.Equal(3, (int)json["data"]!["FansMedalLevel"]!);

        socket.StopWebSocket();
        await Say("/下一曲", untilTaken: false);
        Assert.False(notices.TryTake(out _, TimeSpan.FromSeconds(1)));
    }

    [Fact]
    public void ALinkListThatNothingAnswersEndsInAnError()
    {
        var socket = new BiliLiveWebSocketService();
        var errors = new BlockingCollection<string>();
        socket.OnError += error => errors.Add(error.Message);
        socket.StartWebSocket(OneLink($"ws://localhost:{StandInFixture.FreePort()}/sub"));

        var deadline = DateTime.UtcNow.AddSeconds(30);
        string? error = null;
        while (error != "All WSS links failed to connect." && DateTime.UtcNow < deadline)
        {
            errors.TryTake(out error, TimeSpan.FromSeconds(1));
        }
        Assert.Equal("All WSS links failed to connect.", error);
    }

    [Fact]
    public async Task StoppingASocketThatStillConnectsClosesIt()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var silent = listener.AcceptTcpClientAsync();
        var socket = new BiliLiveWebSocketService();
        var closed = new TaskCompletionSource<string>();
        socket.OnClose += message => closed.TrySetResult(message);
        socket.StartWebSocket(OneLink($"ws://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}/sub"));
        using var accepted = await silent.WaitAsync(TimeSpan.FromSeconds(10));
        await Task.Delay(500);

        socket.StopWebSocket();
        Assert.Equal("Connection closed by user.", await closed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        listener.Stop();
    }
}
