/*
 * Turns each raw live-room notice into danmaku events and song requests. ParseNotice parses the
 * JSON and, for danmaku messages, raises UpdateDmData, then raises ProcessCommand for
 * command-prefixed text, and then tries to resolve a song request. A request is either a BV id
 * pulled from the message or, when music mode is on, a song name that is searched, with the first
 * hit's URL, artist, cover and lyric fetched through WyPlayerMapper. Queue changes run on the WPF
 * dispatcher, where the shared songsBrrage list is either checked for a repeat or appended to and
 * announced through AddNewSongPlay. The config is re-read through BliveUtilsMapper on every call.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Bili_ObneriaSong.Models;
using EldeLix_Mapper.BiliServices;
using EldeLix_Mapper.Common;
using OblaZa.WyMusicModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordaTix;
using static NordaTix.SongInfo;
using EldeLix_Mapper.wy;

namespace MimeNex.Common;

public class BiliMessageService : BiliMessageMapper
{
    /// <summary>
    /// Reloaded from the liveRoomManagers JSON on each danmaku, falling back to an empty list, and
    /// then the incoming message is appended to it.
    /// </summary>
    private List<DmData> dmDatas;
    public event Action<DmData> UpdateDmData;
    /// <summary>
    /// Replaced by a fresh ReadConfig at the start of every ParseNotice, so settings changes take
    /// effect from the next notice. The dispatcher callback reads this field when it runs, so it
    /// sees whichever config was loaded most recently.
    /// </summary>
    private LiveConfig _liveConfig;
    private BliveUtilsMapper _bliveUtilsMapper;
    private BiliRequestMapper _biliRequestMapper;
    private WyPlayerMapper _wyPlayerMapper;

    /// <summary>
    /// The request queue that AddNewSongPlay listeners receive. This class only adds to it inside
    /// Dispatcher.BeginInvoke callbacks, so a UI binding to the ObservableCollection is updated on
    /// the UI thread.
    /// </summary>
    private ObservableCollection<Brrage> songsBrrage;

    // 弹幕命令事件
    public event Action<string, DmData> ProcessCommand;
    /// <summary>
    /// Receives the whole queue plus the index of the entry just added.
    /// </summary>
    public event Action<ObservableCollection<Brrage>, int> AddNewSongPlay;

    public event Action<Brrage> SetPlayOldToNewSong; //自动把当前播放切换为新的歌曲

    public BiliMessageService(BliveUtilsMapper bliveUtilsMapper, 
        WyPlayerMapper wyPlayerMapper,
       
        BiliRequestMapper biliRequestMapper)
    {
        _bliveUtilsMapper = bliveUtilsMapper;
        _wyPlayerMapper = wyPlayerMapper;
        _biliRequestMapper = biliRequestMapper;
        songsBrrage = new ObservableCollection<Brrage>();
    }

    /// <summary>
    /// Expects a JSON object with a cmd string and a data payload. A parse error in rawMessage is
    /// raised to the caller, because it happens before the try. Any exception inside the switch is
    /// caught and the notice is dropped.
    /// </summary>
    public void ParseNotice(string rawMessage)
    {
        _liveConfig = _bliveUtilsMapper.ReadConfig();
        var jObject = JObject.Parse(rawMessage);
        // The data token is turned back into a string so it can be deserialized into DmData below.
        // A missing or blank data field ends processing before cmd is looked at.
        var data = jObject["data"]?.ToString();
        if (string.IsNullOrWhiteSpace(data))
        {
            return;
        }

        try
        {
            switch (jObject["cmd"]?.ToString())
            {
                case "LIVE_OPEN_PLATFORM_DM":
                    
                    var dm = JsonConvert.DeserializeObject<DmData>(data);
                    // The room-manager list is parsed again from config each time. A blank
                    // setting, or JSON that yields null, leaves an empty list instead.
                    if(!string.IsNullOrWhiteSpace(_liveConfig.liveRoomManagers))
                    {
                        dmDatas = JsonConvert.DeserializeObject<List<DmData>>(_liveConfig.liveRoomManagers);
                    }
                    if(dmDatas == null)
                    {
                        dmDatas = new List<DmData>();
                    }
                    dmDatas?.Add(dm);
                    UpdateDmData?.Invoke(dm);
                    // With level gating on, a viewer whose fan medal level is below fansLevel
                    // stops here. UpdateDmData has already fired by this point, so the message is
                    // still passed on, but no command or song request runs. Example: with
                    // fansLevel 5, a medal level of 3 returns here.
                    if (_liveConfig.OpenLevelSong && dm.FansMedalLevel < _liveConfig.fansLevel)
                    {
                        return;
                    }
                   
                    //处理命令
                    if (IsCommand(dm.Msg))
                    {
                        // A command does not end processing, so the song checks below still run. A
                        // message starting with a command prefix cannot match either 点歌 pattern,
                        // though, because both patterns must begin with 点.
                        ProcessCommand?.Invoke(dm.Msg, dm);
                       
                    }

                    var bvId = "";
                    //处理点歌
                    if (_liveConfig.playerModel_Bili)
                    {
                        // Gives the 10-character BV id from a message such as "点歌 BV12O4y1o7vG",
                        // or null when the message is not that kind of request.
                        bvId = _bliveUtilsMapper.ExtractBvFromPointSong(dm.Msg);
                    }

                    var SongName = "";
                    Wy_Song? song = null;
                    //music.163
                    if (_liveConfig.playerModel_Wy)
                    {
                        
                        //判断是否是网易云点歌 歌名
                        SongName = _bliveUtilsMapper.ExtractSongNameFromPointSong(dm.Msg);
                        // ExtractSongNameFromPointSong returns null for BV requests. So when both
                        // modes are on, a BV message keeps the bvId set above and skips the
                        // search.
                        if (!string.IsNullOrWhiteSpace(SongName))
                        {
                            // Asks for up to 10 hits, but only the first one is used.
                            var searchResult = _wyPlayerMapper.SearchSongList(SongName, 10);
                            if (searchResult.code == 200)
                            {
                                if (searchResult.result.songCount > 0)
                                {
                                    var s = searchResult.result.songs[0];
                                    var id = s.id.ToString();
                                    var cookie = _wyPlayerMapper.GetCookie();
                                    song = new Wy_Song();
                                    song.id = s.id;
                                    // The stored name is the text the viewer typed, not the
                                    // matched song's own name.
                                    song.name = SongName;
                                    if (s != null)
                                    {
                                        if (s.ar?.Count > 0)
                                        {
                                            song.songer = s.ar[0]?.name;
                                        }
                                    }

                                    song.img = s.al?.picUrl;
                                    var songUrlResult = _wyPlayerMapper.GetSongUrl(id, cookie);
                                    // In music mode bvId is reused to hold the playable URL of the
                                    // first hit. If no URL comes back, it stays empty and the
                                    // request is dropped at the check below.
                                    bvId = songUrlResult?.data[0]?.url;
                                    var songLyric = _wyPlayerMapper.GetLyric(id,cookie);
                                    // GetLyric reports its own failures as code 404, which sets a
                                    // placeholder lyric. Non-empty lrc text replaces it.
                                    if (songLyric.code == 404)
                                    {
                                        song.lyric = "获取歌词错误!";
                                    }
                                    if (!string.IsNullOrWhiteSpace(songLyric.lrc?.lyric))
                                    {
                                        song.lyric = songLyric.lrc.lyric;
                                    }
                                }
                            }
                        }
                    }


                    // Nothing is queued unless a BV id or a song URL was found.
                    if (!string.IsNullOrEmpty(bvId))
                    {
                        // BeginInvoke queues the work on the UI thread and returns, so ParseNotice
                        // can finish before the queue is checked or changed.
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            var existing = songsBrrage.Where(a => a.BV == bvId).FirstOrDefault();
                            if(!string.IsNullOrWhiteSpace(SongName))
                            {
                                // For name requests, a match on song id replaces the BV-value
                                // match found just above.
                                existing = songsBrrage.Where(a => a.song != null &&  a.song.id == song.id).FirstOrDefault();
                            }
                            if(existing != null)
                            {
                                // A repeat is never added twice. With isChangeSong set, playback
                                // switches to the existing entry; otherwise the request is
                                // ignored.
                                if(_liveConfig.isChangeSong)
                                {
                                    //切换到这个播放
                                    SetPlayOldToNewSong?.Invoke(existing);
                                }
                            }else
                            {
                                SongResult songResult = null;
                                Brrage brrage = null;
                                // Entries are built here only when no song name was parsed, so
                                // name requests never take this path, even with both modes on.
                                if(_liveConfig.playerModel_Bili && string.IsNullOrWhiteSpace(SongName))
                                { 
                                    // Blocks on the title lookup inside the UI dispatcher
                                    // callback, outside the try above. A lookup that fails or
                                    // finds no video drops the request, as that try does.
                                    try
                                    {
                                        songResult = JsonConvert.DeserializeObject<SongResult>(_biliRequestMapper.GetVideoTitleByBV(bvId).Result);
                                        brrage = new Brrage()
                                        {
                                            avatar = dm.Uface,
                                            fansCard = dm.FansMedalName,
                                            level = dm.FansMedalLevel,
                                            BV = bvId,
                                            title = songResult.data.title,
                                            userName = dm.Uname,
                                            msg = dm.Msg,
                                            playModel = "B"
                                        };
                                    }
                                    catch (Exception)
                                    {
                                        return;
                                    }
                                }
                                // A name request's entry carries the fetched song and its URL in
                                // BV, with a title of typed name and artist, such as
                                // "name:artist".
                                if(_liveConfig.playerModel_Wy)
                                {
                                    //到 playerWy
                                    if (!string.IsNullOrWhiteSpace(SongName))
                                    {
                                        brrage = new Brrage()
                                        {
                                            avatar = dm.Uface,
                                            fansCard = dm.FansMedalName,
                                            level = dm.FansMedalLevel,
                                            BV = bvId,
                                            title = SongName + ":" + song.songer,
                                            userName = dm.Uname,
                                            msg = dm.Msg,
                                            song = song,
                                            playModel = "wy"
                                        };
                                    }
                                    
                                }
                                
                                songsBrrage.Add(brrage);
                                // IndexOf looks up the entry just added, so listeners get its
                                // position in the queue.
                                AddNewSongPlay?.Invoke(songsBrrage, songsBrrage.IndexOf(brrage));
                                //执行新的歌曲
                            }
                           
                        });
                    }

                    break;
                // These notice types are matched but do nothing.
                case "LIVE_OPEN_PLATFORM_SUPER_CHAT":
                    break;
                case "LIVE_OPEN_PLATFORM_LIVE_START":
                    break;
                case "LIVE_OPEN_PLATFORM_LIVE_END":
                    break;
            }
           }catch(Exception)
            {
            }
        
    }

    /// <summary>
    /// 判断是否为命令消息（以 / 或 ！ 开头）
    /// </summary>
    public bool IsCommand(string message)
    {
        // Both the fullwidth ！ and the ASCII ! count as prefixes, along with /. The message is
        // trimmed first, so "  /skip" is a command.
        char[] commandPrefixes = ['/', '！', '!'];
        if (string.IsNullOrWhiteSpace(message))
            return false;
        return commandPrefixes.Any(prefix => message.Trim().StartsWith(prefix));
    }
}
