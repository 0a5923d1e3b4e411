using Bili_ObneriaSong.Models;

namespace EldeLix_Mapper.BiliServices;

/// <summary>
/// Requests of the live open platform: start, heartbeat and end of a session, and video titles.
/// </summary>
public interface BiliRequestMapper
{
    LiveResult StartLive(string code, long app_id);

    void EndLive(string game_id, long app_id);

    void heartbeat(string game_id);

    Task<string> GetVideoTitleByBV(string bvNumber);
}
