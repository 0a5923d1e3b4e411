/*
 * Calls the live open-platform endpoints and a public video-info lookup through one shared
 * HttpMapper, which the constructor configures before any request is sent. Start and end build a
 * compact JSON body and POST it; start parses the reply into a LiveResult whose
 * data.websocket_info is what StartWebSocket needs. Each call handles failure differently: start
 * returns an error result, end swallows the exception, heartbeat lets it propagate, and the video
 * lookup rethrows it wrapped.
 */
using Bili_ObneriaSong.Models;
using EldeLix_Mapper.Http_mapper;
using EldeLix_Mapper.BiliServices;
using csPractice;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace MimeNex.BiliServices
{
    public class BiliRequestService : BiliRequestMapper
    {
        readonly HttpMapper _httpMapper;

        public BiliRequestService(HttpMapper httpMapper)
        {
            _httpMapper = httpMapper;
            // Sets the live host and key pair on the mapper, so Bli_Post calls below rely on this
            // constructor having run.
            _httpMapper.InitLiveConfig("https://live-open.biliapi.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
        }

        //开启直播接口
        /// <summary>
        /// 开启B站直播并获取直播信息
        /// </summary>
        /// <param name="code">主播身份码</param>
        /// <param name="app_id">互动玩法项目id</param>
        /// <returns>包含直播信息的LiveResult对象，请求失败时返回包含错误信息的LiveResult</returns>
        /// <exception cref="Exception">HTTP请求或JSON反序列化失败时捕获并转换为错误响应</exception>
        public LiveResult StartLive(string code, long app_id)
        {
            try
            {
                JObject j1 = new JObject();
                j1.Add("code", code);
                j1.Add("app_id", app_id);
                // Formatting.None gives a single-line body, e.g. code "abc" and app_id 1 become
                // {"code":"abc","app_id":1}.
                var json = j1.ToString(Formatting.None);
                var result = _httpMapper.Bli_Post("/v2/app/start", json);
                var liveResult = JsonConvert.DeserializeObject<LiveResult>(result);
                // DeserializeObject can return null for a null JSON reply, and the null-forgiving
                // operator only silences the compiler warning.
                return liveResult!;
            }
            catch (Exception)
            {
                // Any failure becomes code 404 with null data, so StartWebSocket rejects this
                // result with ArgumentException.
                var liveResult = new LiveResult();
                liveResult.code = 404;
                liveResult.data = null;
                liveResult.message = "请求错误";
                return liveResult;
            }
        }

        //关闭直播接口
        public void EndLive(string game_id, long app_id)
        {
            try
            {
                JObject j1 = new JObject();
                j1.Add("game_id", game_id);
                j1.Add("app_id", app_id);
                var json = j1.ToString(Formatting.None);
                _httpMapper.Bli_Post("/v2/app/end", json);
            }
            catch (Exception)
            {
                LiveResult liveResult = new LiveResult();
                liveResult.code = 404;
                liveResult.data = null;
                liveResult.message = "请求错误";
            }
        }

        //心跳接口
        public void heartbeat(string game_id)
        {
            // Not wrapped in try, so request errors reach the caller.
            var heartbeatBody = new Requests.HeartbeatBody<string>(game_id);
            _httpMapper.Bli_Post("/v2/app/heartbeat", JsonConvert.SerializeObject(heartbeatBody));
        }

        /// <summary>
        /// 根据BV号获取视频基本信息（用于房间名称占位）
        /// </summary>
        /// <param name="bvNumber">视频BV号</param>
        /// <returns>JSON响应字符串</returns>
        /// <exception cref="Exception">网络请求失败或解析出错时抛出</exception>
        public async Task<string> GetVideoTitleByBV(string bvNumber)
        {
            try
            {
                string host = "https://api.bilibili.com";
                // The method has no await, so the request finishes before the task is returned,
                // and errors are rethrown with only their message.
                return _httpMapper.NewGet(host,"/x/web-interface/view?bvid="+bvNumber,"");

            }
            catch (Exception ex)
            {
                throw new Exception("获取视频信息失败: " + ex.Message);
            }
        }
    }
}
