/*
 * Holds a video's aip, bvid, title, text duration, tname and tname_v2; the nested SongResult wraps
 * one SongInfo with a code, a message and a string ttl.
 */
namespace NordaTix
{
    public class SongInfo
    {

        public long aip { get; set; }

        public string bvid { get; set; }

        public string title { get; set; }

        public string duration { get; set; }

        public string tname { get; set; }

        public string tname_v2 { get; set; }


        public class SongResult
        {
            public int code { get; set; }
            public string message { get; set; }

            public string ttl { get; set; }

            public SongInfo data { get; set; }


        }
    }
}
