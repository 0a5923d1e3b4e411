/*
 * Runs a QR code login in a window. On load a background task reads data.unikey from the key JSON
 * and requests a QR code with it. It decodes the base64 image onto the UI, then starts a 3-second
 * DispatcherTimer. Each tick checks the status for _unikey and branches on the returned code. 800
 * empties the auth file and stops polling, and 802 shows the spinner. 803 saves the cookie,
 * fetches the login status with it, stores the user info and closes the window. _unikey and timer
 * are shared across threads, and the timer starts only after _unikey is set.
 */
using EldeLix_Mapper.wy;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using System.IO;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace EldeLix.View
{
    /// <summary>
    /// WyQRLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WyQRLogin : Window
    {
        string? _qrImg;
        /// <summary>
        /// Written on the worker thread in Window_Loaded before the timer starts, then read by
        /// every status check.
        /// </summary>
        string? _unikey;
        /// <summary>
        /// Holds the cookie after a successful login and is emptied on code 800.
        /// </summary>
        string authPath = AppDomain.CurrentDomain.BaseDirectory + "config/auth.config";
        DispatcherTimer timer;
        WyPlayerMapper _playerMapper;

        public WyQRLogin(WyPlayerMapper wyPlayerMapper)
        {
            _playerMapper = wyPlayerMapper;
            this.InitializeComponent();
        }

        /// <summary>
        /// Posts to the dispatcher so any thread can call it; BeginInvoke returns at once, so the
        /// change happens later.
        /// </summary>
        public void loadingToggle(bool IsLoading)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                loading.IsRunning = IsLoading;
                if (IsLoading)
                {
                    loading.Visibility = Visibility.Visible;
                    qrcode.Visibility = Visibility.Hidden;
                }
                if (!IsLoading)
                {
                    loading.Visibility = Visibility.Hidden;
                    qrcode.Visibility = Visibility.Visible;
                }
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 初始化定时器
            timer = new DispatcherTimer();
            // Three seconds between status checks; Tick runs on the UI thread.
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += Timer_Tick;
            // Closing the window stops polling, so the timer does not keep it alive.
            Closed += (s, args) => timer.Stop();

            // 异步任务：获取二维码、设置初始状态
            Task.Run(() =>
            {
                // Runs on a pool thread; loadingToggle queues the spinner onto the UI thread.
                loadingToggle(true);
                // 1. 调用API获取Key
                string keyJson = _playerMapper.GetKey();
                // A blank response ends the task here, leaving the spinner running and the timer
                // never started.
                if (string.IsNullOrWhiteSpace(keyJson)) return;

                JsonNode jsonNode = JsonNode.Parse(keyJson);
                // A missing data or unikey node throws inside the task; nothing awaits it, so the
                // spinner stays and polling never starts.
                _unikey = jsonNode["data"]["unikey"].ToString();

                // 2. 调用API生成二维码（带base64）
                JsonNode jsonData = JsonNode.Parse(_playerMapper.createQRCode(_unikey, true));
                string qrImg = jsonData["data"]["qrimg"].ToString();
                if (!string.IsNullOrWhiteSpace(qrImg))
                {
                    // 3. 将Base64转换为BitmapImage并绑定到Image控件
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        // Base64ToBitmapImage returns null on bad data; the image is then empty
                        // but polling still starts.
                        qrcode.Source = Base64ToBitmapImage(qrImg);
                        loadingToggle(false);
                        // 启动定时器（每3秒检测一次）
                        timer.Start();
                    });
                }
            });
        }

        /// <summary>
        /// Ticks keep firing while an earlier check is still awaiting, so slow responses can
        /// overlap checks.
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e)
        {
            // 异步检测扫码状态
            await CheckQRStatusAsync();
        }

        private async Task CheckQRStatusAsync()
        {
            // Any failure, including a null result from deserializing, is swallowed, and the next
            // tick tries again.
            try
            {
                // The call runs on a pool thread, and the method resumes on the UI thread.
                string responseJson = await Task.Run(() => _playerMapper.CheckQRStatus(_unikey));
                NordaTix.wy_checkModel result = JsonConvert.DeserializeObject<NordaTix.wy_checkModel>(responseJson);
                // Any other code matches no case, and polling simply continues.
                switch (result.code)
                {
                    //800	二维码不存在或已过期
                    case 800:
                        await HandleCode800Async();
                        break;
                    //802	用户已扫码，等待确认
                    case 802:
                        await HandleCode802Async();
                        break;
                    //803	登录成功(保存Cookie)
                    case 803:
                        await HandleCode803Async(result);
                        break;
                }
            }
            catch (Exception)
            {
                // 忽略异常，不弹窗
            }
        }

        #region 状态码处理函数
        private async Task HandleCode800Async()
        {
            // Overwrites the auth file with empty content, creating its folder if needed.
            await SafeWriteToFileAsync(authPath, "");

            await this.Dispatcher.InvokeAsync(() => 
            {
                // Polling stops and the window stays open; nothing here requests a new code.
                timer.Stop();
            });
        }

        private async Task HandleCode802Async()
        {
            // 切换为UI线程执行（访问WPF控件）
            await this.Dispatcher.InvokeAsync(() =>
            {
                // loadingToggle already dispatches itself, so this only queues a second hop to the
                // UI thread.
                loadingToggle(true);
            });
        }

        /// <summary>
        /// Order matters: the cookie is written first, then the login status is fetched with it
        /// sent as {"cookie": ...}. If the status Code is not 200, the cookie stays saved but the
        /// window stays open and polling continues.
        /// </summary>
        private async Task HandleCode803Async(NordaTix.wy_checkModel result)
        {
            try
            {
                // 1. 确保配置目录存在
                await EnsureFileExistsAsync(authPath);

                // 2. 安全保存Cookie
                await SafeWriteToFileAsync(authPath, result.cookie);

                //缓存用户登录信息
                string loginStatus = await Task.Run(() => _playerMapper.GetLoginStatus(JsonConvert.SerializeObject(new
                {
                    cookie = result.cookie
                })));
                var userInfo = JsonConvert.DeserializeObject<NordaTix.wy_UserInfo>(loginStatus);
                if (userInfo != null)
                {
                    // A null data node throws here, and the catch below swallows it.
                    if (userInfo.data.Code == 200)
                    {
                        // 更新 UI（必须在 UI 线程）
                        await this.Dispatcher.InvokeAsync(() =>
                        {
                            loadingToggle(false);
                        });


                        //存储用户信息到本地
                        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "userinfo.data");
                        await SafeWriteToFileAsync(path, JsonConvert.SerializeObject(userInfo));


                        // 3. 通知UI关闭/停止检测
                        await this.Dispatcher.InvokeAsync(() =>
                        {
                            timer.Stop();
                            // Closing raises Closed, whose handler stops the timer once more.
                            this.Close();
                        });
                    }
                }

            }
            catch (Exception)
            {
                // 忽略异常，不弹窗
            }
        }
        #endregion

        #region 工具函数（确保文件可读、格式正确）
        /// <summary>
        /// 安全写入文件：自动创建目录
        /// </summary>
        private async Task SafeWriteToFileAsync(string filePath, string content)
        {
            // Blocking file work runs on the thread pool.
            await Task.Run(() =>
            {
                try
                {
                    // 1. 确保目录存在
                    string directory = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // 2. 确保用独占写模式（解决文件被占用问题）
                    using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (var sw = new StreamWriter(fs))
                    {
                        // FileMode.Create truncates an existing file. FileShare.None makes the
                        // open fail with IOException while another handle holds the file. The
                        // caller's catch handles it: HandleCode803Async for 803, or
                        // CheckQRStatusAsync for 800.
                        sw.Write(content);
                    }
                }
                catch (IOException)
                {
                    // Rethrows with the original stack; other exception types propagate anyway.
                    throw; // 抛异常让上层处理
                }
            });
        }

        /// <summary>
        /// 确保文件存在（无则创建空文件）
        /// </summary>
        private async Task EnsureFileExistsAsync(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // The file is overwritten right after by the cookie write.
                await SafeWriteToFileAsync(filePath, ""); // 创建空文件
            }
        }

        /// <summary>
        /// Base64字符串转BitmapImage（解决Base64格式问题）
        /// </summary>
        public static BitmapImage Base64ToBitmapImage(string base64)
        {
            // Empty or null input yields null rather than an exception.
            if (string.IsNullOrEmpty(base64)) return null;

            // 清理Base64格式（可能包含data:image/png;base64,前缀）
            if (base64.Contains(","))
            {
                // Keeps only the text after the first comma, such as the payload after a data URI
                // prefix.
                base64 = base64.Split(',')[1];
            }

            try
            {
                byte[] bytes = Convert.FromBase64String(base64);
                using (var ms = new MemoryStream(bytes))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = ms;
                    // OnLoad reads the whole stream during EndInit, so the image keeps no
                    // reference to the stream the using block disposes.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze(); // UI线程安全
                    return image;
                }
            }
            catch (Exception)
            {
                // Malformed base64 or image data yields null instead of throwing.
                return null;
            }
        }
        #endregion
    }
}
