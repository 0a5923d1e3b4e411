/*
 * Holds one chat message's data in plain auto-properties; only Tip goes through a backing field so
 * its setter can raise PropertyChanged for bound views.
 */
using OblaZa.WyMusicModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Bili_ObneriaSong.Models
{
    public class Brrage : INotifyPropertyChanged
    {
        private string tip;
        public string Tip
        {
            get { return tip; }
            // Raises the event on every assignment, even when the value is unchanged.
            set
            {
                tip = value;
                OnPropertyChanged(nameof(Tip));
            }
        }
        /// <summary>
        /// These auto-properties raise no notification, so bound views won't see later changes.
        /// </summary>
        public string avatar { get; set; }
        public string userName { get; set; }
        public string fansCard { get; set; }
        public string msg { get; set; }
        public int level { get; set; }
        public string title { get; set; }
        public string playModel { get; set; }
        public string BV { get; set; }
        public Wy_Song song { get; set; }
        public event PropertyChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When name is omitted, CallerMemberName supplies the caller's member name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
