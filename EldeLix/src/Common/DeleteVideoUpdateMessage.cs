/*
 * Messenger message carrying a video id, sent by the deleteVideo command in SongsViewModel.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EldeLix.Common
{
    public class DeleteVideoUpdateMessage : ValueChangedMessage<string>
    {
        public DeleteVideoUpdateMessage(string id) : base(id) { }
    }
}
