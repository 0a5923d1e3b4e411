/*
 * Models one live-room chat message. Cmd names the kind of message, and Data carries the room, the
 * sender's ids, name and avatar, and the text with its MsgId. Data also holds fan medal details,
 * guard level, timestamp, emoji URL, DmType, glory level, the reply target and the admin flag.
 */
namespace Bili_ObneriaSong.Models
{
    public class LivePlatformDmMessage
    {
        public string Cmd {  get; set; }
        public DmData Data {  get; set; }

    }

    public class DmData
    {
        public long RoomId {  get; set; }

        public long Uid { get; set; }

        /// <summary>
        /// open_id alone uses snake case, while the other fields use Pascal case.
        /// </summary>
        public string open_id {  get; set; }

        public string UnionId { get; set; }

        public string Uname { get; set; }

        public string Msg { get; set; }

        public string MsgId { get; set; }


        public int FansMedalLevel {  get; set; }

        public string FansMedalName {  get; set; }

        /// <summary>
        /// This flag is separate from FansMedalLevel and FansMedalName, so a level and name can be
        /// present while the flag is false.
        /// </summary>
        public bool FansMedalWearingStatus { get; set; }

        public int GuardLevel { get; set; }

        public long Timestamp {  get; set; }

        public string Uface {  get; set; }

        public string  EmojiImgUrl {  get; set; }

        /// <summary>
        /// DmType is a plain int with no enum, so any number is stored.
        /// </summary>
        public int DmType {  get; set; }

        /// <summary>
        /// 新荣耀等级
        /// </summary>
        public int GloryLevel { get; set; }

        /// <summary>
        /// ReplyOpenId and ReplyUname are null on a new object.
        /// </summary>
        public string ReplyOpenId { get; set; }

        public string ReplyUname {  get; set; }

        /// <summary>
        /// 是否是房管（0否，1是）
        /// </summary>
        public int IsAdmin { get; set; }
    }
}
