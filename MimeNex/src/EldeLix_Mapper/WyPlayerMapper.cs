using NordaTix;
using OblaZa;
using OblaZa.WyMusicModel;

namespace EldeLix_Mapper.wy;

/// <summary>
/// The music API: search, play URLs, lyrics, covers and the QR sign-in.
/// </summary>
public interface WyPlayerMapper
{
    string CheckQRStatus(string key);

    string createQRCode(string uniKey, bool qrimg);

    string GetCookie();

    string GetKey();

    string GetLoginStatus(string cookie);

    ResultModel<SongCover> GetSongCover(string id, string cookie);

    wy_lyric GetLyric(string id, string cookie);

    wy_SongResult GetSongUrl(string id, string cookie);

    void LogOut(string cookie);

    bool CheckLogin();

    wy_SongModel SearchSongList(string searchName, int limit);

    wy_UserInfo GetWy_UserInfo();
}
