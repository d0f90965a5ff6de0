using MilaRo.Common;
using System.Web;
using HttpAPI = HttpServer;

namespace MilaRo.Content
{
    /// <summary>
    /// producing IContentProvider, either remote content provider or local content provider
    /// </summary>
    public class ContentProviderFactory
    {

        /// <summary>
        /// Get IContentProvider
        /// </summary>
        /// <param name="serverUrl">serverUrl, if null, will return ContentLibrary.Instance</param>
        /// <param name="token">token</param>
        /// <returns>IContentProvider</returns>
        public static IContentProvider Get(string serverUrl, string token, string deviceId = null)
        {
            // Only null selects the local library. An empty string still builds a ContentClient.
            if (serverUrl == null)
                return ContentLibrary.Instance;
            else
                return new ContentClient(serverUrl, token, deviceId);
        }
    }
}
