/*
 * Messenger message carrying a video id, sent by the PlayVideo command in SongsViewModel.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EldeLix.Common
{
    public class PlayVideoUpdateMessage : ValueChangedMessage<string>
    {
        public PlayVideoUpdateMessage(string id) : base(id) { }
    }
}
