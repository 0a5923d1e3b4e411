using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeNex.Common;
using MimeNex.Http_service;
using MimeNex.wy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordaTix;

namespace EldeLix.Tests;

[Collection("config")]
public class MusicApiTests(StandInFixture standIn)
{
    private WyPlayerService Music(string? baseUrl = null)
    {
        var http = new HttpService(new BliveUtilsService());
        var music = new WyPlayerService(http);
        http.InitLiveConfig(baseUrl ?? standIn.BaseUrl, "", "");
        return music;
    }

    [Fact]
    public void SearchFindsASongWhoseUrlAndLyricCanBeFetched()
    {
        var music = Music();

        var found = music.SearchSongList("稻", 10);

        Assert.Equal(200, found.code);
        var song = Assert.Single(found.result.songs);
        Assert.Equal("稻香", song.name);
        Assert.Equal("周杰伦", song.ar[0].name);
        Assert.Equal($"{standIn.BaseUrl}/media/{song.id}.wav", music.GetSongUrl(song.id.ToString(), "").data[0].url);
        Assert.Contains("[00:01.20]对这个世界", music.GetLyric(song.id.ToString(), "").lrc.lyric);
        Assert.Equal(404, music.GetLyric("1", "").code);
    }

    [Fact]
    public async Task RepeatedPostsSendOneConnectionHeader()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var music = Music($"http://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}");
        var connectionHeaders = new List<string>();
        var served = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            while (connectionHeaders.Count < 2)
            {
                for (var line = await reader.ReadLineAsync(); line != ""; line = await reader.ReadLineAsync())
                {
                    if (line!.StartsWith("Connection:")) connectionHeaders.Add(line);
                }
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\n{}"));
            }
        });

        Assert.Equal("{}", music.GetKey());
        Assert.Equal("{}", music.GetKey());
        await served.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(["Connection: keep-alive", "Connection: keep-alive"], connectionHeaders);
        listener.Stop();
    }

    [Fact]
    public async Task QrSignInKeepsTheListenerSignedInUntilLogOut()
    {
        var configFolder = Path.Combine(AppContext.BaseDirectory, "config");
        var authFile = Path.Combine(configFolder, "auth.config");
        var userInfoFile = Path.Combine(configFolder, "userinfo.data");
        Directory.CreateDirectory(configFolder);
        File.Delete(authFile);
        File.Delete(userInfoFile);
        var music = Music();
        using var phone = new HttpClient();
        int Check(string key) => JsonConvert.DeserializeObject<wy_checkModel>(music.CheckQRStatus(key))!.code;
        Task Scan(string key) => phone.PostAsync($"{standIn.BaseUrl}/scan?key={key}", null);

        Assert.False(music.CheckLogin());
        var key = (string)JObject.Parse(music.GetKey())["data"]!["unikey"]!;
        Assert.StartsWith("data:image/png;base64,", (string)JObject.Parse(music.createQRCode(key, true))["data"]!["qrimg"]!);
        Assert.Equal(800, Check("no-such-key"));
        Assert.Equal(801, Check(key));
        await Scan(key);
        Assert.Equal(802, Check(key));
        await Scan(key);
        var confirmed = JsonConvert.DeserializeObject<wy_checkModel>(music.CheckQRStatus(key))!;
        Assert.Equal(803, confirmed.code);

        var statusBody = JsonConvert.SerializeObject(new { cookie = confirmed.cookie });
        var status = JsonConvert.DeserializeObject<wy_UserInfo>(music.GetLoginStatus(statusBody))!;
        Assert.Equal(200, status.data.Code);
        File.WriteAllText(authFile, confirmed.cookie, Encoding.UTF8);
        File.WriteAllText(userInfoFile, JsonConvert.SerializeObject(status));
        Assert.True(music.CheckLogin());

        music.LogOut(music.GetCookie());
        Assert.False(music.CheckLogin());
        Assert.NotEqual(200, JsonConvert.DeserializeObject<wy_UserInfo>(music.GetLoginStatus(statusBody))!.data.Code);
    }
}
