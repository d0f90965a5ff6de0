/*
 * Supplies the TI connector configuration to the adapter. It builds the configuration once through
 * a secure cache, either from the remote telematik configuration service or from the local mapped
 * settings. A flag in configuration decides which of these sources is used. On every call, if an
 * async-flow user context has been set through IUserContextProvider, the cached configuration is
 * deep-copied and the copy is tailored to that user. The shared cached instance is never mutated.
 * The context must be set before GetConfiguration is called within the same async flow, or the
 * untailored cached object is returned.
 */
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using GematikAdapter.Cache;
using GematikAdapter.TiCommunication.Implementation.Configuration;
using GematikAdapter.TiCommunication.Implementation.Configuration.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Milaro.Functionalities.Services.Ti.EPrescription.ErxCommunication;

public class ErxConnectorConfigurationProvider : ITiConnectorConfigurationProvider
{
    private readonly IConfiguration _configuration;
    private readonly ITelematikConfigurationProvider _configurationProvider;
    private readonly ISecureCacheProvider<TiConnectorConfiguration> _cacheProvider;
    private readonly ITelematikConfigurationMapper _telematikConfigurationMapper;
    private readonly IUserContextProvider _userContextProvider;
    private readonly ILogger<ErxConnectorConfigurationProvider> _logger;

    public ErxConnectorConfigurationProvider(
        IConfiguration configuration,
        ITelematikConfigurationProvider configurationProvider,
        ISecureCacheProvider<TiConnectorConfiguration> cacheProvider,
        ITelematikConfigurationMapper telematikConfigurationMapper,
        IUserContextProvider userContextProvider,
        ILogger<ErxConnectorConfigurationProvider> logger)
    {
        _configuration = configuration;
        _configurationProvider = configurationProvider;
        _cacheProvider = cacheProvider;
        _telematikConfigurationMapper = telematikConfigurationMapper;
        _userContextProvider = userContextProvider;
        _logger = logger;
    }

    /// <summary>
    /// The current async-flow user context is applied to a copy, so the cached object stays the
    /// same for every caller.
    /// </summary>
    public async Task<TiConnectorConfiguration> GetConfiguration()
    {
        // RetrieveConfigurationAsync is handed to the cache as the factory that produces the value
        // to cache.
        var configuration = await _cacheProvider.GetOrCreateAsync(RetrieveConfigurationAsync);

        if (_userContextProvider.CurrentContext is not null)
        {
            // A JSON serialize and deserialize round trip yields an independent object graph of
            // the serializable members, so the UpdateWith call below cannot alter the cached
            // instance.
            configuration = JsonConvert.DeserializeObject<TiConnectorConfiguration>(JsonConvert.SerializeObject(configuration));
            configuration.UpdateWith(_userContextProvider.CurrentContext);
        }

        return configuration;
    }

    private async Task<TiConnectorConfiguration> RetrieveConfigurationAsync()
    {
        // The choice of source is evaluated only when the cache invokes this factory. A later
        // change to the flag has no effect on a value that is already cached.
        if (UseTelematikConfiguration)
        {
            var configuration = await _configurationProvider.GetConfigurationAsync();
            _logger.LogInformation("retrieved telematik configuration from service");

            return configuration;
        }

        _logger.LogInformation("using local telematik configuration");

        return _telematikConfigurationMapper.MapLocalConfiguration();
    }

    /// <summary>
    /// GetValue&lt;bool&gt; yields false when the key is missing, so the local configuration is the
    /// default.
    /// </summary>
    private bool UseTelematikConfiguration =>
        _configuration.GetValue<bool>($"Application:ConfigurationProvider:Enabled");
}
