using OblaZa.PlayerModel;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EldeLix.Common;

/// <summary>
/// Turns LRC text into lyric lines sorted by time.
/// </summary>
public class LrcParser
{
    // 匹配带时间戳的正则表达式
    private static readonly Regex LrcRegex = new(@"\[(\d{2}):(\d{2})\.(\d{2,3})\](.*)", RegexOptions.Compiled);

    public static List<LyricLine> Parse(string lrcContent)
    {
        // Splitting on both characters with RemoveEmptyEntries handles CRLF and LF without
        // producing blank lines.
        var lines = lrcContent.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        var lyrics = new List<LyricLine>();

        foreach (var line in lines)
        {
            var match = LrcRegex.Match(line);
            // Lines without an mm:ss.xx or mm:ss.xxx stamp, such as metadata tags, are dropped.
            if (match.Success)
            {
                var min = int.Parse(match.Groups[1].Value);
                var sec = int.Parse(match.Groups[2].Value);
                // Two digits are hundredths and three are thousandths, so both are read as ms.
                var ms = int.Parse(match.Groups[3].Value.PadRight(3, '0'));
                var text = match.Groups[4].Value.Trim();

                // E.g. "[01:23.45]" becomes 1 min 23.450 s and "[01:23.456]" 1 min 23.456 s.
                var time = new TimeSpan(0, 0, min, sec, ms);

                lyrics.Add(new LyricLine
                {
                    Time = time,
                    Text = text
                });
            }
        }
        // Sorted so that the current-line search can stop at the first later timestamp.
        lyrics.Sort((a, b) => a.Time.CompareTo(b.Time));
        return lyrics;
    }
}
