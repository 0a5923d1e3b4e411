/*
 * Starts the player by building a dependency-injection host with the windows, view models and chat
 * and song services, then showing the main window taken from that host. The tray icon defined in
 * the application resources is bound to a view model that wraps the same main window. The three
 * process-wide exception events are then hooked, and each one sends its message to Logger and
 * ShowError. Last, a named system mutex is taken; a second copy warns, shuts down and returns
 * before it registers the exit handler that releases the mutex.
 */
using EldeLix.Common;
using EldeLix.Models;
using EldeLix.View;
using EldeLix.ViewModels;
using EldeLix_Mapper.BiliServices;
using EldeLix_Mapper.Common;
using EldeLix_Mapper.Http_mapper;
using EldeLix_Mapper.wy;
using MimeNex.BiliServices;
using MimeNex.Common;
using MimeNex.Http_service;
using MimeNex.wy;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Windows;

namespace EldeLix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon taskbarIcon;

        private IHost host;
        private NotifyIconViewModel? notifyIconViewModel;
        /// <summary>
        /// Held in a static field for the life of the process, so the named mutex stays open and a
        /// later copy can detect it.
        /// </summary>
        private static Mutex? _mutex;
        private const string AppMutexName = "EldeLix";

        protected override async void OnStartup(StartupEventArgs e)
        {
            // Views and view models are singletons, so every lookup gets the same instance and
            // keeps its state; only the main window is transient, and it is resolved just once
            // below.
            host = Host.CreateDefaultBuilder(e.Args).ConfigureServices((context, services) =>
            {
                // view
                services.AddTransient<MainWindow>();
                services.AddSingleton<MainViewModel>();
                services.AddSingleton<SongsView>();
                services.AddSingleton<SongsViewModel>();
                services.AddSingleton<LiveConfigView>();
                services.AddSingleton<LiveConfigViewModel>();
                services.AddSingleton<PlayerWindow>();
                services.AddSingleton<PlaySettingsViewModel>();
                services.AddSingleton<PlaySettings>();


                // http service
                services.AddTransient<HttpMapper, HttpService>();
                // #region bili live
                services.AddSingleton<BiliLiveWebSocket, BiliLiveWebSocketService>();
                services.AddScoped<BiliRequestMapper, BiliRequestService>();
                // common service
                services.AddScoped<BiliMessageMapper, BiliMessageService>();
                services.AddScoped<BliveUtilsMapper, BliveUtilsService>();
                services.AddScoped<WyPlayerMapper, WyPlayerService>();
                // #endregion

                // dialog service
                services.AddScoped<IDialogService, DialogService>();
            }).Build();


            var mainWindow = host.Services.GetRequiredService<MainWindow>();
            // Registering the resolved window as the application's main window lets WPF's
            // main-window shutdown handling apply to it; the tray view model receives this same
            // instance below.
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();

            base.OnStartup(e);


            // The cast throws if the resource under this key is missing or is of another type.
            taskbarIcon = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)Resources["taskbarIcon"];


            //给系统托盘部分初始化，当前mainWindow 窗口
            notifyIconViewModel = new NotifyIconViewModel(taskbarIcon, mainWindow);
            // The tray icon's menu bindings resolve against this view model.
            taskbarIcon.DataContext = notifyIconViewModel;

            // A minimised main window goes to the tray; the tray's ShowWindowCommand brings it back.
            mainWindow.StateChanged += (s, args) =>
            {
                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.Hide();
                    notifyIconViewModel.MiniNotifyMessage();
                }
            };

            this.DispatcherUnhandledException += App_DispatcherUnhandledException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            ShowError("这一定是一个浪漫的故事,你说对吧?🎶");

            bool createdNew;
            // Passing true asks for initial ownership, but the mutex is owned only when createdNew
            // comes back true; false means another running copy already created it.
            _mutex = new Mutex(true, AppMutexName, out createdNew);

            if (!createdNew)
            {
                MessageBox.Show("程序已经在运行中！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                ActivateExistingInstance();
                Application.Current.Shutdown();
                return;
            }

            // Registered only after the check, so a copy that does not own the mutex never calls
            // ReleaseMutex, which throws for a non-owner.
            Application.Current.Exit += (s, args) => _mutex?.ReleaseMutex();
        }


        private void ActivateExistingInstance()
        {
        }


        #region 应用程序未处理的异常

        void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so a value that is not an Exception yields null
            // here and a null message below; the runtime still ends the process after this event.
            var ex = e.ExceptionObject as Exception;
            Logger.Error(ex?.Message);
            ShowError(ex?.Message);
        }


        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error(e.Exception.Source + e.Exception.Message);
            ShowError(e.Exception.Message);
            //处理完后，我们需要将Handler值设置为true，表示此异常已处理，要不然程序还是会关闭的
            e.Handled = true;
        }
        #endregion

        protected override void OnExit(ExitEventArgs e)
        {
            // Clean up notifyicon (would otherwise stay open until application finishes)
            taskbarIcon?.Dispose();
            // base.OnExit raises the Exit event, so the mutex release registered in OnStartup runs
            // after the icon is disposed.
            base.OnExit(e);
        }

        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            // Raised when a faulted task whose exception nobody awaited or inspected is collected;
            // Message comes from the AggregateException that wraps the task's errors.
            ShowError($"未观察到的 Task 异常：{e.Exception.Message}");
            Logger.Error($"未观察到的 Task 异常：{e.Exception.Message}");
            e.SetObserved(); //异常处理后需要标记异常为已监测
        }

        /// <summary>
        /// 显示错误提示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        public static void ShowError(string? message, string title = "应用程序错误")
        {
            // The same toast, with the message box as fallback, that the live page shows.
            LiveConfigViewModel.ShowError(message, title);
        }
    }
}
