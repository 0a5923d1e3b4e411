/*
 * Wraps a music web API's login, search, song URL, lyric and cover endpoints, all sent through
 * HttpMapper.Post against the base address set in the constructor. Login state lives in two files
 * under config: auth.config holds the raw cookie text, and userinfo.data holds a serialized
 * wy_UserInfo. GetCookie wraps the cookie text as JSON for requests, and CheckLogin needs both
 * files. Lyric, song URL and search failures come back as result objects with code 404 instead of
 * exceptions.
 */
using EldeLix_Mapper.Http_mapper;
using EldeLix_Mapper.wy;
using OblaZa;
using OblaZa.WyMusicModel;
using NordaTix;
using Newtonsoft.Json;

namespace MimeNex.wy;

public class WyPlayerService : WyPlayerMapper
{

    private HttpMapper _httpmapper;
    private string userInfopath = AppDomain.CurrentDomain.BaseDirectory + "config/userinfo.data";
    private string authPath = AppDomain.CurrentDomain.BaseDirectory + "config/auth.config";
    public WyPlayerService(HttpMapper httpMapper)
    {
        _httpmapper = httpMapper;
        // This sets the shared client's base address, so it has to happen before that HttpMapper
        // sends any request.
        _httpmapper.InitLiveConfig("http://music-api.example:3000", "", "");
    }
    public  string CheckQRStatus(string key)
    {
        return _httpmapper.Post("/login/qr/check?key="
            + key + "&timestamp=" + DateTime.Now.ToLocalTime(), null);
    }

    public  string createQRCode(string uniKey, bool qrimg)
    {
        var url = "/login/qr/create?qrimg=" + qrimg.ToString().ToLower() + "&key="+uniKey;
        return _httpmapper.Post(url, null);
    }

    /// <summary>
    /// Returns an empty string when there is no auth file. Otherwise the file text is wrapped as
    /// JSON with a cookie property, for example {"cookie":"abc"}.
    /// </summary>
    public string GetCookie()
    {
        if (File.Exists(authPath))
        {
            var fileContent = File.ReadAllText(authPath);
            return JsonConvert.SerializeObject(new { cookie = fileContent });
        }
        return "";
    }

    public string GetKey()
    {
        return _httpmapper.Post("/login/qr/key", null);
    }

    public string GetLoginStatus(string cookie)
    {
        return _httpmapper.Post("/login/status?timestamp=" + DateTime.Now.ToLocalTime(), null, cookie);
    }

    public ResultModel<SongCover> GetSongCover(string id, string cookie)
    {
        return JsonConvert.DeserializeObject<ResultModel<SongCover>>(_httpmapper.Post((
           "/song/dynamic/cover" + "?id=" + id + "&timestamp=" + DateTime.Now.ToLocalTime()), null, cookie));
    }
    public wy_lyric GetLyric(string id, string cookie)
    {
        try
        {
            return JsonConvert.DeserializeObject<wy_lyric>(_httpmapper.Post(("/lyric?id="      + id + "&timestamp=" + DateTime.Now.ToLocalTime()), null, cookie));
        }
        catch (Exception)
        {
            return new wy_lyric() { code = 404, };
        }
    }
    /// <summary>
    /// Asks for the exhigh level for the pc os. Any exception, including a parse error, gives code
    /// 404 instead.
    /// </summary>
    public wy_SongResult GetSongUrl(string id, string cookie)
    {
        try
        {
            var url = "/song/url/v1?id=" +
                                                                  id 
             + "&level=exhigh&os=pc&timestamp=" + DateTime.Now.ToLocalTime();
            return JsonConvert.DeserializeObject<wy_SongResult>(_httpmapper.Post(url, null, cookie));
        }
        catch (Exception)
        {
            return new wy_SongResult() { code = 404, };
        }
    }

    /// <summary>
    /// The local files are cleared before the logout request, so the app counts as logged out
    /// locally whatever the request returns.
    /// </summary>
    public void LogOut(string cookie)
    {
        File.WriteAllText(authPath, "");
        File.WriteAllText(userInfopath, "");
        _httpmapper.Post("/logout", null, cookie);
    }

    /// <summary>
    /// True only when auth.config has text and userinfo.data parses to a user whose data.Code is
    /// not 400. Any exception, such as a missing userinfo file, counts as logged out.
    /// </summary>
    public bool CheckLogin()
    {
        try
        {
            if (File.Exists(authPath))
            {
                var fileRead = File.ReadAllText(authPath);
                if (string.IsNullOrEmpty(fileRead))
                {
                    return false;
                }
                var wyUserInfo = GetWy_UserInfo();
                if (wyUserInfo.data.Code != 400)
                {
                    return true;
                }
            }

            return false;
        }
        catch (Exception)
        {
            return false;   
        }
        
    }

    public wy_SongModel SearchSongList(string searchName, int limit)
    {
        // The keyword is URL-escaped and limit caps the hit count; ParseNotice passes 10.
        var response = _httpmapper.Post("/cloudsearch?keywords=" + Uri.EscapeDataString(searchName) + "&limit="+limit
            + "&timestamp=" + DateTime.Now.ToLocalTime(), null);
        try
        {
            return JsonConvert.DeserializeObject<wy_SongModel>(response);
        }
        catch (Exception)
        {
        }

        // A response that can't be parsed gives code 404, which ParseNotice treats as no result
        // because it checks for 200.
        return new wy_SongModel()
        {
            code = 404
        };      
    }

    public wy_UserInfo GetWy_UserInfo()
    {
        var content = File.ReadAllText(userInfopath);
        // A blank file yields data.Code 400, which CheckLogin reads as logged out.
        if (string.IsNullOrWhiteSpace(content))
        {
            return new wy_UserInfo()
            {
                data =
                {
                    Code = 400

                }
            };
        }
        return JsonConvert.DeserializeObject<wy_UserInfo>(content);
    }
}
