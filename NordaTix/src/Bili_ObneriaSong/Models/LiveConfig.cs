/*
 * Holds streamer settings: the identity code, level-gated song requests with fansLevel, which
 * players are enabled, and song-change, auto-open and lyric toggles. It also holds the video
 * player width and height, the room manager entries and the song-list auto-open flag.
 */
namespace Bili_ObneriaSong.Models
{
    public class LiveConfig
    {
        /// <summary>
        /// 主播身份 密钥
        /// </summary>
        public string Id_code { get; set; }

        public bool OpenLevelSong {  get; set; }

       /// <summary>
       /// No range check here, so any int, including a negative one, is stored.
       /// </summary>
       public int fansLevel {  get; set; }


       public bool playerModel_Bili {  get; set; }

       public bool playerModel_Wy {  get; set; }
       
       public bool isChangeSong {  get; set; }

       public bool AutoOpen {  get; set; }

       public bool IsOpenLyric {  get; set; } 

       public bool AutoOpenVideoPlayer { get; set; }


        public int width { get; set; }

        public int height { get; set; }

        /// <summary>
        /// A single string, not a collection of LiveRoomManager objects.
        /// </summary>
        public string  liveRoomManagers { get; set; }

        public bool  IsAutoOpenSongList { get; set; }
    }
}
