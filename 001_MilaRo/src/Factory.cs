/*
 * Keeps one process-wide registry from names, given by the constants below, to shared service
 * instances.
 */
using System.Collections.Generic;

namespace MilaRo
{
    public sealed class Factory
    {
        public const string HTTP_SERVER = "HttpServer";
        public const string SERVLET_CONTAINER = "ServletContainer";

        public const string DEVICE_SERVER = "DeviceServer";
        public const string CONTENT_LIBRARY = "ContentLibrary";
        public const string CONTENT_SERVER = "ContentServer";
        public const string CONTENT_CLIPBOARD = "ContentClipboard";

        public const string MEDIA_RENDER = "MediaRender";
        public const string RENDER_SERVER = "RenderServer";
        public const string MEDIA_LIBRARY = "MediaLibrary";

        public const string CONTENT_SYNC = "ContentSync";

        public const string CLOUD_ACCESS_SERVER = "CloudAccess";
        
        /// <summary>
        /// The private constructor means the type is used only through its static members.
        /// </summary>
        private Factory()
        {
        }

        /// <summary>
        /// Set uses Add, so registering a name twice throws ArgumentException; there is no replace
        /// or remove.
        /// </summary>
        private static Dictionary<string, object> _instances = new Dictionary<string, object>();
        public static void Set(string name, object instance)
        {
            _instances.Add(name, instance);
        }

        public static object Get(string name)
        {
            // An unregistered name gives null rather than KeyNotFoundException, so callers must
            // cast and check.
            if (!_instances.ContainsKey(name))
            {
                return null;
            }
            return _instances[name];
        }
    }
}
