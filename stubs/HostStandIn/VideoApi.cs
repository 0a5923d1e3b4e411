/*
 * Part of the stand-in for the video info API, which the app asks for the title of a requested BV:
 * GET /x/web-interface/view?bvid=..., answered from the videos of the data file.
 */
using static NordaTix.SongInfo;

namespace HostStandIn;

public static class VideoApi
{
    public static void Map(WebApplication app, StandInData data)
    {
        app.MapGet("/x/web-interface/view", (HttpRequest request) =>
        {
            var video = data.Videos.FirstOrDefault(v => v.bvid == request.Query["bvid"]);
            return StandInServer.Json(video == null
                ? new SongResult { code = -404, message = "啥都木有", ttl = "1" }
                : new SongResult { code = 0, message = "0", ttl = "1", data = video });
        });
    }
}
