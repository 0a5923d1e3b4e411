/*
 * Backs the tray icon. Its three commands show the main window, call
 * PlayerWindowManager.ActiveHidePlayer and shut the application down, and MiniNotifyMessage shows
 * a balloon tip about minimising to the tray. The injected MainWindow is a fallback that
 * ShowWindow registers as Application.Current.MainWindow when none is set.
 */
using Bili_ObneriaSong.Common;
using Hardcodet.Wpf.TaskbarNotification;
using EldeLix;
using System.Windows;
using System.Windows.Input;

namespace EldeLix.Models
{
    public class NotifyIconViewModel
    {
        private readonly TaskbarIcon _taskbaricon;
        private MainWindow _mainWindow;

        public ICommand ShowWindowCommand { get; }
        public ICommand ExitCommand { get; }
        public ICommand ShowVideoCommand { get; }

        public NotifyIconViewModel(
            TaskbarIcon taskbarIcon,
            MainWindow mainWindow
            )
        {
            _mainWindow = mainWindow;
            _taskbaricon = taskbarIcon;
            ShowWindowCommand = new RelayCommand(ShowWindow);
            ExitCommand = new RelayCommand(ExitApplication);
            ShowVideoCommand = new RelayCommand(ShowVideoPlayer);
        }

        public void MiniNotifyMessage()
        {
            // The balloon appears only while the application has a main window.
            if(Application.Current.MainWindow != null)
            {
                _taskbaricon.ShowBalloonTip("窗口已经最小化到任务栏", "提示消息！", BalloonIcon.Info);
            }
        }

        public void ShowWindow(object parameter)
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // A visible window is only brought to the front, while a hidden one is shown and
                // restored to normal state.
                if (mainWindow.IsVisible)
                {
                    // 如果窗口已显示，则激活窗口（提到最上层）
                    mainWindow.Activate();
                }
                else
                {
                    mainWindow.Show();
                    mainWindow.Visibility = Visibility.Visible;
                    mainWindow.WindowState = WindowState.Normal;
                }
            }
            else
            {
                // With no main window set, the injected one is registered and shown, so later
                // calls take the branch above.
                Application.Current.MainWindow = _mainWindow;
                Application.Current.MainWindow.Show();
            }
        }

        public void ShowVideoPlayer(object parameter)
        {
            if (Application.Current.MainWindow != null)
            {
                PlayerWindowManager.ActiveHidePlayer();
            }
        }

        public void ExitApplication(object parameter)
        {
            // Shutdown ends the application even when the main window is only hidden.
            Application.Current.Shutdown();
        }
    }
}
