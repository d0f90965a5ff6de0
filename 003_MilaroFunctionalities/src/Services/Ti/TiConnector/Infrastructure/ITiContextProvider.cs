/*
 * Yields the connector call context asynchronously, optionally for a specific user id, which
 * defaults to null.
 */
using System.Threading.Tasks;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public interface ITiContextProvider
{
    public Task<ContextType> GetContextAsync(string? userId = null);
}
