/*
 * Holds one song record with an id, name, url, image, songer, lyric text, time, size and level,
 * plus wy_SongResult, which pairs a code with a list of these records.
 */
using System.Collections.Generic;

namespace OblaZa.WyMusicModel
{
    public  class Wy_Song
    {
        public long id {  get; set; }

        public string  name { get; set; }

        public string url {  get; set; }

        public string img { get; set; }

        public string songer { get; set; }
        public string lyric { get; set; }
        public long time { get; set; }
        public long size { get; set; }
        public string level { get; set; }

    }

    /// <summary>
    /// 响应结果
    /// </summary>
    public class wy_SongResult
    {
        public int code { get; set; }
        public List<Wy_Song> data { get; set; }
    }
}
