/*
 * Plays one request at a time in one of two modes, chosen by playModel: a web player page inside
 * the WebView2 for "B", or an audio URI in the MediaElement with cover art and timestamped lyrics
 * for "wy". The constructor starts WebView2 setup without awaiting it. Once the core exists, the
 * message, navigation and popup handlers are hooked up, and any request stored by playVideo in the
 * meantime is replayed. In web mode an injected script posts status JSON back, and
 * OnWebMessageReceived turns it into title text and a one-time next-request message. In audio mode
 * a 500 ms DispatcherTimer drives the slider, time text, lyric lookup, highlighting and the
 * floating lyric window, and MediaEnded sends the next-request message.
 */
using Bili_ObneriaSong.Models;
using CommunityToolkit.Mvvm.Messaging;
using EldeLix.Common;
using EldeLix.View.Message;
using EldeLix_Mapper.BiliServices;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace EldeLix.View
{
    /// <summary>
    /// PlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlayerWindow : Window
    {

        private bool _isPlaying = false;
        /// <summary>
        /// WebView2 environment built over the folder from GetEdgeUserDataPath, so browser profile
        /// state such as cookies and logins is kept there between runs.
        /// </summary>
        private CoreWebView2Environment _environment;
        /// <summary>
        /// Set only after WebView2 setup completes without throwing.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Request id copied by playVideo; web mode uses it for the title lookup and the player
        /// query string.
        /// </summary>
        private string _BV;
        /// <summary>
        /// Last request passed to playVideo, kept so InitializeWebView2WithEdgeProfile can replay
        /// it if playVideo ran before the WebView2 core existed.
        /// </summary>
        private Brrage brrage;
        /// <summary>
        /// Latch that makes the web-mode end check send the next-request message once; it is
        /// cleared when a later status reports a time below the duration.
        /// </summary>
        public bool _hasReachedEnd;
        /// <summary>
        /// While true, neither Timer_Tick nor PositionSlider_ValueChanged syncs the slider and the
        /// media position.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Replaced with a new instance for every audio request by InitializeTimer; null until the
        /// first one.
        /// </summary>
        private DispatcherTimer timer;
        private string video_title;
        private BiliRequestMapper? _biliRequestMapper;

        private TimeSpan _currentPosition;
        /// <summary>
        /// Created in Window_Loaded, so it is null before the window first loads; most callers use
        /// ?. but UpdateTimeDisplay does not.
        /// </summary>
        private LyricWindow LyricWindow;
        private double defaultWidth;
        private double defaultHeight;
        /// <summary>
        /// Raw lines of the current song's lyric text split on '\n', each optionally starting with
        /// a [mm:ss.xx] stamp; null until an audio request is loaded.
        /// </summary>
        private string[] lyrics;
        /// <summary>
        /// Every set raises PropertyChanged with this name, even when the value is unchanged.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get => _currentPosition;
            set
            {
                _currentPosition = value;
                OnPropertyChanged("CurrentPosition");
                // 自动更新UI
            }
        }
        /// <summary>
        /// Last matched lyric text; ParseLyric returns it when no stamp equals the current second,
        /// so the shown line stays until the next stamp is reached.
        /// </summary>
        private string lastLyric = "";

        /// <summary>
        /// InitializeAsync is async void, so the constructor returns before web.CoreWebView2
        /// exists; AsyncLoadWebView checks for that and does nothing until then.
        /// </summary>
        public PlayerWindow(BiliRequestMapper biliRequestMapper)
        {

            InitializeComponent();
            _biliRequestMapper = biliRequestMapper;
            InitializeAsync();
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The web view is sized 30 units shorter than the window, and PlayVideo_SizeChanged
            // keeps that offset on every resize.
            web.Height = Height - 30;
            web.Width = Width;
            SizeChanged += PlayVideo_SizeChanged;
            defaultWidth = this.Width;
            defaultHeight = this.Height - 30;
            // The lyric window exists only from here on, which is why LyricWindow is null-checked
            // elsewhere.
            LyricWindow = new LyricWindow();
        }

        /// <summary>
        /// 大小改变自动调整播放界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayVideo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The resize is queued back onto the dispatcher, so the new web size is applied after
            // this handler returns rather than inside it.
            Task.Run(async () =>
            {
                // 跳转回 UI 线程
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 在这里修改控件属性
                    web.Height = Height - 30;
                    web.Width = Width;

                }));
            });

        }
        /// <summary>
        /// 调用播放视频方法
        /// </summary>
        /// <param name="brrage"></param>
        public void playVideo(Brrage brrage)
        {
            // The request is stored before loading so it can be replayed after initialization if
            // the core is not ready yet.
            this.brrage = brrage;
            this._BV = brrage.BV;
            AsyncLoadWebView(brrage);
        }

        //播放脚本
        private async void InjectMonitorScript(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Runs after every successful navigation, including the local index page, because a
            // script executed in one document is gone after the next navigation.
            if (e.IsSuccess)
            {
                // Polls every 500 ms for a video element. When one is found, polling stops and the
                // script posts video_status JSON on timeupdate, on fullscreen change and 100 ms after
                // a double click, and posts video_ended on the ended event. fileName is read from the
                // first element with the player's title class. All of these messages arrive in
                // OnWebMessageReceived.
                string jsCode = @"
                     var timer;
                    // 等待页面加载完成
                    function waitForVideo() {
                        const video = document.querySelector('video');
                        if (video) { 
                            clearInterval(timer);
                            observeVideo(video);
                        }  
                    }

                    function observeVideo(video) {
                        // 发送初始状态
                        sendStatus(video);

                        // 监听播放进度
                        video.addEventListener('timeupdate', () => {
                            sendStatus(video);
                        });

                        // 监听全屏变化
                        document.addEventListener('fullscreenchange', () => {
                            sendStatus(video);
                        });

                        // 监听双击全屏等行为
                        video.addEventListener('dblclick', () => {
                            setTimeout(() => sendStatus(video), 100);
                        });
                        // ✅ 监听播放结束事件（只触发一次）
                            video.addEventListener('ended', () => {
                                window.chrome.webview.postMessage(JSON.stringify({
                                    type: 'video_ended'
                                }));
                            });

                    }

                    function sendStatus(video) {
                        const isFullscreen = !!document.fullscreenElement;
                        window.chrome.webview.postMessage(JSON.stringify({
                            type: 'video_status',
                            data: {
                                currentTime: Math.floor(video.currentTime),     // 当前时间（秒）
                                duration: Math.floor(video.duration),           // 总时长（秒）
                                isPaused: video.paused,                         // 是否暂停
                                isFullscreen: isFullscreen,                      // 是否全屏
                                fileName:document.getElementsByClassName('bpx-player-top-left-title-text')[0].innerText
                            }
                        }));
                    }

                    // 开始等待视频元素
                   timer = setInterval(waitForVideo,500);

                ";

                await web.CoreWebView2.ExecuteScriptAsync(jsCode);
            }
        }
        /// <summary>
        /// Carries a one-line status string, either "title - current / total" or the waiting text,
        /// to whoever shows playback state outside this window.
        /// </summary>
        public event EventHandler<string> PlayVideoInfo;

        private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // The script posts the output of JSON.stringify, a string, so it is read as a
                // string and parsed here.
                string message = e.TryGetWebMessageAsString();
                if (string.IsNullOrEmpty(message)) return;

                JObject json = JObject.Parse(message);
                if (json["type"]?.ToString() == "video_status")
                {
                    JObject data = (JObject)json["data"];
                    if (data == null) return;
                    // Each cast throws if its field is missing or null, which ends handling of
                    // that message in the catch below.
                    double currentTime = (double)data["currentTime"];
                    double duration = (double)data["duration"];
                    bool isPaused = (bool)data["isPaused"];
                    bool isFullscreen = (bool)data["isFullscreen"];
                    string fileName = ((string)data["fileName"]);
                    this.Dispatcher.Invoke(() =>
                    {

                        // Times arrive already floored to whole seconds, so F0 only drops the
                        // ".0".
                        PlayVideoInfo?.Invoke(this, $"{this.video_title} - {currentTime:F0}s / {duration:F0}s");
                        Title = $"{this.video_title} - 播放中: {currentTime:F0}s / {duration:F0}s ";
                    });

                    // ✅ 播放结束判断
                    if (currentTime >= duration && !_hasReachedEnd)
                    {
                        // Example: a status of 215 / 215 with the latch clear sets the latch and
                        // sends one message; repeats of 215 / 215 send nothing; a loop back to 3 /
                        // 215 clears it again.
                        _hasReachedEnd = true;
                        PlayVideoInfo(this, $"等待点歌中......");
                        // Every recipient registered with the default messenger for
                        // PlayCommonMessageNextVideo receives this with a null payload.
                        WeakReferenceMessenger.Default.Send(new PlayCommonMessageNextVideo(null)); // 播放结束，初始化
                    }

                    // ✅ 防止视频循环播放时重复触发
                    if (currentTime < duration && _hasReachedEnd)
                    {
                        _hasReachedEnd = false;
                    }
                }
                else if (json["type"]?.ToString() == "video_ended")
                {
                    // 可选：额外监听 'ended' 事件

                    this.Dispatcher.BeginInvoke(() =>
                    {
                        // The ended event only sets the latch on the dispatcher; it does not send
                        // the next-request message itself.
                        if (!this._hasReachedEnd)
                        {
                            this._hasReachedEnd = true;
                            

                        }
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

  


        /// <summary>
        /// 异步初始化函数
        /// </summary>
        public async void InitializeAsync()
        {
            // Any exception inside the awaited method is caught there and shown in a message box,
            // so nothing escapes this async void.
            await InitializeWebView2WithEdgeProfile();
        }

        /// <summary>
        /// 初始环境
        /// </summary>
        /// <returns></returns>
        private async Task InitializeWebView2WithEdgeProfile()
        {
            try
            {
                // 获取 Edge 用户数据目录
                string userDataPath = GetEdgeUserDataPath();

                // GetEdgeUserDataPath creates the folder when it is missing, so this branch is the
                // one normally taken.
                if (Directory.Exists(userDataPath))
                {
                    // Lets WebView2 sign in with the operating system's primary account where the
                    // runtime supports it.
                    var envOptions = new CoreWebView2EnvironmentOptions
                    {
                        AllowSingleSignOnUsingOSPrimaryAccount = true
                    };

                    // A null browser folder makes WebView2 use the installed runtime.
                    _environment = await CoreWebView2Environment.CreateAsync(
                        null,
                        userDataPath,
                        envOptions);

                    await web.EnsureCoreWebView2Async(_environment);

                    // 添加必要的事件处理
                    web.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
                    // The handlers are attached only in this branch, so the default-settings path
                    // below has no status messages, script injection or popup blocking.
                    web.CoreWebView2.WebMessageReceived += OnWebMessageReceived;
                    web.CoreWebView2.NavigationCompleted += InjectMonitorScript;
                    web.CoreWebView2.Settings.UserAgent += " WebView2/BilibiliMonitor";
                    // The local index page loads first; its own NavigationCompleted also triggers
                    // script injection, which finds no video there.
                    var localFileUri = new Uri(AppDomain.CurrentDomain.BaseDirectory + "resources/index.html");
                    web.Source = new Uri(localFileUri.AbsoluteUri);
                    // Replays a request that arrived early; AsyncLoadWebView returns without
                    // action when brrage is still null.
                    AsyncLoadWebView(brrage);

                }
                else
                {
                    // 如果找不到 Edge 用户数据，使用默认设置
                    await web.EnsureCoreWebView2Async(null);
                }
                _isInitialized = true;
            }
            catch (Exception ex)
            {
                // Shows the exception message in a modal box; _isInitialized stays false.
                MessageBox.Show($"初始化失败: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        /// <summary>
        /// 清除网页的弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Marking the request handled stops a new window from opening; the current page's
            // video is then resumed.
            e.Handled = true;
            web.CoreWebView2.ExecuteScriptAsync(" const video = document.querySelector('video'); video.play();");
        }


        /// <summary>
        /// 获取edge用户数据保存地址--主要保持登录状态
        /// </summary>
        /// <returns></returns>
        private string GetEdgeUserDataPath()
        {
            // The folder sits under the user's local application data, so browser state is per
            // Windows user.
            string webView2DataPath = System.IO.Path.Combine(
                 Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                 @"MyBiliBiliApp\\WebView2Data");

            if (!Directory.Exists(webView2DataPath))
            {
                Directory.CreateDirectory(webView2DataPath);
            }
            return webView2DataPath;
        }



        /// <summary>
        /// Runs synchronously and switches on playModel: "B" shows the web player, "wy" plays an
        /// audio URI, and any other value does nothing. It needs a ready core, a non-null request
        /// and a non-empty BV.
        /// </summary>
        public void AsyncLoadWebView(Brrage brrage)
        {
            if (web.CoreWebView2 != null && brrage != null)
            {
                if (String.IsNullOrEmpty(brrage.BV))
                {
                    // A music track with no play URL can't be played either; the queue moves on.
                    WeakReferenceMessenger.Default.Send(new PlayCommonMessageNextVideo(null));
                    return;
                }
                try
                {
                    if (brrage.playModel == "B")//playModel=bilibili
                    {
                        LyricWindow?.Hide();
                        web.Visibility = Visibility.Visible;
                        mediaPlayer.Visibility = Visibility.Hidden;
                        // Stopping the MediaElement keeps audio from a previous "wy" request from
                        // playing under the web player.
                        mediaPlayer?.Stop();//关闭其他所有播放源
                        // .Result blocks the UI thread until the title lookup finishes; a failure
                        // there only sets the title to "----", and the video still loads.
                        try
                        {
                            var content = _biliRequestMapper.GetVideoTitleByBV(this._BV).Result;

                            // Only data.title of the parsed result is used.
                            var videoInfo = JsonConvert.DeserializeObject<NordaTix.SongInfo.SongResult>(content);
                            if (videoInfo != null)
                            {
                                video_title = videoInfo?.data?.title;

                            }
                        }
                        catch (Exception)
                        {
                            this.video_title = "----";
                        }

                        //加载页面
                        web.CoreWebView2.Navigate("https://player.bilibili.com/player.html?bvid=" + this._BV);

                        //全屏
                        web.CoreWebView2.ExecuteScriptAsync(@"
                            var  full = document.getElementsByClassName('bpx-player-ctrl-full')[0];
                            full.click();
                         ");


                    }

                    if (brrage.playModel == "wy")
                    {

                        // The trailing space separates the song title from the " - time" text that
                        // UpdateTimeDisplay appends.
                        video_title = brrage.title + " ";
                        // Creates a fresh timer for this song and stops the previous one, so only
                        // one timer ticks.
                        InitializeTimer();
                        web.Visibility = Visibility.Hidden;
                        // Pauses any audio or video in the current web page as well as the
                        // MediaElement before the switch.
                        pause();//--先暂停
                        mediaPlayer.Visibility = Visibility.Visible;
                        // In this mode BV holds the media URI itself; a malformed value throws
                        // here and lands in the catch.
                        mediaPlayer.Source = new Uri(brrage.BV);



                        // The element's LoadedBehavior is Manual, so playback starts only through
                        // this call.
                        mediaPlayer.Play();//开始播放
                        timer.Start();

                        //信息
                        cover.Source = new BitmapImage(new Uri(brrage.song.img));

                        lyric.Text = brrage.song.lyric;
                        // These lines feed ParseLyric and LoadLyricsAndHighlightCurrent on every
                        // timer tick; a song with no lyric text gets one empty line, and the last
                        // song's matched line is cleared.
                        lyrics = (brrage.song.lyric ?? "").Split('\n');
                        lastLyric = "";
                        LyricWindow?.Show();
                    }


                }
                catch (Exception ex)
                {
                    
                    this.video_title = "----";
                    // A request that can't be played, such as a malformed media URI, hands on to
                    // the next one, so the queue does not stall.
                    WeakReferenceMessenger.Default.Send(new PlayCommonMessageNextVideo(null));
                }
            }
        }

        /// <summary>
        /// Returns the text of the first line whose [mm:ss.xx] stamp equals the position in whole
        /// seconds. Example: "[01:23.45]Hello" is stripped by formatTime to "01:23.45" and cut to
        /// "01:23", which is 83 s; a position of 83.7 s truncates to 83, so "Hello" is returned. It
        /// requires lyrics to be non-null.
        /// </summary>
        public string ParseLyric(TimeSpan position)
        {

            // Minutes must be exactly two digits and the fraction two or three; lines without such
            // a stamp are skipped.
            Regex timePattern = new Regex(@"\[(\d{2}):(\d{2}\.\d{2,3})\]");
            for (int i = 0; i < lyrics.Length; i++)
            {
                string line = lyrics[i];
                string timeStr = timePattern.Match(line).Value;
                if (!string.IsNullOrWhiteSpace(timeStr))
                {
                    string stamp = formatTime(timeStr);
                    // Only mm:ss is kept, so matching is to the second and fractions never affect
                    // which line is chosen.
                    string minutesAndSeconds = stamp.Substring(0, 5);

                    TimeSpan time = TimeSpan.ParseExact(minutesAndSeconds, "mm\\:ss", null);
                    long stampSeconds = (long)time.TotalSeconds;

                    long positionSeconds = (long)position.TotalSeconds;
                    if (stampSeconds == positionSeconds)
                    {
                        lastLyric = line.Replace(timeStr, "");
                        return lastLyric;
                    }
                }
            }
            // With no match the previous line is returned, or an empty string before any match.
            return lastLyric;
        }


        /// <summary>
        /// 添加测试歌词
        /// </summary>
        public void LoadLyricsAndHighlightCurrent(string[] allLyrics, string currentLine)
        {
            // The whole document is rebuilt on every call, which happens on each 500 ms tick.
            testLyric.Document.Blocks.Clear();

            Paragraph currentParagraph = null;
            // Strips one leading stamp plus following spaces, so the stamp text does not affect
            // the comparison.
            Regex timePattern = new Regex(@"^\[[0-9:.]+\]\s*");

            // When currentLine is null or empty, lines with no text after the stamp compare equal
            // and are highlighted.
            foreach (var line in allLyrics)
            {
                if (line == null) continue;

                // 去除时间戳部分
                string lyricText = timePattern.Replace(line, "").Trim();

                // 为后续判断做处理
                currentLine = currentLine?.Trim() ?? "";

                // The displayed run keeps the stamp; only the comparison uses the stripped text.
                Run run = new Run(line); // 显示完整一行，包括时间戳
                Paragraph paragraph = new Paragraph(run);

                // 只比较歌词文字部分
                if (lyricText == currentLine)
                {
                    // If several lines share the same text, all are highlighted and the last one
                    // is scrolled to.
                    run.Foreground = Brushes.Red;
                    run.FontWeight = FontWeights.Bold;
                    currentParagraph = paragraph;
                }
                else
                {
                    run.Foreground = Brushes.Black;
                    run.FontWeight = FontWeights.Normal;
                }

                testLyric.Document.Blocks.Add(paragraph);
            }



            if (currentParagraph != null)
            {
                // Layout is forced first so the new paragraph has a position before BringIntoView
                // scrolls to it.
                testLyric.UpdateLayout();
                currentParagraph.BringIntoView();
            }
        }



        //格式化时间
        public string formatTime(string timestr)
        {
            // Removes the brackets only; "[01:23.45]" becomes "01:23.45".
            timestr = timestr.Replace("[", "").Replace("]", "");
            return timestr;
        }



        #region 事件
        /// <summary>
        /// If no audio request has run yet, timer is null; the resulting exception is shown in the
        /// message box.
        /// </summary>
        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mediaPlayer.Play();
                timer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("播放失败: " + ex.Message);
            }
        }

        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            mediaPlayer.Pause();
            // timer is null until the first audio request.
            timer?.Stop();
        }

        /// <summary>
        /// Setting the slider to 0 raises PositionSlider_ValueChanged, which seeks to the start
        /// when the duration is known.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            mediaPlayer.Stop();
            timer?.Stop();
            positionSlider.Value = 0;
        }
        #endregion

        #region MediaElement事件


        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitializeTimer()
        {
            // The old timer is stopped before being replaced, so its Tick handler no longer fires.
            timer?.Stop();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// 媒体打开的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (mediaPlayer.NaturalDuration.HasTimeSpan)
            {
                // The slider works in percent of the duration, so its maximum stays 100 whatever
                // the media length.
                positionSlider.Maximum = 100;
                UpdateTimeDisplay();
            }
        }

        /// <summary>
        /// 播放结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            // Resetting the slider also seeks to zero through PositionSlider_ValueChanged before
            // Stop.
            positionSlider.Value = 0;
            mediaPlayer.Stop();
            // This is the audio-mode counterpart of the web-mode end check and sends the same
            // message.
            WeakReferenceMessenger.Default.Send(new PlayCommonMessageNextVideo(null)); // 播放结束，初始化

        }

        private void MediaPlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            MessageBox.Show("媒体播放失败: " + e.ErrorException.Message);
            timer.Stop();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Example: at 30 s into a 120 s track the slider is set to 25.
            if (!isDragging && mediaPlayer.NaturalDuration.HasTimeSpan)
            {
                // 更新进度条
                double sliderValue = mediaPlayer.Position.TotalSeconds /
                                   mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds * 100;
                // Setting Value raises PositionSlider_ValueChanged; isDragging is held meanwhile so
                // that handler does not write this same position back to the MediaElement.
                isDragging = true;
                positionSlider.Value = sliderValue;
                isDragging = false;

                // 更新时间显示
                UpdateTimeDisplay();


            }

        }

        private void UpdateTimeDisplay()
        {
            if (mediaPlayer.NaturalDuration.HasTimeSpan)
            {
                // The mm format is the minutes component within the hour, so 1:05:30 is shown as
                // 05:30.
                var baseTitle = $"{video_title} - {mediaPlayer.Position:mm\\:ss} / {mediaPlayer.NaturalDuration.TimeSpan:mm\\:ss}";
                timeText.Text = $"{mediaPlayer.Position:mm\\:ss} / {mediaPlayer.NaturalDuration.TimeSpan:mm\\:ss}";
                this.Title = baseTitle;


                // The matched line is pushed to the inline text, the highlighted list and the
                // floating window on every tick.
                lyric.Text = this.ParseLyric(mediaPlayer.Position);
                LoadLyricsAndHighlightCurrent(lyrics, lyric.Text);

                LyricWindow.SetLyric(lyric.Text);
                PlayVideoInfo(this, baseTitle);

            }
        }
        #endregion

        #region 窗体事件
        private void Window_Closed(object sender, System.EventArgs e)
        {


        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void pause()
        {
            // Dispatcher.Invoke lets this be called from other threads; it needs web.CoreWebView2
            // to exist, because it is used without a null check.
            Dispatcher.Invoke(() =>
            {
                mediaPlayer?.Pause();
                // Looks up one audio and one video element in whatever page is loaded and pauses
                // each one that exists.
                web.CoreWebView2.ExecuteScriptAsync(@"
                         var  pauseAudio = document.querySelector('audio'); 
                         if(pauseAudio){ pauseAudio.pause();  }
                         var  pauseVideo = document.querySelector('video'); 
                         if(pauseVideo){ pauseVideo.pause() }
             ");
            });
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        public void play()
        {

            // Mirror of pause: resumes the MediaElement and the first audio and video elements of
            // the current page.
            Dispatcher.Invoke(() =>
            {
                mediaPlayer?.Play();
                web.CoreWebView2.ExecuteScriptAsync(@"
                         var  playAudio = document.querySelector('audio');  
                         if(playAudio){playAudio.play();  }

                         var playVideo = document.querySelector('video');
                         console.log(playVideo)
                        if(playVideo){ playVideo.play() }
             ");
            });
        }

        /// <summary>
        /// 隐藏歌词
        /// </summary>
        public void HideLyric()
        {
            LyricWindow?.Hide();
        }
        /// <summary>
        /// 显示歌词
        /// </summary>
        public void ShowLyric()
        {
            LyricWindow?.Show();
        }


        /// <summary>
        /// 退出时释放资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled and the window hidden, so the same instance, its
            // WebView2 and its timer can be shown again later.
            e.Cancel = true;  // 阻止关闭
            try
            {
                if (web != null)
                {
                    // 导航到空白页面确保资源释放
                    web.CoreWebView2?.Navigate("about:blank");
                }
            }
            catch (Exception ex)
            {
            }

            // 而是执行 Hide 操作 让窗口仍然活着，以便后续可用。
            this.Hide();

        }



        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider range 0 to 1 matches the MediaElement volume range directly.
            if (mediaPlayer != null)
                mediaPlayer.Volume = volumeSlider.Value;

        }

        private void PositionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isDragging && mediaPlayer.NaturalDuration.HasTimeSpan)
            {
                // Example: a slider value of 50 on a 200 s track seeks to 100 s.
                TimeSpan newPosition = TimeSpan.FromSeconds(
                    positionSlider.Value / 100 * mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds);
                mediaPlayer.Position = newPosition;
            }


        }
        #endregion



        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string name = null!) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
