using MimeNex.Common;

namespace EldeLix.Tests;

[Collection("config")]
public class BliveUtilsServiceTests
{
    private readonly BliveUtilsService utils = new();

    [Fact]
    public void ReadConfigOnFirstRunGivesDefaultsAndSaveConfigIsReadBack()
    {
        var configFile = Path.Combine(AppContext.BaseDirectory, "config", "Linge.config");
        if (File.Exists(configFile))
        {
            File.Delete(configFile);
        }

        var config = utils.ReadConfig();

        Assert.True(File.Exists(configFile));
        Assert.Equal(1200, config.width);
        Assert.Equal(768, config.height);
        Assert.True(config.playerModel_Bili);
        Assert.False(config.playerModel_Wy);

        config.Id_code = "CODE42";
        config.fansLevel = 7;
        config.playerModel_Wy = true;
        utils.SaveConfig(config);
        var saved = utils.ReadConfig();

        Assert.Equal("CODE42", saved.Id_code);
        Assert.Equal(7, saved.fansLevel);
        Assert.True(saved.playerModel_Wy);
        Assert.Equal(1200, saved.width);
    }

    [Theory]
    [InlineData("点歌 BV12O4y1o7vG", "BV12O4y1o7vG")]
    [InlineData("点歌：BV12O4y1o7vG", "BV12O4y1o7vG")]
    [InlineData("点歌，BV12Z2y1a7wE", "BV12Z2y1a7wE")]
    [InlineData("点歌: BV12RLNzEWBu", "BV12RLNzEWBu")]
    [InlineData("  点个歌 bv12RLNzEWBu ", "bv12RLNzEWBu")]
    public void ExtractBvFromPointSongFindsTheBvOfARequest(string message, string bv)
    {
        Assert.Equal(bv, utils.ExtractBvFromPointSong(message));
        Assert.Null(utils.ExtractSongNameFromPointSong(message));
    }

    [Fact]
    public void ExtractSongNameFromPointSongFindsTheNameOfARequest()
    {
        Assert.Equal("稻香 周杰伦", utils.ExtractSongNameFromPointSong("点歌 稻香 周杰伦 "));
        Assert.Equal("稻香", utils.ExtractSongNameFromPointSong("点歌：稻香"));
        Assert.Null(utils.ExtractBvFromPointSong("点歌 稻香"));
    }

    [Theory]
    [InlineData("主播晚上好")]
    [InlineData("我想点歌BV12O4y1o7vG")]
    [InlineData("点歌")]
    [InlineData("")]
    [InlineData(null)]
    public void PlainChatAndEmptyMessagesAreNoRequest(string? message)
    {
        Assert.Null(utils.ExtractBvFromPointSong(message!));
        Assert.Null(utils.ExtractSongNameFromPointSong(message!));
    }
}
