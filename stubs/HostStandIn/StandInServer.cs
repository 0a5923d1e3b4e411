/*
 * Part of the stand-in for the live open platform, the music API server and the video info API:
 * builds the web app and holds the data file and the helpers its parts share.
 */
using System.Text.Json;

namespace HostStandIn;

public static class StandInServer
{
    /// <summary>
    /// A 1x1 blank PNG, served for every picture and QR code.
    /// </summary>
    public const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABAQAAAAA3bvkkAAAACklEQVQI12NoAAAAggCB3UNq9AAAAABJRU5ErkJggg==";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.UseWebSockets();

        var data = JsonSerializer.Deserialize<StandInData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "standin-data.json")));
        app.MapGet("/pictures/{name}", () => Results.Bytes(Convert.FromBase64String(BlankPng), "image/png"));
        LivePlatform.Map(app, data);
        MusicApi.Map(app, data);
        VideoApi.Map(app, data);
        return app;
    }

    public static IResult Json(object value) => Results.Text(JsonSerializer.Serialize(value), "application/json");

    public static string Origin(HttpRequest request) => $"{request.Scheme}://{request.Host}";
}

public class StandInData
{
    public string AccessKeyId { get; set; }
    public string AccessKeySecret { get; set; }
    public RoomData Room { get; set; }
    public ListenerData Listener { get; set; }
    public List<SongData> Songs { get; set; }
    public List<NordaTix.SongInfo> Videos { get; set; }
}

public class RoomData
{
    public string Code { get; set; }
    public long RoomId { get; set; }
    public string Uname { get; set; }
    public long Uid { get; set; }
    public string OpenId { get; set; }
    public string UnionId { get; set; }
}

public class ListenerData
{
    public long Id { get; set; }
    public string Nickname { get; set; }
}

public class SongData
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Artist { get; set; }
    public string Album { get; set; }
    public int Length { get; set; }
    public string Lyric { get; set; }
}
