/*
 * Wraps an IConfiguration so that code in the GematikAdapter namespaces reads the
 * "TiConnectorConfiguration" section whenever it asks for "Application". Only GetSection and the
 * indexer getter redirect keys. Children, reload tokens and writes pass straight through to the
 * wrapped configuration. To decide whether to redirect, the wrapper walks the current call stack
 * on every matching lookup.
 */
using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;

namespace Milaro.Functionalities.Services.Ti.EPrescription.ErxCommunication;

public class ErxConfigurationWrapper : IConfiguration
{
    private const string SourceSectionName = "Application";
    private const string DestinationSectionName = "TiConnectorConfiguration";
    private const string ObservedNamespace = "GematikAdapter";

    private readonly IConfiguration _originalConfiguration;

    public ErxConfigurationWrapper(IConfiguration originalConfiguration)
    {
        _originalConfiguration = originalConfiguration;
    }

    public IConfigurationSection GetSection(string key)
    {
        // GetSection redirects only an exact "Application" key. A nested key such as
        // "Application:X" passes through unchanged here and is handled by the indexer instead.
        if (key == SourceSectionName && IsInTargetNamespace())
        {
            key = DestinationSectionName;
        }

        return _originalConfiguration.GetSection(key);
    }

    private bool IsInTargetNamespace()
    {
        // The check succeeds if any frame on the stack belongs to a type whose namespace starts
        // with "GematikAdapter", not just the immediate caller.
        var stackTrace = new StackTrace();

        foreach (var frame in stackTrace.GetFrames())
        {
            var method = frame.GetMethod();

            if (method is not null)
            {
                var declaringType = method.DeclaringType;

                if (declaringType is not null && declaringType.Namespace is not null && declaringType.Namespace.StartsWith(ObservedNamespace))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public IEnumerable<IConfigurationSection> GetChildren()
    {
        return _originalConfiguration.GetChildren();
    }

    public IChangeToken GetReloadToken()
    {
        return _originalConfiguration.GetReloadToken();
    }

    public string? this[string key]
    {
        get
        {
            // Example: "Application:ConfigurationProvider:Enabled" becomes
            // "TiConnectorConfiguration:ConfigurationProvider:Enabled" when it is read from
            // adapter code. Replace rewrites every occurrence of "Application" in the key, not
            // only the leading one.
            if (key.StartsWith(SourceSectionName) && IsInTargetNamespace())
            {
                key = key.Replace(SourceSectionName, DestinationSectionName);
            }

            return _originalConfiguration[key];
        }
        set => _originalConfiguration[key] = value;
    }
}
