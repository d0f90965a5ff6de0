/*
 * Base types for the HTTP layer: ServerBase has empty Start and Stop hooks, and ServletBase
 * declares a URL prefix and a request handler.
 */
using HttpServer;

namespace MilaRo
{
    public abstract class ServerBase
    {
        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }
    }

    public abstract class ServletBase
    {
        public abstract string PrefixUrl { get; }
        public abstract void Process(IHttpContext context, string[] parts, IRequest request, IResponse response);
    }
}
