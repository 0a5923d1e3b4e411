/*
 * Declares a public class in the common namespace that has no members.
 */
namespace EldeLix.Common
{
    public class BiliLive_OpenWebSocket
    {
    }
}
