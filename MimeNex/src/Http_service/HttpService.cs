/*
 * Sends HTTP requests and returns each response body as a string, blocking on every async call.
 * InitLiveConfig gives one shared HttpClient its base address, and the access key pair is kept in
 * static fields. Bli_Post signs its body with header values built from BliveUtilsMapper's Md5 and
 * HmacSHA256, Post sends plain JSON, and NewGet uses a short-lived client for each call. Transport
 * exceptions come back as a JSON body with code 500 and the exception message instead of being
 * thrown.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using EldeLix_Mapper.Common;
using EldeLix_Mapper.Http_mapper;
using OblaZa;
using Newtonsoft.Json;

namespace MimeNex.Http_service;

public class HttpService : HttpMapper
{
    /// <summary>
    /// These are static, so the most recent InitLiveConfig on any instance sets the keys used by
    /// all instances.
    /// </summary>
    private static string _AccessKeyId;
    private static string _AccessKeySecret;
    private BliveUtilsMapper _bliveUtilsMapper;
    private readonly HttpClient client = new HttpClient();

    public HttpService(BliveUtilsMapper bliveUtilsMapper)
    {
        _bliveUtilsMapper = bliveUtilsMapper;
    }

    /// <summary>
    /// Must run before the first request on the shared client, because HttpClient only accepts a
    /// BaseAddress change before it has sent anything.
    /// </summary>
    public void InitLiveConfig(string BaseUrl, string AccessKeyId, string AccessKeySecret)
    {
        client.BaseAddress = new Uri(BaseUrl);
        _AccessKeyId = AccessKeyId;
        _AccessKeySecret = AccessKeySecret;
    }


    public string Bli_Post(string url, string data)
    {
        // Seconds since the epoch plus a fresh GUID nonce, so identical bodies still get different
        // signatures.
        var timestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        string nonce = Guid.NewGuid().ToString();
        string contentMd5 = _bliveUtilsMapper.Md5(data);
        // The signed lines are in alphabetical order by name, joined by "\n" with no trailing
        // newline. The same values are sent as headers below.
        var stringToSign = $"x-bili-accesskeyid:{_AccessKeyId}\n" +
                            $"x-bili-content-md5:{contentMd5}\n" +
                            $"x-bili-signature-method:HMAC-SHA256\n" +
                            $"x-bili-signature-nonce:{nonce}\n" +
                            $"x-bili-signature-version:1.0\n" +
                            $"x-bili-timestamp:{timestamp}";
        var signature = _bliveUtilsMapper.HmacSHA256(stringToSign, _AccessKeySecret);
        using var request = new HttpRequestMessage(HttpMethod.Post, url);
        request.Headers.Add("Accept", "application/json");
        request.Headers.Add("x-bili-accesskeyid", _AccessKeyId);
        request.Headers.Add("x-bili-content-md5", contentMd5);
        request.Headers.Add("x-bili-signature-method", "HMAC-SHA256");
        request.Headers.Add("x-bili-signature-nonce", nonce);
        request.Headers.Add("x-bili-signature-version", "1.0");
        request.Headers.Add("x-bili-timestamp", timestamp.ToString());
        // The hex HMAC goes into Authorization as it is, with no scheme prefix.
        request.Headers.Add("Authorization", signature);
        var stringContent = new StringContent(data);
        stringContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
        request.Content = stringContent;
        try
        {
            // .Result blocks until the body is read. Non-success status codes are not treated as
            // errors; their body is returned like any other.
            var response = client.SendAsync(request).Result;
            var res = response.Content.ReadAsStringAsync().Result;
            return res;
        }
        catch (Exception ex)
        {
            return JsonConvert.SerializeObject(new { code = 500, msg = ex.Message, data = "" });
        }
    }

    public string Post(string url, Dictionary<string, object> arrayParams, string data, string token = "")
    {
        var content = new StringContent(data);
        content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
        // The Connection header goes on this request alone, so the shared client's headers stay
        // the same however many calls run.
        using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
        request.Headers.Add("Connection", "keep-alive");
        try
        {
            var response = client.SendAsync(request).Result;
            var res = response.Content.ReadAsStringAsync().Result;
            return res;
        }
        catch (Exception ex)
        {
            return JsonConvert.SerializeObject(new { code = 500, msg = ex.Message, data = "" });
        }
    }

    public string NewGet(string baseUrl, string url, string token = "1")
    {
        try
        {
            // A separate client for each call, so its base address and token header never touch
            // the shared client.
            using var httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseUrl),
                DefaultRequestHeaders =
                {
                    { "token", token }
                }
            };

            var response = httpClient.GetAsync(url).Result;
            var result = response.Content.ReadAsStringAsync().Result;
            response.Dispose();
            return result;
        }
        catch (Exception ex)
        {
            return JsonConvert.SerializeObject(new { code = 500, msg = ex.Message, data = "" });
        }
    }
}
