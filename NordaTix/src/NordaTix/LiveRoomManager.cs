/*
 * Describes one room manager entry, where the display name, avatar, OpenId and UnionId identify
 * the person. IsOpen and IsRoomManager are separate flags that both start false on a new object.
 */
namespace NordaTix
{
    /// <summary>
    /// 直播间管理配置
    /// </summary>
    public class LiveRoomManager
    {
        public bool IsOpen {  get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string username {  get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Uface {  get; set; }

        /// <summary>
        /// openId
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// unionid
        /// </summary>
        public string UnionId { get; set; }


        public bool IsRoomManager { get; set; }   
    }
}
