/*
 * View model for the main shell: it hosts a fixed set of pages in a Grid, switches between them by
 * name and keeps the window title ticking with the time. The constructor initialises the live
 * configuration on HttpMapper, builds the name-to-page dictionary, starts a one-second timer and
 * parses a sample lyric pair. MainLoaded must run before any navigation, because it sizes the main
 * window from the stored LiveConfig and stores the Grid that NavigateToSongView fills. Each
 * command getter builds a new RelayCommand every time it is read.
 */
using Bili_ObneriaSong.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EldeLix.Models;
using EldeLix.View;
using EldeLix_Mapper.Common;
using EldeLix_Mapper.Http_mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace EldeLix.ViewModels
{
    public class MainViewModel : ObservableObject
    {
        private Grid _main;
        private Dictionary<string,UserControl> usercontrols;
        private BliveUtilsMapper _bliveUtilsMapper;
        private IDialogService _dialogService;
        public MainViewModel(
            LiveConfigView liveConfigView, 
            SongsView songsView, 
            PlaySettings playSettings,
            HttpMapper httpMapper,
            BliveUtilsMapper bliveUtilsMapper,
            IDialogService dialogService)
        {
            httpMapper.InitLiveConfig("http://player-config.example:3000",
                "YOUR_APP_KEY",
                "YOUR_APP_SECRET"
                );
            NavigatePath = new List<string>();
            // The keys are the strings NavigateToSongView receives, and a name not listed here
            // throws KeyNotFoundException. Three pages come from the constructor arguments and the
            // last two are created here.
            usercontrols = new Dictionary<string, UserControl>()
            {
                {"SongsView",songsView },
                {"PlaySettings",playSettings},
                {"LiveConfigView",liveConfigView},
                {"MusicConfigView",new MusicConfigView()},
                {"AboutView",new AboutView() }
            };

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed runs
            // off the UI thread.
            System.Timers.Timer timer = new System.Timers.Timer(1000);
            // Hook up the Elapsed event for the timer.
            timer.Elapsed += Timer_Elapsed;
            timer.AutoReset = true;
            timer.Start();

            ParseLyric();

            _bliveUtilsMapper = bliveUtilsMapper;
            _dialogService = dialogService;

        }

        private int lyric_index = 0;
        private string[] lyrics = new string[]{
            "[01:20.015]翻开回忆角落完美的生活",
            "[01:23.500]珍藏的笑容像璀璨的烟火",
            "[01:27.200]如今只是泡沫",
            "[01:30.800]一触就破",
            "[02:45.00]两分钟格式",//两分钟存在0	
            "[2:30]没有毫秒",//没有位数	
            "[120:30.500]长时间格式",//三分钟以上格式			
        };

        public void ParseLyric()
        {
            // The pattern needs "[" followed by exactly two minute digits and two second digits,
            // then two or three fraction digits, so "[2:30]" and "[120:30.500]" give no match.
            Regex r = new Regex(@"\[(\d{2}):(\d{2}\.\d{2,3})\]");
            string current_time_str = r.Match(lyrics[lyric_index]).Value;
            // This reads the entry after lyric_index, so lyric_index must stay below the last
            // index of lyrics.
            string next_time_str = r.Match(lyrics[lyric_index + 1]).Value;
            //去掉中括号转合法格式
            current_time_str = formatTime(current_time_str);
            next_time_str = formatTime(next_time_str);

            // The format takes exactly three fraction digits: "[01:20.015]" becomes "01:20.015",
            // which is 1 min 20.015 s, and the next entry becomes 1 min 23.500 s.
            var currentTimeSpan = TimeSpan.ParseExact(current_time_str, @"mm\:ss\.fff", null);
            var nextTimeSpan = TimeSpan.ParseExact(next_time_str, @"mm\:ss\.fff", null);
        }
        public string formatTime(string timestr)
        {
            timestr = timestr.Replace("[","").Replace("]","");
            return timestr;
        }


        private string _NowTime = "";

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer writes AppName, not NowTime, so the bound title shows the clock and
            // changes once a second.
            AppName = $"小云雀点唱机 - "+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string NowTime
        {
            get { return _NowTime; }
            set {
                SetProperty(ref _NowTime, value);
            }
        }
        private string _appName = "小云雀点唱机";
        public string AppName
        {
            get { return _appName; }
            set
            {
                SetProperty(ref _appName, value);
            }
        }
        private List<string> _NavigatePath;
        public List<string> NavigatePath
        {
            get { return _NavigatePath; }
            set {
                SetProperty(ref _NavigatePath , value );
            }
        }
        public RelayCommand<Grid> MainLoaded { 
            get
            {
                return new RelayCommand<Grid>((Grid main) => {
                    LiveConfig liveConfig = _bliveUtilsMapper.ReadConfig();
                    Application.Current.MainWindow.Width = liveConfig.width;
                    Application.Current.MainWindow.Height = liveConfig.height;
                    _main = main; 
                });
            }
        }

        public RelayCommand<string> NavigateToSongView
        {
            get {
                return new RelayCommand<string>((string args) =>
                {
                    // 去除冗余的路径字符
                    if (NavigatePath.FirstOrDefault(a => a == args) == null)
                    {
                        NavigatePath.Add(args);
                    }
                    // Only one page sits in the host Grid at a time, and _main stays null until
                    // MainLoaded has run.
                    _main.Children.Clear();
                    _main.Children.Add(usercontrols[args]);
                }
                    );
            }
        }
        public RelayCommand<object> BreadToView
        {
            get {
                return new RelayCommand<object>((object item) =>
                {

                });
            }
        }

        public RelayCommand<Wpf.Ui.Controls.NavigationView> NavigateChange
        {
            get {
                return new RelayCommand<Wpf.Ui.Controls.NavigationView>((Wpf.Ui.Controls.NavigationView item)=> {
                    // Only the first case shows a dialog, using the selected item's text as its
                    // primary button label. The other two names, and any name not listed, do
                    // nothing.
                    string ViewName = item.SelectedItem.Content.ToString();

                    Wpf.Ui.Controls.MessageBox messageBox = new Wpf.Ui.Controls.MessageBox {
                        PrimaryButtonText = ViewName
                    };
                    switch (ViewName)
                    {
                        case "直播配置":
                            _ = messageBox.ShowDialogAsync();
                            break;
                        case "歌曲点播预览":break;
                        case "播放设置":break;
                    }
                });
            }
        }
    }
}
