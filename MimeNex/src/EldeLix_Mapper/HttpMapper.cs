namespace EldeLix_Mapper.Http_mapper;

/// <summary>
/// HTTP calls of the live platform (signed) and of the music API, as HttpService makes them.
/// </summary>
public interface HttpMapper
{
    void InitLiveConfig(string BaseUrl, string AccessKeyId, string AccessKeySecret);

    string Bli_Post(string url, string data);

    /// <summary>
    /// data is the request body; it defaults to an empty body, since StringContent refuses null.
    /// </summary>
    string Post(string url, Dictionary<string, object> arrayParams, string data = "", string token = "");

    string NewGet(string baseUrl, string url, string token = "1");
}
