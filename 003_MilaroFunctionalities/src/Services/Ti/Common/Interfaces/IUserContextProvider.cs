/*
 * Exposes a UserContext and a setter that takes a user ID plus optional workplace and tenant IDs
 * defaulting to null.
 */
using GematikAdapter.TiCommunication.Implementation.Configuration.Models;

namespace Milaro.Functionalities.Services.Ti.Common.Interfaces;

public interface IUserContextProvider
{
    public UserContext CurrentContext { get; }

    public void SetContext(string userId, string? workplaceId = null, string? tenantId = null);
}
