/*
 * Holds a status code, a message and a cookie string.
 */
namespace NordaTix
{
    public class wy_checkModel
    {

        public int code { get; set; }

        public string  cookie { get; set; }

        public string message { get; set; }
    }
}
