using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using GematikAdapter.TiCommunication.Implementation.Configuration.Models;

namespace Milaro.Functionalities.Services.Ti.Common.Services;

public class UserContextProvider : IUserContextProvider
{
    /// <summary>
    /// Being static, this slot is shared by every instance of the provider, but AsyncLocal gives
    /// each async flow its own value. A value set inside an awaited child method does not flow back
    /// to the caller.
    /// </summary>
    private static readonly AsyncLocal<UserContext?> UserContext = new();

    public UserContext? CurrentContext
    {
        get => UserContext.Value;

        private set => (UserContext.Value) = value;
    }

    /// <summary>
    /// The tenantId argument is stored as MandantId. Each call replaces the whole context, so any
    /// parameter left out becomes null.
    /// </summary>
    public void SetContext(string userId, string? workplaceId = null, string? tenantId = null)
    {
        CurrentContext = new UserContext
        {
            UserId = userId,
            WorkplaceId = workplaceId,
            MandantId = tenantId
        };
    }
}
