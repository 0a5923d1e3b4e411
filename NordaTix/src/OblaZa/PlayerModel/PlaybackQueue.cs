/*
 * Holds a single entry, not a collection: the requester's avatar, name, fansCard, level and
 * message, plus the song title, playModel, PlayId and a free-text Tip.
 */
namespace OblaZa.PlayerModel
{
    /// <summary>
    /// 播放队列
    /// </summary>
    public class  PlaybackQueue
    {
        private string tip;

        public string Tip { get { return tip; } set { tip = value; } }

        public string avatar { get; set; }

        public string userName {  get; set; }

       public string fansCard { get; set; }

       public string msg {  get; set; }
        public int level { get; set; }

        public string title { get; set; }

        public string playModel { get; set; }
        public string PlayId { get; set; }
    }


}
