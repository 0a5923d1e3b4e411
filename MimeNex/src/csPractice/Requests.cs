namespace csPractice;

/// <summary>
/// Request bodies of the live open platform.
/// </summary>
public class Requests
{
    /// <summary>
    /// The heartbeat body: {"game_id":"…"}.
    /// </summary>
    public class HeartbeatBody<T>
    {
        public T game_id { get; set; }

        public HeartbeatBody(T game_id)
        {
            this.game_id = game_id;
        }
    }
}
