/*
 * Models a song search reply: a code and a Result holding songCount and a list of Songs. Each song
 * has an id, a name, al (an alist with a picture URL and name) and ar (a list of artists).
 */
using System.Collections.Generic;

namespace NordaTix
{
    public  class wy_SongModel

    {
        public int code {  get; set; }
        public Result result {  get; set; }


        public class Result
        {
            /// <summary>
            /// Typed object, so it takes a value of any shape, which needs casting before use.
            /// </summary>
            public object searchQcReminder { get; set; }



            public long songCount {   get; set; }

            public List<Songs>  songs {  get; set; }

        }

        public class Songs 
        {
            public long id { get; set; }

            public string name { get; set; }

            public alist al { get; set; }

            public List<artists> ar { get; set; }
        }

        public class artists 
        {

            public string img1v1Url { get; set; }

            public string  name { get; set; }

            /// <summary>
            /// Artist id is a string while Songs.id is a long, so the two cannot be compared
            /// without a conversion.
            /// </summary>
            public string  id { get; set; }
        }

        public class alist 
        {
            public string picUrl { get; set; }

            public string name { get; set; }
        }
    }
}
