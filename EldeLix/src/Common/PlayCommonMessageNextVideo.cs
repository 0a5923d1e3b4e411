/*
 * Messenger message that carries a single untyped object through ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EldeLix.Common
{
    public class PlayCommonMessageNextVideo : ValueChangedMessage<object>
    {
        public PlayCommonMessageNextVideo(object value) : base(value) { }
    }
}
