/*
 * Carries a size pair, a needTransition flag and a video play URL.
 */
namespace NordaTix
{
    public  class SongCover
    {
        public int height { get; set; }
        public int weight { get; set; }

        public bool needTransition { get; set; }  
        
        public string videoPlayUrl { get; set; }
    }
}
