// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the options
// type the caller binds to the identity-provider settings. The stand-in logs in nowhere, so it reads
// none of them.
namespace GematikAdapter.Authentication.Configuration;

public class OidcClientConfiguration
{
}
