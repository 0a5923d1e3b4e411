/*
 * Helper service for hashing, signing, config storage and parsing song requests out of danmaku.
 * The hashing methods turn UTF-8 text into lowercase-hex or Base64 MD5 and HMAC-SHA256 digests;
 * HttpService calls Md5 and HmacSHA256 through BliveUtilsMapper to sign requests. ReadConfig and
 * SaveConfig keep a LiveConfig as JSON in config/Linge.config under the app base directory,
 * creating the folder and file on demand. Two regexes split 点歌 messages into BV-id requests and
 * free-text name requests. The BV pattern is checked first, so a message never counts as both
 * kinds.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Bili_ObneriaSong.Models;
using EldeLix_Mapper.Common;
using Newtonsoft.Json;

namespace MimeNex.Common;

public class BliveUtilsService : BliveUtilsMapper
{
    /// <summary>
    /// Returns 32 lowercase hex characters. The fold starts from null, and adding null to the first
    /// pair gives just that pair. Unlike ComputeMd5HexLower, an empty string is still hashed.
    /// </summary>
    public string Md5(string source)
    {
        var md5 = MD5.Create();
        var writebuffer = Encoding.UTF8.GetBytes(source);
        var hexString = md5.ComputeHash(writebuffer)
            .Aggregate((string?)null, (current, b) => current + b.ToString("x2"));
        return hexString;
    }

    public string ComputeMd5HexLower(string input)
    {
        // Null or empty input gives an empty string instead of a hash.
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        var inputBytes = Encoding.UTF8.GetBytes(input); // 按请求体原样编码
        var hashBytes = MD5.Create().ComputeHash(inputBytes);

        // 将字节转换为小写十六进制字符串
        return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
    }

    /// <summary>
    /// Gives the same digest as HmacSHA256, but there is no empty-key check, so an empty key still
    /// produces a hash.
    /// </summary>
    public string SignToHex(string message, string key)
    {
        var enc = Encoding.UTF8;
        var msgBytes = enc.GetBytes(message);
        var keyBytes = enc.GetBytes(key);

        using var hmac = new HMACSHA256(keyBytes);
        var hash = hmac.ComputeHash(msgBytes);
        return BitConverter.ToString(hash).Replace("-", "").ToLower();
    }

    /// <summary>
    /// 使用HmacSHA256加密，密钥为secret，原文为message
    /// </summary>
    /// <returns></returns>
    public string HmacSHA256(string message, string secret)
    {
        // A null or empty secret returns an empty string, so a request signed with no secret set
        // carries a blank signature.
        if (string.IsNullOrEmpty(secret))
        {
            return string.Empty;
        }

        var encoding = new UTF8Encoding();
        var keyByte = encoding.GetBytes(secret);
        var messageBytes = encoding.GetBytes(message);

        using var sha256 = new HMACSHA256(keyByte);
        var hashBytes = sha256.ComputeHash(messageBytes);
        var stringBuilder = new StringBuilder();
        foreach (var b in hashBytes)
        {
            stringBuilder.Append(b.ToString("x2"));
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// HMAC-SHA256 签名（供需要的地方调用）
    /// </summary>
    public string SignToBase64(string message, string key)
    {
        var enc = Encoding.UTF8;

        var msgBytes = enc.GetBytes(message);
        var keyBytes = enc.GetBytes(key);

        using var hmac = new HMACSHA256(keyBytes);
        var hash = hmac.ComputeHash(msgBytes);

        return Convert.ToBase64String(hash);
    }

    /// <summary>
    /// BaseDirectory ends with a separator, so this names a "config" folder beside the executable.
    /// </summary>
    private static readonly string basePath = AppDomain.CurrentDomain.BaseDirectory + "config";

    public LiveConfig ReadConfig()
    {
        // 检查目录是否存在，不存在则创建
        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
        }

        var filePath = Path.Combine(basePath, "Linge.config");

        // 检查文件是否存在，不存在则创建
        if (!File.Exists(filePath))
        {
            // File.Create returns an open stream. Closing it at once frees the file for the read
            // that follows.
            File.Create(filePath).Close(); // 创建空文件并关闭流
        }

        var fileContent = File.ReadAllText(filePath);
        LiveConfig liveConfig;
        // An empty file, such as one just created, yields defaults: a 1200×768 window, Bili mode
        // on, music mode off and the auto-open options off. These defaults are not written to disk
        // until SaveConfig runs.
        if (string.IsNullOrEmpty(fileContent))
        {
            liveConfig = new LiveConfig();
            liveConfig.width = 1200;
            liveConfig.height = 768;
            liveConfig.playerModel_Bili = true;
            liveConfig.playerModel_Wy = false;
            liveConfig.AutoOpen = false;
            liveConfig.AutoOpenVideoPlayer = false;
             liveConfig.IsAutoOpenSongList = false;
        }
        else
        {
            liveConfig = JsonConvert.DeserializeObject<LiveConfig>(fileContent);
        }

        return liveConfig;
    }

    public void SaveConfig(LiveConfig liveConfig)
    {
        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
        }

        var filePath = Path.Combine(basePath, "Linge.config");
        if (File.Exists(filePath) == false)
        {
            File.Create(filePath).Close();
        }

        // The whole file is overwritten with the serialized config each time.
        File.WriteAllText(filePath, JsonConvert.SerializeObject(liveConfig));
    }

    /// <summary>
    /// 正则：匹配以“点歌”或“点首歌：”开头的 BV 号
    /// 支持格式：
    /// - 点歌：BV1012Z2zxE665
    /// - 点歌 BV12O4y1o7vG
    /// - 点歌：BV12O4y1o7vG
    /// - 点歌，BV12Z2y1a7wE
    /// - 点歌: BV12RLNzEWBu
    /// 不区分大小写
    /// </summary>
    private static readonly Regex PointSongRegex =
        new Regex(@"^点[个]?歌[：:，,]?\s*(BV[a-zA-Z0-9]{10})",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// 正则：匹配点歌命令并捕获后面的文本（可能是歌名或 BV 号）
    /// </summary>
    private static readonly Regex PointSongByNameRegex =
        new Regex(@"^点[个]?歌(?:[：:，,]|\s)\s*(.+)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Returns the BV id exactly as typed, so with IgnoreCase a lowercase "bv" prefix comes back
    /// lowercase. There is no end anchor, so any text after the id is ignored. Null covers blank
    /// input and messages that don't match.
    /// </summary>
    public string ExtractBvFromPointSong(string dmMsg)
    {
        if (string.IsNullOrWhiteSpace(dmMsg))
            return null;

        var cleanText = dmMsg.Trim();
        var match = PointSongRegex.Match(cleanText);

        if (match.Success)
        {
            return match.Groups[1].Value; // 返回匹配到的 BV 号
        }

        return null;
    }

    /// <summary>
    /// 仅当消息是“点歌 + 文本（非 BV 开头）”时，提取歌名（或搜索关键字）
    /// 例如：点歌 稻香 → "稻香"
    ///       点歌 BV1xxyy → null （因为这是 BV 命令）
    /// </summary>
    public string ExtractSongNameFromPointSong(string dmMsg)
    {
        if (string.IsNullOrWhiteSpace(dmMsg))
            return null;

        var cleanText = dmMsg.Trim();

        // 排除已经是 BV 开头的
        if (PointSongRegex.IsMatch(cleanText))
        {
            return null; // 交给 ExtractBvFromPointSong 处理
        }

        // A separator after 歌 is required here. So "点歌稻香" gives null, while "点歌 稻香" and "点个歌：稻香"
        // both give "稻香".
        var match = PointSongByNameRegex.Match(cleanText);

        if (match.Success)
        {
            var searchPart = match.Groups[1].Value.Trim();
            if (!string.IsNullOrWhiteSpace(searchPart))
            {
                return searchPart;
            }
        }

        return null;
    }
}
