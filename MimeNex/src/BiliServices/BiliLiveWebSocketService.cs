using EldeLix_Mapper.BiliServices;
using Bili_ObneriaSong.Models;
using System.Net.WebSockets;
using System.Text;
using WebSocket = WebSocket4Net.WebSocket;
using System.Net.NetworkInformation;

namespace MimeNex.BiliServices
{
    /// <summary>
    /// B站直播WebSocket弹幕监听服务
    /// </summary>
    /// <remarks>
    /// 此类用于通过WebSocket连接到B站直播间弹幕服务器
    /// 支持长连接监听弹幕消息、礼物、系统通知等
    /// </remarks>
    public class BiliLiveWebSocketService : BiliLiveWebSocket
    {
        /// <summary>
        /// WebSocket连接对象
        /// </summary>
        private WebSocket? webSocket;
        
        /// <summary>
        /// 当前连接的WSS链接索引
        /// </summary>
        private int connect_index;
        
        /// <summary>
        /// 认证包体，用于WebSocket认证
        /// </summary>
        private string? authBody;
        
        /// <summary>
        /// 心跳定时器
        /// </summary>
        private System.Timers.Timer? heartTimer;
        
        /// <summary>
        /// 最大重试连接次数
        /// </summary>
        private const int MAX_RETRY_COUNT = 3;
        
        /// <summary>
        /// 当前重试连接次数
        /// </summary>
        private int currentRetryCount;
        
        /// <summary>
        /// 是否正在连接中
        /// </summary>
        private bool isConnecting;

        /// <summary>
        /// WebSocket连接成功事件
        /// </summary>
        /// <remarks>
        /// 当WebSocket连接建立成功时触发
        /// </remarks>
        public event Action<string>? OnOpen;
        
        /// <summary>
        /// WebSocket消息接收事件
        /// </summary>
        /// <remarks>
        /// 当接收到WebSocket二进制消息时触发
        /// </remarks>
        public event Action<byte[]>? OnMessageReceived;
        
        /// <summary>
        /// 数据接收事件
        /// </summary>
        /// <remarks>
        /// 当接收到解析后的数据时触发
        /// </remarks>
        public event Action<string>? OnDataReceived;
        
        /// <summary>
        /// 错误事件
        /// </summary>
        /// <remarks>
        /// 当发生错误时触发
        /// </remarks>
        public event Action<Exception>? OnError;
        
        /// <summary>
        /// 连接关闭事件
        /// </summary>
        /// <remarks>
        /// 当WebSocket连接关闭时触发
        /// </remarks>
        public event Action<string>? OnClose;

        /// <summary>
        /// 使用LiveResult开始WebSocket连接
        /// </summary>
        /// <param name="liveResult">直播房间连接信息</param>
        /// <exception cref="ArgumentException">liveResult或wssLink为null时抛出</exception>
        /// <remarks>
        /// <para>
        /// 根据提供的LiveResult信息建立WebSocket连接，包括：
        /// - 解析WebSocket连接参数
        /// - 启动WebSocket连接
        /// - 设置弹幕消息回调
        /// </para>
        /// </remarks>
        public void StartWebSocket(LiveResult liveResult)
        {
            if (liveResult?.data?.websocket_info == null)
            {
                throw new ArgumentException("Invalid LiveResult");
            }

            lock (_lock)
            {
                // Any earlier socket and heartbeat timer are torn down first; StopWebSocket also
                // clears isConnecting, so the flag must be set again below before TryConnect.
                StopWebSocket();
                // Copies the server's link list so later changes to the response object do not
                // shift the indexes used by TryConnect and HandleConnectionFailure.
                wssLinks = new List<string>(liveResult.data.websocket_info.wss_link);
                authBody = liveResult.data.websocket_info.auth_body;
                connect_index = 0;
                currentRetryCount = 0;
                isConnecting = true;
                TryConnect();
            }
        }

        /// <summary>
        /// 尝试连接到当前索引的WSS链接
        /// </summary>
        /// <remarks>
        /// <para>
        /// 尝试连接到当前索引的WSS链接，如果连接失败则尝试下一个链接
        /// </para>
        /// </remarks>
        private void TryConnect()
        {
            // Exhausting the list ends the attempt for good: isConnecting goes false, so pending
            // delayed retries do nothing. With 2 links and 3 tries each, the sixth failure lands
            // here.
            if (connect_index >= wssLinks.Count)
            {
                OnError?.Invoke(new Exception("All WSS links failed to connect."));
                isConnecting = false;
                return;
            }

            var url = wssLinks[connect_index];
            try
            {
                webSocket = new WebSocket(
                    url,
                    "",
                    null,
                    null,
                    "",
                    "",
                    WebSocket4Net.WebSocketVersion.None,
                    null,
                    System.Security.Authentication.SslProtocols.None,
                    0);
                // Restricts the handshake to TLS 1.2 and 1.3, overriding the None passed to the
                // constructor.
                webSocket.Security.EnabledSslProtocols = 
                System.Security.Authentication.SslProtocols.Tls13 | 
                System.Security.Authentication.SslProtocols.Tls12;

                webSocket.Opened += WebSocket_Opened;
                webSocket.MessageReceived += WebSocket_MessageReceived;
                webSocket.DataReceived += WebSocket_DataReceived;
                webSocket.Error += WebSocket_Error;
                webSocket.Closed += WebSocket_Closed;
                // Open is asynchronous; later failures arrive through Error or Closed rather than
                // the catch below.
                webSocket.Open();
            }
            catch (Exception ex)
            {
                HandleConnectionFailure(ex);
            }
        }

        /// <summary>
        /// 处理连接失败
        /// </summary>
        /// <param name="ex">失败原因异常</param>
        private void HandleConnectionFailure(Exception ex)
        {
            currentRetryCount++;
            // Reads wssLinks[connect_index] before any advance, so the message names the link that
            // just failed.
            OnError?.Invoke(new Exception($"Failed to connect to {wssLinks[connect_index]} (Attempt {currentRetryCount}): {ex.Message}"));

            // Each link gets MAX_RETRY_COUNT attempts before moving on; for example failures 1 and
            // 2 retry the same URL, failure 3 advances connect_index and resets the count.
            if (currentRetryCount >= MAX_RETRY_COUNT)
            {
                connect_index++; // 切换线路
                currentRetryCount = 0; // 重置重试计数
            }

            // 延迟后重试
            Task.Delay(1000).ContinueWith(_ =>
            {
                lock (_lock)
                {
                    // Only retries while a connection attempt is still wanted; a user stop or a
                    // successful open clears this flag.
                    if (isConnecting)
                    {
                        TryConnect();
                    }
                }
            });
        }

        private void WebSocket_Closed(object? sender, EventArgs e)
        {
            // Only the current socket's close counts. While connecting, a socket that Error has
            // already dropped had its failure counted; a late close of a socket that a restart or
            // retry has replaced leaves the new one alone. After a user stop no socket is left, and
            // the stopped one's close is reported.
            if (sender != webSocket && (isConnecting || webSocket != null)) return;
            webSocket?.Dispose();
            webSocket = null;

            // 如果是主动关闭或连接中断,根据需要决定是否重连
            if (isConnecting)
            {
                HandleConnectionFailure(new Exception("WebSocket closed unexpectedly."));
            }
            else
            {
                OnClose?.Invoke("Connection closed by user.");
            }
        }

        private void WebSocket_Error(object? sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            // The failed socket is dropped before retrying so TryConnect can build a new one;
            // Closed, which may also fire for the same failure, then skips the dropped socket. An
            // error of a socket already dropped or replaced was counted, or no longer matters.
            if (sender != webSocket) return;
            webSocket?.Dispose();
            webSocket = null;

            var ex = e.Exception ?? new Exception("Unknown WebSocket error");
            HandleConnectionFailure(ex);
        }

        /// <summary>
        /// WebSocket打开事件处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        /// <remarks>
        /// <para>
        /// WebSocket连接成功打开后触发，用于发送认证包体
        /// </para>
        /// </remarks>
        private void WebSocket_Opened(object? sender, EventArgs e)
        {
            try
            {
                // 发送认证包体
                var authPacket = Packet.Authority(authBody!, ProtocolVersion.Brotli).ToBytes;
                webSocket!.Send(authPacket, 0, authPacket.Length);

                OnOpen?.Invoke(string.Empty);

                heartTimer?.Stop();
                // Heartbeat every 10 seconds, repeating; a previous timer is stopped first so two
                // never run at once.
                heartTimer = new System.Timers.Timer(10000) { AutoReset = true };
                heartTimer.Elapsed += HeartTimer_Tick;
                heartTimer.Start();

                // 重置重试计数和连接标志
                currentRetryCount = 0;
                // Ends the connecting phase, so later closes no longer trigger reconnects.
                isConnecting = false;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
                // On an auth send failure the whole connection is stopped rather than retried.
                StopWebSocket();
            }
        }

       /// <summary>
       /// 数据接收事件处理
       /// </summary>
       /// <param name="sender">事件发送者</param>
       /// <param name="e">数据接收事件参数</param>
       /// <remarks>
       /// 当接收到WebSocket数据时解析Packet并触发OnDataReceived事件
       /// </remarks>
       private void WebSocket_DataReceived(object? sender, WebSocket4Net.DataReceivedEventArgs e)
       {
           try
           {
               var packet = new Packet(e.Data); 
               switch (packet.Header.Operation)
               {
                   // Handshake or kick-out frames are currently ignored; operations other than
                   // ServerNotify are dropped silently.
                   case Operation.AuthorityResponse:
                       break;
                   case Operation.ServerNotify:
                       //处理发送的信息
                       OnDataReceived?.Invoke(Encoding.UTF8.GetString(packet.PacketBody)); 
                       break;
               }
           }
           catch (Exception ex)
           {
               OnError?.Invoke(new Exception("Failed to parse packet: " + ex.Message, ex));
           }
       }
        /// <summary>
        /// WebSocket消息接收事件处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void WebSocket_MessageReceived(object? sender, WebSocket4Net.MessageReceivedEventArgs e)
        {
            // 消息接收已由DataReceived事件处理，仅保留事件订阅
        }

        /// <summary>
        /// 心跳定时器触发事件处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        /// <remarks>
        /// 定期发送心跳包以保持WebSocket连接活跃
        /// </remarks>
        private void HeartTimer_Tick(object? sender, EventArgs e)
        {
            // Skips the beat while no socket is open, such as during a retry gap; ticks are not
            // queued.
            if (webSocket?.State == WebSocket4Net.WebSocketState.Open)
            {
                try
                {
                    // 构造心跳包并发送
                    var heartBeatPacket = Packet.HeartBeat().ToBytes;
                    webSocket.Send(heartBeatPacket, 0, heartBeatPacket.Length);
                }
                catch (Exception ex)
                {
                    OnError?.Invoke(new Exception($"心跳包发送失败: {ex.Message}", ex));
                }
            }
        }

        /// <summary>
        /// 停止WebSocket连接并清理资源
        /// </summary>
        public void StopWebSocket()
        {
            lock (_lock)
            {
                isConnecting = false;
                heartTimer?.Stop();
                heartTimer = null;

                if (webSocket != null)
                {
                    // Close is only called for live or pending sockets; Dispose always runs so
                    // event handlers on the old socket are released. Closing a pending socket
                    // raises Closed at once, whose handler has already disposed and dropped it.
                    if (webSocket.State == WebSocket4Net.WebSocketState.Open ||
                        webSocket.State == WebSocket4Net.WebSocketState.Connecting)
                    {
                        webSocket.Close();
                    }
                    webSocket?.Dispose();
                    webSocket = null;
                }
            }
        }

        private List<string> wssLinks = new();
        /// <summary>
        /// Guards connect state shared between caller threads, timer callbacks and delayed retry
        /// continuations.
        /// </summary>
        private readonly object _lock = new();
    }
}
