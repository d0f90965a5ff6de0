/*
 * Fetches a URL's body as bytes through an injected HttpClient, which this class never disposes.
 * The blocking Download wrapper runs the async download on the thread pool.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Milaro.Core.Helpers;

namespace Milaro.Core.Http
{
    public class HttpDownloader
    {
        private readonly HttpClient _httpClient;
        
        public HttpDownloader(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public DownloadResult Download(string url)
        {
            return Task.Run(() => DownloadAsync(url)).GetAwaiter().GetResult();
        }
        
        public async Task<DownloadResult> DownloadAsync(string url)
        {
            try
            {
                var httpResponseMessage = await _httpClient.GetAsync(url);
                httpResponseMessage.EnsureSuccessStatusCode();
                    
                return new DownloadResult(await httpResponseMessage.Content.ReadAsByteArrayAsync());
            }
            catch (Exception e) when (e is InvalidOperationException or NotSupportedException or UriFormatException or HttpRequestException)
            {
                // A non-success status raised by EnsureSuccessStatusCode, a bad or relative URL
                // and similar request errors all become ArgumentException, with the original kept
                // as the inner exception. A timeout's TaskCanceledException passes through
                // unchanged.
                throw new ArgumentException("The given url " + url + " has some problem: " + e.Message, e);
            }
        }
    }
}
