// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the
// Telematik-ID and the configuration set by the caller.
using GematikAdapter.TiCommunication.Requests;

namespace GematikAdapter.EPrescription.Services;

public interface ITelematikService
{
    /// <summary>The common name of the configured client certificate.</summary>
    Task<string> GetTelematikIdAsync();

    Task SetConfigurationAsync(TelematikConfigurationRequest request);
}
