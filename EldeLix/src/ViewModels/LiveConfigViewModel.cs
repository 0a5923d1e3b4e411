/*
 * Runs the live-room settings screen and the song queue driven by chat. It loads saved settings
 * into bindable properties, opens and closes the live WebSocket session, and keeps the queue in
 * Brrages. The constructor subscribes once to the socket events and the message mapper's events.
 * Socket text goes to the mapper's ParseNotice, and the mapper's song, user and command events
 * come back into this class. Play_index points into Brrages: PlayNext, PlayPrevious and
 * AddSongOrMoveToEnd adjust it, and SetPlayIndexChange marks the chosen item and passes it to
 * PlayerWindowManager. While the socket is open, a 10-second timer sends heartbeats for the game
 * id that StartLive returned.
 */
namespace EldeLix.ViewModels
{
    using Bili_ObneriaSong.Common;
    using Bili_ObneriaSong.Models;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using NordaTix;
    using EldeLix.Common;
    using EldeLix.View;
    using OblaZa;
    using OblaZa.PlayerModel;
    using OblaZa.WyMusicModel;
    using EldeLix_Mapper.BiliServices;
    using EldeLix_Mapper.Common;
    using EldeLix_Mapper.wy;
    using Microsoft.Toolkit.Uwp.Notifications;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Timer = System.Timers.Timer;

    public class LiveConfigViewModel : ObservableObject
    {
        #region 服务定义
        BiliRequestMapper _BiliRequestMapper;

        BiliLiveWebSocket _BiliLiveWebSocket;

        BiliMessageMapper _BiliMessageMapper;

        BliveUtilsMapper _biliveUtilsMapper;

        WyPlayerMapper _wyPlayerMapper;

        IDialogService _dialogService;

        PlayerWindow _playerWindow;

        /// <summary>
        /// Users seen in chat, one entry per Uid and capped at 1000 entries by
        /// BiliMessageMapper_UpdateDmData. The role dialog receives this list, and the permission
        /// commands look users up in it by display name.
        /// </summary>
        List<DmData> dmDatas;

        /// <summary>
        /// Created the first time it is needed, by OpenSongsQueWindow or by the first PlayVideoInfo
        /// event, and reused after that. CloseSongsQueWindow only hides it.
        /// </summary>
        SongListView songListView;

        /// <summary>
        /// Working copy of the saved settings. ProcessCommand and the lyric commands replace it
        /// with a fresh ReadConfig. SaveConfig copies the bound properties into it before writing
        /// it.
        /// </summary>
        private LiveConfig _LiveConfig;
        #endregion 服务定义

        private bool isFirstLoad;

        /// <summary>
        /// AddNewSongPlay starts playback itself only while this is false. PlayNext and
        /// PlayPrevious clear it when they reach an end of the queue, and SetPlayIndexChange sets
        /// it.
        /// </summary>
        private bool _IsPlay;

        public bool IsPlay
        {
            get
            {
                return _IsPlay;
            }
            set
            {
                SetProperty(ref _IsPlay, value);
            }
        }

        /// <summary>
        /// Index into Brrages of the current song. It can become -1 when AddSongOrMoveToEnd removes
        /// the playing item at index 0. The next PlayNext then lands on index 0, which now holds
        /// the song that came after the removed one.
        /// </summary>
        private int _play_index;

        public int Play_index
        {
            get
            {
                return _play_index;
            }
            set
            {
                SetProperty(ref _play_index, value);
            }
        }

        private LiveStatus _liveStatus;

        public LiveStatus LiveStatus
        {
            get
            {
                return _liveStatus;
            }
            set
            {
                // The setter's work is queued on the UI dispatcher, so reading LiveStatus right
                // after setting it can still return the old value. Error and Close show the
                // connect button, and Success shows the disconnect button. Any other value leaves
                // the brush and both buttons as they were.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    switch (value)
                    {
                        case LiveStatus.Error:
                            ConnectStatusBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e03131"));
                            IsShowConnectBtn = Visibility.Visible;
                            IsShowDisConnectBtn = Visibility.Collapsed;
                            break;

                        case LiveStatus.Success:
                            ConnectStatusBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0ca678"));
                            IsShowConnectBtn = Visibility.Collapsed;
                            IsShowDisConnectBtn = Visibility.Visible;
                            break;

                        case LiveStatus.Close:
                            ConnectStatusBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#868e96"));
                            IsShowConnectBtn = Visibility.Visible;
                            IsShowDisConnectBtn = Visibility.Collapsed;
                            break;
                    }

                    // LiveStatus_text is derived from LiveStatus, so its change is raised only
                    // when the stored value actually changed.
                    if (SetProperty(ref _liveStatus, value))
                    {
                        OnPropertyChanged(nameof(LiveStatus_text));
                    }
                });
            }
        }

        public string LiveStatus_text
        {
            get
            {
                // Display text for each status. Any value not listed falls to the not-connected
                // text.
                return (LiveStatus switch
                {
                    LiveStatus.Loading => "连接中...",
                    LiveStatus.Error => "连接出错!",
                    LiveStatus.Success => "已连接!",
                    LiveStatus.Close => "连接关闭!",
                    _ => "未连接",
                });
            }
        }


        private string _LiveUserName = "------";

        public string LiveUserName
        {
            get
            {
                return _LiveUserName;
            }
            set
            {
                SetProperty(ref _LiveUserName, value);
            }
        }

        private string _code;

        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                SetProperty(ref _code, value);
            }
        }

        /// <summary>
        /// Removes an earlier copy of the requested song and appends the new one, matching by
        /// IndexOf and so by Brrage's equality. Play_index is shifted so it still refers to the
        /// same song. Example: the queue is A,B,C,D and index 2 (C) is playing. Re-requesting A
        /// removes index 0, Play_index becomes 1 (still C), and the queue ends as B,C,D,A.
        /// </summary>
        public void AddSongOrMoveToEnd(Brrage newSong)
        {
            try
            {
                // 查找是否已存在相同的歌曲

                var existingSongIndex = Brrages.IndexOf(newSong);

                if (existingSongIndex != -1)
                {
                    // 如果歌曲已存在
                    if (existingSongIndex < Play_index)
                    {
                        // 如果歌曲在播放位置之前，移除它并调整播放索引
                        Brrages.RemoveAt(existingSongIndex);
                        // Every item after the removed slot moves down one place, so the index
                        // follows the current song.
                        Play_index--;
                    }
                    else if (existingSongIndex == Play_index)
                    {
                        // 如果歌曲是正在播放的歌曲
                        Brrages.RemoveAt(existingSongIndex);
                        // The following song now sits at Play_index; stepping back one keeps it
                        // as the next song rather than skipping it.
                        Play_index--;
                    }
                    else
                    {
                        // 如果歌曲在播放位置之后，直接移除它
                        Brrages.RemoveAt(existingSongIndex);
                    }

                    // A re-requested music track gets a fresh play URL before it is appended. The
                    // newly added copy never goes through the IndexOf-not-found branch below, so it
                    // would otherwise keep whatever url it arrived with. A BV entry has no song.
                    if (newSong.song != null)
                    {
                        var cookie = _wyPlayerMapper.GetCookie();
                        wy_SongResult wyres = _wyPlayerMapper.GetSongUrl(newSong.song.id.ToString(), cookie);
                        // A failed lookup, with no data or an empty data array, leaves url null;
                        // the song is still moved, and SetPlayIndexChange fetches its URL again
                        // when it plays.
                        newSong.song.url = wyres?.data?.FirstOrDefault()?.url;
                    }
                    // 将歌曲移到播放列表的末尾
                    Brrages.Add(newSong);
                }
                else
                {
                    // 如果歌曲不存在，直接添加到播放列表的末尾
                    Brrages.Add(newSong);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged.
                Logger.Error(ex.Message);
                return;
            }
        }

        private string _LoginStatusText;

        public string LoginStatusText
        {
            get
            {
                return _LoginStatusText;
            }
            set
            {
                SetProperty(ref _LoginStatusText, value);
            }
        }

        /// <summary>
        /// Colour string bound to the login badge. The constructor picks one of two values
        /// depending on CheckLogin.
        /// </summary>
        private string _LoginStatusColor = "#20c997";

        public string LoginStatusColor
        {
            get
            {
                return _LoginStatusColor;
            }
            set
            {
                SetProperty(ref _LoginStatusColor, value);
            }
        }

        private BitmapImage _avatar;

        public BitmapImage Avatar
        {
            get
            {
                return _avatar;
            }
            set
            {
                SetProperty(ref _avatar, value);
            }
        }

        /// <summary>
        /// Saved as IsAutoOpenSongList. It decides whether the song list window is shown when a
        /// PlayVideoInfo event first creates it.
        /// </summary>
        private bool _IsOpenSongsQue;

        public bool IsIsOpenSongsQue
        {
            get
            {
                return _IsOpenSongsQue;
            }
            set
            {
                SetProperty(ref _IsOpenSongsQue, value);
            }
        }


        private bool _OpenLevelSong;

        public bool OpenLevelSong
        {
            get
            {
                return _OpenLevelSong;
            }
            set
            {
                SetProperty(ref _OpenLevelSong, value);
            }
        }

        /// <summary>
        /// Like OpenLevelSong and the two player-model flags, this class only loads it from the
        /// config and saves it back.
        /// </summary>
        private int _fansLevel = 1;

        public int FansLevel
        {
            get
            {
                return _fansLevel;
            }
            set
            {
                SetProperty(ref _fansLevel, value);
            }
        }

        private bool _playerModel_Wy;

        public bool PlayerModel_Wy
        {
            get
            {
                return _playerModel_Wy;
            }
            set
            {
                SetProperty(ref _playerModel_Wy, value);
            }
        }

        private bool _playerModel_Bili;

        public bool PlayModel_Bili
        {
            get
            {
                return _playerModel_Bili;
            }
            set
            {
                SetProperty(ref _playerModel_Bili, value);
            }
        }


        /// <summary>
        /// Written into the config by SaveConfig and by the lyric commands. SetPlayIndexChange
        /// reads the config flag, not this property, when it decides whether to show lyrics.
        /// </summary>
        private bool _IsOpenLyric;

        public bool IsIsOpenLyric
        {
            get
            {
                return _IsOpenLyric;
            }
            set
            {
                SetProperty(ref _IsOpenLyric, value);
            }
        }

        private bool _isChangeSong;

        public bool ChangeSong
        {
            get
            {
                return _isChangeSong;
            }
            set
            {
                SetProperty(ref _isChangeSong, value);
            }
        }


        private string _app_id;

        public string App_id
        {
            get
            {
                return _app_id;
            }
            set
            {
                SetProperty(ref _app_id, value);
            }
        }



        /// <summary>
        /// Set together with IsShowDisConnectBtn and ConnectStatusBg by the constructor and the
        /// LiveStatus setter, so exactly one of the two buttons is visible.
        /// </summary>
        private Visibility _IsShowConnectBtn;
        public Visibility IsShowConnectBtn
        {
            get { return _IsShowConnectBtn; }
            set
            {
                SetProperty(ref _IsShowConnectBtn, value);
            }
        }

        private Visibility _IsShowDisConnectBtn;
        public Visibility IsShowDisConnectBtn
        {
            get { return _IsShowDisConnectBtn; }
            set
            {
                SetProperty(ref _IsShowDisConnectBtn, value);
            }
        }


        private Brush _connectStatusBg;

        public Brush ConnectStatusBg
        {
            get
            {
                return _connectStatusBg;
            }
            set
            {
                SetProperty(ref _connectStatusBg, value);
            }
        }

        /// <summary>
        /// AddNewSongPlay replaces this reference with the collection the mapper passes in. Each
        /// queue change is also broadcast as a SongsUpdatedMessage that carries the collection.
        /// </summary>
        private ObservableCollection<Brrage> _barrage;

        public ObservableCollection<Brrage> Brrages
        {
            get
            {
                return _barrage;
            }
            set
            {
                SetProperty(ref _barrage, value);
            }
        }

        /// <summary>
        /// Result of the last StartLive call. EndLive and the heartbeat both read its game_id, so
        /// stopping the session or sending a heartbeat needs a successful start first.
        /// </summary>
        private LiveResult _LiveResult;

        /// <summary>
        /// Each get builds a new command. If StartLive returns a nonzero code, the status becomes
        /// Error and nothing else happens. Otherwise the anchor's name and avatar are shown and the
        /// socket is started with the same result. LiveStatus becomes Success only later, in the
        /// OnOpen handler.
        /// </summary>
        public RelayCommand<object> ConnectBiliLiveWebSocket
        {
            get
            {
                return new RelayCommand<object>(args =>
                {
                    _LiveResult = _BiliRequestMapper.StartLive(Code, app_id);
                    if (_LiveResult.code != 0)
                    {
                        LiveStatus = LiveStatus.Error;
                        return;
                    }

                    var info = _LiveResult.data.anchor_info;

                    LiveUserName = info.uname;

                    Avatar = new BitmapImage(new Uri(info.uface));

                    // The socket's handlers are attached once, in the constructor.
                    _BiliLiveWebSocket.StartWebSocket(_LiveResult);
                });
            }
        }

        /// <summary>
        /// Passed as the app id to both StartLive and EndLive.
        /// </summary>
        private readonly long app_id = 0;

        /// <summary>
        /// Ends the game on the server, stops the socket, sets Close and stops the heartbeat timer.
        /// The OnError and OnClose handlers also run this command, so it can run after the socket
        /// has already closed.
        /// </summary>
        public RelayCommand<object> StopConnectWebSocket
        {
            get
            {
                return new RelayCommand<object>(args =>
                {
                    _BiliRequestMapper.EndLive(_LiveResult.data.game_info.game_id, app_id);

                    _BiliLiveWebSocket.StopWebSocket();

                    LiveStatus = LiveStatus.Close;

                    timer?.Stop();
                });
            }
        }

        /// <summary>
        /// Copies every bound setting into _LiveConfig and saves it. It then shows a confirmation
        /// dialog without awaiting it.
        /// </summary>
        public RelayCommand<object> SaveConfig
        {
            get
            {
                return new RelayCommand<object>(args =>
                {
                    _LiveConfig.IsAutoOpenSongList = IsIsOpenSongsQue;

                    _LiveConfig.OpenLevelSong = OpenLevelSong;

                    _LiveConfig.Id_code = Code;

                    _LiveConfig.fansLevel = FansLevel;

                    _LiveConfig.playerModel_Bili = PlayModel_Bili;

                    _LiveConfig.playerModel_Wy = PlayerModel_Wy;

                    _LiveConfig.isChangeSong = ChangeSong;
                    _LiveConfig.IsOpenLyric = IsIsOpenLyric;

                    _biliveUtilsMapper.SaveConfig(_LiveConfig);

                    Wpf.Ui.Controls.MessageBox messageBox = new()
                    {
                        Title = "提示!",
                        Content = "保存成功!",
                        PrimaryButtonText = "确认",
                        IsCloseButtonEnabled = false
                    };
                    _ = messageBox.ShowDialogAsync();
                });
            }
        }

        public RelayCommand<object> NavigateToRole
        {
            get
            {
                return new RelayCommand<object>(args =>
                {
                    // The dialog is modal and receives the collected chat users together with the
                    // utils mapper.
                    DmRoleManager dmRoleManager = new(dmDatas, _biliveUtilsMapper);

                    _ = dmRoleManager.ShowDialog();
                });
            }
        }

        public RelayCommand<object> CheckWYLogin
        {
            get
            {
                return new RelayCommand<object>(arg =>
                {
                    // The QR login window opens only when CheckLogin reports no login; otherwise
                    // the command does nothing.
                    if (!_wyPlayerMapper.CheckLogin())
                    {
                        WyQRLogin wyQRLogin = new(_wyPlayerMapper);

                        _dialogService.ShowWindow(wyQRLogin);
                    }
                });
            }
        }

        public RelayCommand<object> OpenSongsQueWindow
        {
            get
            {
                return new RelayCommand<object>(arg =>
                {
                    if (songListView is null)
                    {
                        // The window is built from the current Brrages the first time, and later
                        // calls only show it again.
                        songListView = new SongListView(Brrages);

                        isFirstLoad = false;
                    }
                    songListView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    songListView.Show();
                });
            }
        }
        public RelayCommand<object> CloseSongsQueWindow
        {
            get
            {
                return new RelayCommand<object>(arg =>
                {
                    // Hiding rather than closing keeps the window instance, so it can be shown
                    // again.
                    songListView?.Hide();
                });
            }
        }

        public RelayCommand<object> OpenShowLyric
        {
            get
            {
                return new RelayCommand<object>(arg =>
                {
                    // The flag is saved and read back, so the next SetPlayIndexChange sees it, and
                    // the lyric view is shown at once.
                    _LiveConfig.IsOpenLyric = IsIsOpenLyric;
                    _biliveUtilsMapper.SaveConfig(_LiveConfig);
                    _LiveConfig = _biliveUtilsMapper.ReadConfig();
                    PlayerWindowManager.ShowLyric();
                });
            }
        }

        public RelayCommand<object> HideLyric
        {
            get { 
                return new RelayCommand<object>(arg =>
                {
                    // Same steps as OpenShowLyric, except that the lyric view is hidden at once.
                    _LiveConfig.IsOpenLyric = IsIsOpenLyric;
                    _biliveUtilsMapper.SaveConfig(_LiveConfig);
                    _LiveConfig = _biliveUtilsMapper.ReadConfig();
                    PlayerWindowManager.HideLyric();
                });
            }
        }



        private void _BiliLiveWebSocket_OnOpen(string obj)
        {
            // This handler is the only place that sets LiveStatus to Success.
            LiveStatus = LiveStatus.Success;

            // Each open stops the previous timer before creating a new one. The 10000 ms
            // interval means a heartbeat for the current game id every 10 seconds while connected.
            timer?.Stop();
            timer = new()
            {
                Interval = 10000
            };

            timer.Elapsed += Timer_Elapsed;

            timer.AutoReset = true;

            timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread when no
            // SynchronizingObject is set. The heartbeat uses the game id from the last StartLive.
            _BiliRequestMapper.heartbeat(_LiveResult.data.game_info.game_id);
        }
        private void _BiliLiveWebSocket_OnDataReceived(string obj)
        {
            // All socket text goes to the message mapper. The mapper's events, wired in the
            // constructor, bring the results back into this class.
            _BiliMessageMapper.ParseNotice(obj);
        }

        private void _BiliMessageMapper_SetPlayOldToNewSong(Brrage obj)
        {
            // For a song the mapper already knows: it moves the song to the end of the queue,
            // scrolls the list and broadcasts the updated queue.
            AddSongOrMoveToEnd(obj);
            songListView?.SongListViewScrollBottom();
            WeakReferenceMessenger.Default.Send(new SongsUpdatedMessage(Brrages));
        }

        private void _BiliMessageMapper_AddNewSongPlay(ObservableCollection<Brrage> songs, int index)
        {
            // Takes the mapper's collection as the queue. Playback starts at the given index only
            // when nothing is playing; while a song is playing, the new song waits in the queue.
            Brrages = songs;
            WeakReferenceMessenger.Default.Send(new SongsUpdatedMessage(songs));
            songListView?.SongListViewScrollBottom();
            if (!IsPlay)
            {
                IsPlay = true;
                SetPlayIndexChange(index);
            }
        }

        private void BiliMessageMapper_ProcessCommand(string command, DmData user)
        {
            // The text result of the command is thrown away here.
            ProcessCommand(command, user);
        }

        private void BiliMessageMapper_UpdateDmData(DmData obj)
        {
            // Keeps one entry per Uid, which also keeps SingleOrDefault from finding two matches.
            // Once the list holds 1000 entries, new users are dropped and no old ones are
            // replaced.
            if (dmDatas.Where(a => a.Uid == obj.Uid).SingleOrDefault() == null)
            {
                if (dmDatas.Count < 1000)
                {
                    dmDatas.Add(obj);
                }
            }
        }

        private void _BiliLiveWebSocket_OnError(Exception obj)
        {
            // Both this set and the Close set inside the stop command are queued on the dispatcher
            // in that order, so Close is applied last.
            LiveStatus = LiveStatus.Error;
            ShowError(obj.Message);
            StopConnectWebSocket.Execute(null);
        }

        private void _BiliLiveWebSocket_OnClose(string obj)
        {
            // The stop command already queues Close. The extra set here means the status ends as
            // Close either way.
            StopConnectWebSocket.Execute(null);
            LiveStatus = LiveStatus.Close;
        }

        public LiveConfigViewModel(BiliRequestMapper biliRequestMapper, BiliLiveWebSocket biliLiveWebSocket, BiliMessageMapper biliMessageMapper, BliveUtilsMapper bliveUtilsMapper, WyPlayerMapper wyPlayerMapper, IDialogService dialogService)
        {
            ConnectStatusBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#868e96"));

            IsShowConnectBtn = Visibility.Visible;
            IsShowDisConnectBtn = Visibility.Collapsed;

            _BiliRequestMapper = biliRequestMapper;

            _BiliLiveWebSocket = biliLiveWebSocket;

            _BiliMessageMapper = biliMessageMapper;

            _biliveUtilsMapper = bliveUtilsMapper;

            _wyPlayerMapper = wyPlayerMapper;

            _dialogService = dialogService;

            // Command, user, song and socket events are wired once here, so a reconnect does not
            // add a second handler.
            biliMessageMapper.ProcessCommand += BiliMessageMapper_ProcessCommand;

            biliMessageMapper.UpdateDmData += BiliMessageMapper_UpdateDmData;

            biliMessageMapper.AddNewSongPlay += _BiliMessageMapper_AddNewSongPlay;

            biliMessageMapper.SetPlayOldToNewSong += _BiliMessageMapper_SetPlayOldToNewSong;

            biliLiveWebSocket.OnOpen += _BiliLiveWebSocket_OnOpen;

            biliLiveWebSocket.OnDataReceived += _BiliLiveWebSocket_OnDataReceived;

            biliLiveWebSocket.OnClose += _BiliLiveWebSocket_OnClose;

            biliLiveWebSocket.OnError += _BiliLiveWebSocket_OnError;

            _LiveConfig = _biliveUtilsMapper.ReadConfig();

            IsIsOpenSongsQue = _LiveConfig.IsAutoOpenSongList;

            Code = _LiveConfig.Id_code;

            OpenLevelSong = _LiveConfig.OpenLevelSong;

            FansLevel = _LiveConfig.fansLevel;

            PlayerModel_Wy = _LiveConfig.playerModel_Wy;

            PlayModel_Bili = _LiveConfig.playerModel_Bili;

            IsIsOpenLyric = _LiveConfig.IsOpenLyric;
            ChangeSong = _LiveConfig.isChangeSong;


            dmDatas = new();

            // PlayerWindowManager is used through static members, so this mapper assignment and
            // the PlayVideoInfo subscription are shared across the whole process.
            PlayerWindowManager._biliRequestMapper = biliRequestMapper;

            PlayerWindowManager.PlayVideoInfo += PlayerWindowManager_PlayVideoInfo;

            if (!_wyPlayerMapper.CheckLogin())
            {
                LoginStatusText = "未登录";
                LoginStatusColor = "#f03e3e";
            }
            else
            {
                LoginStatusText = "已登录网易云";
                LoginStatusColor = "#20c997";
            }
            if (_LiveConfig.AutoOpenVideoPlayer)
            {
                PlayerWindowManager.ActiveHidePlayer();
            }
            if (_LiveConfig.IsAutoOpenSongList)
            {
                songListView?.Show();
            }
            
            // Plays the first queue item whose BV equals the message value, and ignores a value
            // with no match. For wy items, SetPlayIndexChange has overwritten BV with the fetched
            // play URL, so those items match on that URL.
            WeakReferenceMessenger.Default.Register<PlayVideoUpdateMessage>(this, (r, m) =>
            {
                var id = m.Value;
                var dat = Brrages.Where(a => a.BV == id).FirstOrDefault();
                if (dat != null)
                {
                    SetPlayIndexChange(Brrages.IndexOf(dat));
                }
            });
            WeakReferenceMessenger.Default.Register<DeleteVideoUpdateMessage>(this, (r, m) =>
            {
                var id = m.Value;
                // Only the first item with a matching BV is removed, and an unknown value does
                // nothing.
                var dat = Brrages.Where(a => a.BV == id).FirstOrDefault();
                if (dat != null)
                {
                    Brrages.Remove(dat);
                }
            });

            WeakReferenceMessenger.Default.Register<PlayCommonMessageNextVideo>(this, (r, m) =>
            {
                // Moves to the next song the same way the /下一曲 chat command does.
                PlayNext();
            });
        }

        /// <summary>
        /// Heartbeat timer. Each socket open replaces it, and the stop command stops it.
        /// </summary>
        private Timer timer;

        private void PlayerWindowManager_PlayVideoInfo(object sender, string e)
        {

            // The first event creates the song list window and shows it only when auto-open is
            // set. Every event then passes the current queue, the sending player window's
            // _hasReachedEnd flag and the event text to the window.
            if (songListView is null)
            {
                songListView = new SongListView(Brrages);

                if (IsIsOpenSongsQue)
                {
                    songListView.Show();
                }

                isFirstLoad = false;
            }
            var window = sender as PlayerWindow;
            songListView.UpdatePlayInfo(Brrages, window._hasReachedEnd, e);
        }

        public static void ShowError(string message, string title = "应用程序错误")
        {
            try
            {
                // The toast uses an image from the Images folder under the app's base directory,
                // given as a file URI. If building or showing the toast throws, a modal message
                // box shows the same text.
                var path = AppDomain.CurrentDomain.BaseDirectory + "Images/error2.jpg";

                string page = "file:///" + path;

                new ToastContentBuilder()
               .AddText(title, AdaptiveTextStyle.Title)
               .AddText(message)
               .AddInlineImage(new Uri(page), "s", true, AdaptiveImageCrop.Default)
               .Show();
            }
            catch (Exception)
            {
                MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region 弹幕命令

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns>命令执行结果</returns>
        public string ProcessCommand(string command, DmData user)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                return "命令不能为空";
            }

            command = command.Trim();

            // Only the first space separates the name from the parameter. For "/添加切歌权限 A B" the
            // parameter is "A". Two spaces in a row give an empty parameter. The name is
            // lower-cased before matching.
            var commandParts = command.Split(' ');

            var commandName = commandParts[0].ToLower();

            var parameter = commandParts.Length > 1 ? commandParts[1] : string.Empty;

            try
            {
                // The config is re-read on every command, so saved role changes apply to the next
                // command.
                _LiveConfig = _biliveUtilsMapper.ReadConfig();

                // An empty stored list is parsed from "[]". Entries are keyed by open_id:
                // IsRoomManager allows the grant and revoke commands, and IsOpen allows the
                // playback commands.
                var liveRoomManagers = JsonConvert.DeserializeObject<List<LiveRoomManager>>(
                               string.IsNullOrWhiteSpace(_LiveConfig.liveRoomManagers) ?
                               JsonConvert.SerializeObject(new List<LiveRoomManager>())
                               : _LiveConfig.liveRoomManagers);

                // A sender who is not in the list has no rights. Known commands from such a sender
                // do nothing but still return the success text, and only unknown names return the
                // failure text.
                var currentUser = liveRoomManagers
                    .FirstOrDefault(a => a.OpenId == user.open_id);

                switch (commandName)
                {
                    case "/添加切歌权限":
                        if (currentUser is not null && currentUser.IsRoomManager)
                        {
                            // The target is matched by display name among users seen in chat; an
                            // unknown name does nothing.
                            var dminfo = dmDatas.FirstOrDefault(a => a.Uname == parameter);
                            if (dminfo is not null)
                            {
                                SetDMRole(true, dminfo, liveRoomManagers);
                            }
                        }
                        break;

                    case "/删除切歌权限":

                        if (currentUser is not null && currentUser.IsRoomManager)
                        {
                            var dminfo = dmDatas.FirstOrDefault(a => a.Uname == parameter);
                            if (dminfo is not null)
                            {
                                SetDMRole(false, dminfo, liveRoomManagers);
                            }
                        }

                        break;

                    case "/下一曲":
                        if (currentUser is not null && currentUser.IsOpen)
                        {
                            PlayNext();
                        }
                        break;

                    case "/上一曲":
                        if (currentUser is not null && currentUser.IsOpen)
                        {
                            PlayPrevious();
                        }
                        break;

                    case "/播放":
                        if (currentUser is not null && currentUser.IsOpen)
                        {
                            PlayerWindowManager.play();
                        }
                        break;

                    case "/暂停":
                        if (currentUser is not null && currentUser.IsOpen)
                        {
                            PlayerWindowManager.pause();
                        }
                        break;

                    case "/设置房管":
                        break;

                    default:
                        return "命令执行失败";
                }
                return "命令执行成功!";
            }
            catch (Exception ex)
            {
                // Errors from reading or parsing the config, or from a command, are turned into
                // the returned text rather than thrown.
                return "命令执行失败: " + ex.Message;
            }
        }

        /// <summary>
        /// 设置切歌权限
        /// </summary>
        /// <param name="Role"></param>
        /// <param name="dmUser"></param>
        /// <param name="liveRoomManagers"></param>
        public void SetDMRole(bool Role, DmData dmUser, List<LiveRoomManager> liveRoomManagers)
        {
            // A new entry gets IsOpen set to the role and is never a room manager. An existing
            // entry keeps its manager flag and changes only IsOpen.
            var currentUser = liveRoomManagers
            .FirstOrDefault(a => a.OpenId == dmUser.open_id);

            if (currentUser is null)
            {
                liveRoomManagers.Add(new LiveRoomManager()
                {
                    OpenId = dmUser.open_id,
                    UnionId = dmUser.UnionId,
                    IsOpen = Role,
                    IsRoomManager = false,
                    Uface = dmUser.Uface,
                    username = dmUser.Uname,
                });
            }
            else
            {
                currentUser.IsOpen = Role;
            }

            // The whole list is serialized back into the config string and saved, so the change
            // outlives the session.
            _LiveConfig.liveRoomManagers = JsonConvert.SerializeObject(liveRoomManagers);

            _biliveUtilsMapper.SaveConfig(_LiveConfig);
        }

        /// <summary>
        /// 下一个视频
        /// </summary>
        public void PlayNext()
        {
            try
            {
                if (Brrages == null || Brrages.Count == 0)
                {
                    IsPlay = false;
                    return;
                }
                Play_index++;
                // Example: with 3 items and index 2, the step goes to 3, which is past the end.
                // The index is pinned back to 2, playback stops and the player pauses; the last
                // song is not replayed.
                if (Play_index >= Brrages.Count)
                {
                    Play_index = Brrages.Count - 1;
                    IsPlay = false;
                    PlayerWindowManager.pause();
                    return;
                }
                // Starting the song is queued to the UI thread, so the player window calls run
                // there, and PlayNext can return before the song begins.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsPlay = true;
                    SetPlayIndexChange(Play_index);
                });

            }
            catch (Exception ex)
            {
                IsPlay = false;
                Logger.Error("PlayNext" + ex.Message);
                return;
            }
        }
        /// <summary>
        /// 上一个视频
        /// </summary>
        public void PlayPrevious()
        {
            try
            {
                if (Brrages == null || Brrages.Count == 0)
                {
                    IsPlay = false;
                    return;
                }
                Play_index--;
                // Stepping back from index 0 wraps to the last item but pauses instead of playing
                // it. With 4 items, index 0 becomes 3 and IsPlay turns false. The next PlayNext
                // then goes to 4, is pinned back to 3 and stops again.
                if (Play_index < 0)
                {
                    Play_index = Brrages.Count - 1;

                    PlayerWindowManager.pause();

                    IsPlay = false;
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsPlay = true;

                    SetPlayIndexChange(Play_index);
                });
            }
            catch (Exception ex)
            {
                IsPlay = false;
                Logger.Error(ex.Message);
                return;
            }
        }

        /// <summary>
        /// 设置播放索引
        /// </summary>
        /// <param name="index"></param>
        public void SetPlayIndexChange(int index)
        {
            try
            {
                // 检查视频列表是否为空
                if (Brrages == null || Brrages.Count == 0)
                {
                    return;
                }

                // 确保索引在有效范围内
                if (index < 0 || index >= Brrages.Count)
                {
                    return;
                }

                Play_index = index;

                // Tip is cleared on every item so that only the selected item carries the
                // now-playing mark.
                foreach (var item in Brrages)
                {
                    item.Tip = "";
                }

                var selected = Brrages[index];

                selected.Tip = "当前播放";

                IsPlay = true;

                WeakReferenceMessenger.Default.Send(new SongsUpdatedMessage(Brrages));

                // A wy item's play URL is fetched at play time and stored in BV; other items keep
                // their BV unchanged.
                if (selected.playModel == "wy")
                {
                    string cookie = _wyPlayerMapper.GetCookie();

                    wy_SongResult wyres = _wyPlayerMapper.GetSongUrl(selected.song.id.ToString(), cookie);
                    selected.BV = wyres?.data[0]?.url;
                }

                PlayerWindowManager.ShowPlayer(selected);

                // Lyric visibility follows the config flag, which SaveConfig and the lyric
                // commands update.
                if (!_LiveConfig.IsOpenLyric)
                {
                    PlayerWindowManager.HideLyric();
                }
                else
                {
                    PlayerWindowManager.ShowLyric();
                }
            }
            catch (Exception ex)
            {
                // On any failure the queue falls back to its last item. If that item is the one
                // that failed, nothing more is tried.
                if (index != Brrages.Count - 1)
                {
                    ResetPlay();
                }
                Logger.Error(ex.Message);
                return;
            }
        }

        /// <summary>
        /// 重置所有播放数据等
        /// </summary>
        public void ResetPlay()
        {
            // Falls back to the last item in the queue. With an empty queue, Play_index becomes -1
            // and nothing plays.
            Play_index = Brrages.Count - 1;
            if (Play_index >= 0)
            {
                SetPlayIndexChange(Play_index);
            }
        }


        #endregion 弹幕命令
    }
}
