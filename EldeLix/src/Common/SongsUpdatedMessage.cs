/*
 * Messenger message carrying a whole Brrage collection, which SongsViewModel puts in place of its
 * Brrages property.
 */
using Bili_ObneriaSong.Models;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.ObjectModel;

namespace EldeLix.Common
{
    public class SongsUpdatedMessage : ValueChangedMessage<ObservableCollection<Brrage>>
    {
        public SongsUpdatedMessage(ObservableCollection<Brrage> songs) : base(songs) { }
    }
}
