/*
 * Filter contract: inspects an HttpServer RequestContext and returns a ProcessingResult.
 */
using HttpServer;

namespace MilaRo
{
    public interface IServletFilter
    {
        ProcessingResult Process(RequestContext context);
    }
}
