/*
 * Chat socket contract: start it with a LiveResult such as StartLive returns, stop it, and listen
 * through five events.
 */
using Bili_ObneriaSong.Models;

namespace EldeLix_Mapper.BiliServices;

/// <summary>
/// The live room's chat socket.
/// </summary>
public interface BiliLiveWebSocket
{
    event Action<string> OnOpen;

    event Action<byte[]> OnMessageReceived;

    event Action<string> OnDataReceived;

    event Action<Exception> OnError;

    event Action<string> OnClose;

    void StartWebSocket(LiveResult liveResult);

    void StopWebSocket();
}
