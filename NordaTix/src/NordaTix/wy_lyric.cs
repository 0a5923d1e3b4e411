/*
 * Wraps a status code and an lrc object whose lyric text comes with a version string.
 */
namespace NordaTix
{
    public  class wy_lyric

    {
        public wy_lyricModel lrc {  get; set; }


        public int code { get; set; }

        public  class wy_lyricModel
        {
            public string version { get; set; }
            public string lyric { get; set; }
        }

    }
}
