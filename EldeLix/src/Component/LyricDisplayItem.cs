using CommunityToolkit.Mvvm.ComponentModel;

namespace EldeLix.Component
{
    /// <summary>
    /// One lyric line as LyricView shows it; IsCurrent marks the line being sung.
    /// </summary>
    public class LyricDisplayItem : ObservableObject
    {
        private bool _isCurrent;

        public TimeSpan Time { get; set; }

        public string Text { get; set; }

        public bool IsCurrent
        {
            get => _isCurrent;
            set => SetProperty(ref _isCurrent, value);
        }
    }
}
