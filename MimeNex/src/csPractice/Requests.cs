namespace csPractice;

/// <summary>
/// Request bodies of the live open platform.
/// </summary>
public class Requests
{
    /// <summary>
    /// The heartbeat body: {"game_id":"…"}.
    /// </summary>
    public class c<T>
    {
        public T game_id { get; set; }

        public c(T game_id)
        {
            this.game_id = game_id;
        }
    }
}
