/*
 * Pairs one lyric line's text with the TimeSpan at which it applies.
 */
using System;

namespace OblaZa.PlayerModel
{
    public class LyricLine
    {
        public TimeSpan Time { get; set; }
        public string Text { get; set; }
    }
}
