using Bili_ObneriaSong.Models;

namespace EldeLix_Mapper.Common;

/// <summary>
/// Hashing and signing helpers, the stored live configuration and the chat request rules.
/// </summary>
public interface BliveUtilsMapper
{
    string Md5(string source);

    string ComputeMd5HexLower(string input);

    string SignToHex(string message, string key);

    string HmacSHA256(string message, string secret);

    string SignToBase64(string message, string key);

    LiveConfig ReadConfig();

    void SaveConfig(LiveConfig liveConfig);

    string ExtractBvFromPointSong(string dmMsg);

    string ExtractSongNameFromPointSong(string dmMsg);
}
