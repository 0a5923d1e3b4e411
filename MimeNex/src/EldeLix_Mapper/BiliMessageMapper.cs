using System.Collections.ObjectModel;
using Bili_ObneriaSong.Models;

namespace EldeLix_Mapper.Common;

/// <summary>
/// Turns chat notices into commands, viewer records and song requests.
/// </summary>
public interface BiliMessageMapper
{
    event Action<DmData> UpdateDmData;

    event Action<string, DmData> ProcessCommand;

    event Action<ObservableCollection<Brrage>, int> AddNewSongPlay;

    event Action<Brrage> SetPlayOldToNewSong;

    void ParseNotice(string rawMessage);

    bool IsCommand(string message);
}
