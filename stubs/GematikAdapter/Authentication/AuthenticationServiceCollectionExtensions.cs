// Stand-in for the outside TI adapter library GematikAdapter (not the real library): registration
// of the identity-provider login.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GematikAdapter.Authentication;

public static class AuthenticationServiceCollectionExtensions
{
    /// <summary>
    /// Registers nothing: the stand-in's e-prescription store is local and takes no access token,
    /// so there is no identity provider to log in to.
    /// </summary>
    public static IServiceCollection AddAuthenticationServices(this IServiceCollection services, IConfiguration configuration)
    {
        return services;
    }
}
