/*
 * Wraps a status code, a message and a list of Wy_Song entries.
 */
using System.Collections.Generic;

namespace OblaZa.WyMusicModel
{
    public  class Wy_Result
    {

        public int code { get; set; }
        public string message { get; set; }

        public List<Wy_Song> data {  get; set; }


    }
}
