/*
 * Defines the integer codes of a live socket protocol: ProtocolVersion marks how a packet body is
 * encoded, and Operation marks what a packet does.
 */
namespace Bili_ObneriaSong.Models
{
    public enum ProtocolVersion : int
    {
        /// <summary>
        /// 未压缩
        /// </summary>
        UnCompressed = 0,
        /// <summary>
        /// 心跳用这个
        /// </summary>
        HeartBeat = 1,
        /// <summary>
        /// 已压缩
        /// </summary>
        Zlib = 2,
        /// <summary>
        /// 已压缩
        /// </summary>
        Brotli = 3
    }

    /// <summary>
    /// The values skip 1, 4 and 6, so casting one of those ints to Operation gives an unnamed value
    /// rather than an error.
    /// </summary>
    public enum Operation : int
    {
        /// <summary>
        /// 用于客户端向服务器发送心跳包
        /// </summary>
        HeartBeat = 2,
        /// <summary>
        /// 用于服务器向客户端发送心跳包含直间人气值
        /// </summary>
        HeartBeatResponse = 3,
        /// <summary>
        /// 用于服务器向客户端推送弹幕和消息
        /// </summary>
        ServerNotify = 5,
        /// <summary>
        /// 用于客户端向服务器发送认证包
        /// </summary>
        Authority = 7,
        /// <summary>
        /// 用于服务器响应客户端发送认证包
        /// </summary>
        AuthorityResponse = 8
    }
}
