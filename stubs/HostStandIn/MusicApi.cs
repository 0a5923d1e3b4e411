/*
 * Part of the stand-in for the music API server: search, play URLs with silent WAV media, lyrics,
 * covers, and a plain QR sign-in that a tester scans and confirms through POST /scan.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using NordaTix;
using OblaZa;
using OblaZa.WyMusicModel;

namespace HostStandIn;

public static class MusicApi
{
    /// <summary>
    /// QR sign-in state by unikey: 801 waiting, 802 scanned, 803 confirmed.
    /// </summary>
    private static readonly ConcurrentDictionary<string, int> QrKeys = new();

    /// <summary>
    /// The cookie each confirmed key was given.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> QrCookies = new();

    private static readonly ConcurrentDictionary<string, bool> Cookies = new();

    public static void Map(WebApplication app, StandInData data)
    {
        SongData Find(HttpRequest request) => data.Songs.FirstOrDefault(s => s.Id.ToString() == request.Query["id"]);

        app.Map("/cloudsearch", (HttpRequest request) =>
        {
            var keywords = request.Query["keywords"].ToString();
            int.TryParse(request.Query["limit"], out var limit);
            var songs = data.Songs.Where(s => s.Name.Contains(keywords) || s.Artist.Contains(keywords))
                .Take(limit > 0 ? limit : 30)
                .Select(s => new wy_SongModel.Songs
                {
                    id = s.Id,
                    name = s.Name,
                    al = new wy_SongModel.alist { name = s.Album, picUrl = $"{StandInServer.Origin(request)}/pictures/{s.Id}.png" },
                    ar = new List<wy_SongModel.artists> { new() { name = s.Artist } }
                }).ToList();
            return StandInServer.Json(new wy_SongModel { code = 200, result = new wy_SongModel.Result { songCount = songs.Count, songs = songs } });
        });

        app.Map("/song/url/v1", (HttpRequest request) =>
        {
            var song = Find(request);
            if (song == null)
            {
                return StandInServer.Json(new wy_SongResult { code = 404 });
            }
            return StandInServer.Json(new wy_SongResult
            {
                code = 200,
                data = new List<Wy_Song>
                {
                    new() { id = song.Id, url = $"{StandInServer.Origin(request)}/media/{song.Id}.wav", time = song.Length * 1000L, size = Wav(song.Length).Length, level = "exhigh" }
                }
            });
        });

        app.MapGet("/media/{id}.wav", (long id) =>
        {
            var song = data.Songs.FirstOrDefault(s => s.Id == id);
            return song == null ? Results.NotFound() : Results.Bytes(Wav(song.Length), "audio/wav");
        });

        app.Map("/lyric", (HttpRequest request) =>
        {
            var song = Find(request);
            return StandInServer.Json(song == null
                ? new wy_lyric { code = 404 }
                : new wy_lyric { code = 200, lrc = new wy_lyric.wy_lyricModel { version = "1", lyric = song.Lyric } });
        });

        app.Map("/song/dynamic/cover", (HttpRequest request) =>
            StandInServer.Json(Find(request) == null
                ? ResultModel<SongCover>.NotFound()
                : ResultModel<SongCover>.Success(new SongCover { needTransition = false })));

        app.Map("/login/qr/key", () =>
        {
            var key = Guid.NewGuid().ToString();
            // Keys here never expire, so code 800 only comes for an unknown key; the music API
            // also answers 800 once a QR code has timed out.
            QrKeys[key] = 801;
            return StandInServer.Json(new { code = 200, data = new { code = 200, unikey = key } });
        });

        app.Map("/login/qr/create", (HttpRequest request) =>
        {
            var key = request.Query["key"].ToString();
            return StandInServer.Json(new
            {
                code = 200,
                data = new
                {
                    qrurl = $"{StandInServer.Origin(request)}/login?codekey={key}",
                    qrimg = "data:image/png;base64," + StandInServer.BlankPng
                }
            });
        });

        app.Map("/login/qr/check", (HttpRequest request) =>
        {
            var key = request.Query["key"].ToString();
            if (!QrKeys.TryGetValue(key, out var state))
            {
                return StandInServer.Json(new wy_checkModel { code = 800, message = "二维码不存在或已过期" });
            }
            return StandInServer.Json(state switch
            {
                801 => new wy_checkModel { code = 801, message = "等待扫码" },
                802 => new wy_checkModel { code = 802, message = "待确认" },
                _ => new wy_checkModel { code = 803, message = "授权登陆成功", cookie = QrCookies[key] }
            });
        });

        // A tester's phone: the first scan marks the key scanned, the second confirms it.
        app.MapPost("/scan", (HttpRequest request) =>
        {
            var key = request.Query["key"].ToString();
            if (!QrKeys.TryGetValue(key, out var state))
            {
                return StandInServer.Json(new { code = 800 });
            }
            if (state == 801)
            {
                QrKeys[key] = 802;
            }
            else if (state == 802)
            {
                var cookie = $"MUSIC_U={Guid.NewGuid():N}; Path=/";
                Cookies[cookie] = true;
                QrCookies[key] = cookie;
                QrKeys[key] = 803;
            }
            return StandInServer.Json(new { code = QrKeys[key] });
        });

        app.Map("/login/status", async (HttpRequest request) =>
        {
            if (!Cookies.ContainsKey(await ReadCookie(request)))
            {
                return StandInServer.Json(new wy_UserInfo { data = new wy_UserInfo.Data { Code = 301 } });
            }
            return StandInServer.Json(new wy_UserInfo
            {
                data = new wy_UserInfo.Data
                {
                    Code = 200,
                    Account = new wy_UserInfo.Account { Id = data.Listener.Id, UserName = "1_" + data.Listener.Id, Status = 0 },
                    Profile = new wy_UserInfo.Profile
                    {
                        UserId = data.Listener.Id,
                        Nickname = data.Listener.Nickname,
                        AvatarUrl = $"{StandInServer.Origin(request)}/pictures/listener.png"
                    }
                }
            });
        });

        app.Map("/logout", async (HttpRequest request) =>
        {
            Cookies.TryRemove(await ReadCookie(request), out _);
            return StandInServer.Json(new { code = 200 });
        });
    }

    /// <summary>
    /// The cookie of a {"cookie": "..."} body, or "".
    /// </summary>
    private static async Task<string> ReadCookie(HttpRequest request)
    {
        try
        {
            return JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())?["cookie"]?.ToString() ?? "";
        }
        catch (System.Text.Json.JsonException)
        {
            return "";
        }
    }

    /// <summary>
    /// A silent 8 kHz, 8-bit mono WAV of the given length.
    /// </summary>
    private static byte[] Wav(int seconds)
    {
        var samples = seconds * 8000;
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write("RIFF"u8);
        writer.Write(36 + samples);
        writer.Write("WAVEfmt "u8);
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(8000);
        writer.Write(8000);
        writer.Write((short)1);
        writer.Write((short)8);
        writer.Write("data"u8);
        writer.Write(samples);
        writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
        return stream.ToArray();
    }
}
