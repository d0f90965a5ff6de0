/*
 * Wraps one-off HTTP calls for probing and posting to a service. Each call builds its own
 * HttpClient from a base address and a millisecond timeout, which defaults to 100 ms.
 * ResponseContainsAsync rests on GetAsync and turns transport errors and timeouts into false.
 * PostJsonAsync and EmptyPostAsync throw on any non-success status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Milaro.Core.Helpers
{
    public static class ApiHelper
    {
        public static bool ResponseContains(string baseAddress, string endpoint, string valueInResponse, int timeout = 100)
        {
           // Runs the async check on the thread pool and blocks the caller until it finishes.
           return Task.Run(() => ResponseContainsAsync(baseAddress, endpoint , valueInResponse, timeout)).GetAwaiter().GetResult();
        }
        
        public static async Task<bool> ResponseContainsAsync(string baseAddress, string endpoint, string valueInResponse, int timeout = 100)
        {
            try
            {
                var (httpResponse, content) = await GetAsync(baseAddress, endpoint, timeout);

                // Both parts must hold: a 2xx status, and a body that contains the value by an
                // ordinal, case-sensitive match. A 404 page that happens to contain the text still
                // yields false.
                return httpResponse.IsSuccessStatusCode && content.Contains(valueInResponse);
                
            }
            catch (HttpRequestException)
            {
                return false;
            }
            catch (TaskCanceledException)
            {
                // A timeout of the HttpClient surfaces as TaskCanceledException, so a slow or
                // unreachable service reads as false. A malformed baseAddress still throws
                // UriFormatException from new Uri, since that exception is not caught.
                return false;
            }
        }
        
        public static async Task EmptyPostAsync(string baseAddress, string endpoint, int timeout = 100)
        {
            await PostJsonAsync(baseAddress, endpoint, string.Empty, "text/plain", timeout);
        }

        public static async Task PostJsonAsync(string baseAddress, string endpoint, string content,
            string contentType, int timeout = 100)
        {
            using HttpClient httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMilliseconds(timeout),
                BaseAddress = new Uri(baseAddress)
            };
            // Every CRLF pair is stripped from the body; spaces, also inside JSON string values, stay.
            var stringContent = new StringContent(content.Replace("\r\n", ""));
            // The contentType must be a bare media type such as application/json. A value that
            // carries parameters, such as a charset, makes this constructor throw FormatException.
            stringContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            var response = await httpClient.PostAsync(endpoint, stringContent);
            response.EnsureSuccessStatusCode();
        }
        
        /// <summary>
        /// An endpoint starting with a slash replaces any path in baseAddress, by the usual Uri
        /// combining rules. A non-success status does not throw here, and the body is read either
        /// way.
        /// </summary>
        public static async Task<Tuple<HttpResponseMessage, string>> GetAsync(string baseAddress, string endpoint, int timeout = 100)
        {
            using HttpClient httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMilliseconds(timeout),
                BaseAddress = new Uri(baseAddress)
            };
            
            var httpResponse = await httpClient.GetAsync(endpoint);
            var content = await httpResponse.Content.ReadAsStringAsync();
            
            return new Tuple<HttpResponseMessage, string>(httpResponse, content);
        }
    }
}
