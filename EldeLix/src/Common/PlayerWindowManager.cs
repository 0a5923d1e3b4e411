using Bili_ObneriaSong.Models;
using EldeLix.View;
using EldeLix_Mapper.BiliServices;

namespace Bili_ObneriaSong.Common
{
    /// <summary>
    /// Owns the one player window, created on first need, and passes playback calls on to it.
    /// </summary>
    public static class PlayerWindowManager
    {
        public static BiliRequestMapper _biliRequestMapper;

        /// <summary>
        /// The window's PlayVideoInfo, raised with the window as sender.
        /// </summary>
        public static event EventHandler<string> PlayVideoInfo;

        private static PlayerWindow _playerWindow;

        private static PlayerWindow Player
        {
            get
            {
                if (_playerWindow == null)
                {
                    _playerWindow = new PlayerWindow(_biliRequestMapper);
                    _playerWindow.PlayVideoInfo += (sender, info) => PlayVideoInfo?.Invoke(sender, info);
                }
                return _playerWindow;
            }
        }

        public static void ShowPlayer(Brrage brrage)
        {
            Player.Show();
            Player.playVideo(brrage);
        }

        /// <summary>
        /// Shows a hidden player and hides a shown one.
        /// </summary>
        public static void ActiveHidePlayer()
        {
            if (Player.IsVisible)
            {
                Player.Hide();
            }
            else
            {
                Player.Show();
                Player.Activate();
            }
        }

        public static void play() => _playerWindow?.play();

        public static void pause() => _playerWindow?.pause();

        public static void ShowLyric() => _playerWindow?.ShowLyric();

        public static void HideLyric() => _playerWindow?.HideLyric();
    }
}
