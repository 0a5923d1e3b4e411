/*
 * Song list view model: it receives whole Brrage collections over the messenger and relays play
 * and delete requests by id. WeakReferenceMessenger keeps no strong reference to this instance, so
 * the instance can be collected without an explicit unregister.
 */
using Bili_ObneriaSong.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using EldeLix.Common;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace EldeLix.ViewModels
{
    public class SongsViewModel : ObservableObject
    {
        private ObservableCollection<Brrage> _barrage;
        public SongsViewModel() {
            WeakReferenceMessenger.Default.Register<SongsUpdatedMessage>(this, (r, m) =>
            {
                // The incoming collection replaces the old one rather than being merged into it.
                Brrages = m.Value;
            });
        }
        public ObservableCollection<Brrage> Brrages
        {
            get { return _barrage; }
            set
            {
                SetProperty(ref _barrage, value);
            }
        }

        public RelayCommand<string> PlayVideo { 
            get { 
                return new RelayCommand<string>((string id) =>
                {
                    // Both commands only send the id, and whichever recipient handles the message
                    // does the playing or deleting.
                    WeakReferenceMessenger.Default.Send(new PlayVideoUpdateMessage(id));
                });
            } 
        }

        public RelayCommand<string> deleteVideo {
            get {
                return new RelayCommand<string>((string id) => {
                    WeakReferenceMessenger.Default.Send(new DeleteVideoUpdateMessage (id));
                });
            }
        }
    }
}
