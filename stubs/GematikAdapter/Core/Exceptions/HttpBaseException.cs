// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the error the
// adapter's workflows throw, carrying the HTTP status that describes the failure.
using System.Net;

namespace GematikAdapter.Core.Exceptions;

public class HttpBaseException : Exception
{
    public HttpBaseException(HttpStatusCode httpStatusCode, string message) : base(message)
    {
        HttpStatusCode = httpStatusCode;
    }

    public HttpStatusCode HttpStatusCode { get; }
}
