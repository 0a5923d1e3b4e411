using EldeLix.Common;

namespace EldeLix.Tests;

public class LrcParserTests
{
    [Fact]
    public void ParseSortsStampedLinesAndDropsTheRest()
    {
        var lines = LrcParser.Parse("[ti:稻香]\r\n[00:20.50]第二句\n没有时间的行\n[00:05.07] 第一句 \n[01:02.345]第三句");

        Assert.Equal(3, lines.Count);
        Assert.Equal("第一句", lines[0].Text);
        Assert.Equal(new TimeSpan(0, 0, 0, 5, 70), lines[0].Time);
        Assert.Equal("第二句", lines[1].Text);
        Assert.Equal(new TimeSpan(0, 0, 0, 20, 500), lines[1].Time);
        Assert.Equal(new TimeSpan(0, 0, 1, 2, 345), lines[2].Time);
    }
}
