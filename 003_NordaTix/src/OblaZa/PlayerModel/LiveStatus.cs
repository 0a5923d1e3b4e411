/*
 * Lists connection states with implicit values 0 to 3, so default(LiveStatus) is connecting, and
 * reordering the members changes their numbers.
 */
namespace OblaZa.PlayerModel
{
    public enum LiveStatus
    {
        /// <summary>
        /// 等待连接
        /// </summary>
        connecting,
        /// <summary>
        /// 连接失败
        /// </summary>
        error,

        /// <summary>
        /// 连接成功
        /// </summary>
        connect,

        /// <summary>
        /// 断开连接
        /// </summary>
        close
    }


}
