/*
 * Lists connection states with implicit values 0 to 3, so default(LiveStatus) is Loading, and
 * reordering the members changes their numbers.
 */
namespace OblaZa.PlayerModel
{
    public enum LiveStatus
    {
        /// <summary>
        /// 等待连接
        /// </summary>
        Loading,
        /// <summary>
        /// 连接失败
        /// </summary>
        Error,

        /// <summary>
        /// 连接成功
        /// </summary>
        Success,

        /// <summary>
        /// 断开连接
        /// </summary>
        Close
    }


}
