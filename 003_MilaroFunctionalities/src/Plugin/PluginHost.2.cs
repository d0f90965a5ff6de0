using Milaro.Functionalities.Models;
using Milaro.PluginBase;
using Milaro.PluginBase.Configuration;
using Milaro.PluginBase.Routing;
using McMaster.NETCore.Plugins;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace Milaro.Functionalities.Plugin
{
    /// <summary>
    /// Hosts the add-on modules: finds their folders, loads each assembly in its own context,
    /// creates and initializes every concrete IDhPlugin type, and hands out their routes. Only
    /// plugins whose Initialize returned without throwing stay in Plugins.
    /// </summary>
    public class PluginHost : IPluginHost
    {
        private readonly ILogger<PluginHost> _logger;
        private readonly ILoggerFactory _loggerFactory;
        private readonly MilaRoClientConfig _configuration;
        private readonly IPluginFinder _pluginFinder;
        private readonly ICoreServiceInvoker _coreServiceInvoker;
        private readonly IDynamicHostedServiceManager _dynamicHostedServiceManager;
        private readonly TokenContainer _tokenContainer;

        /// <summary>
        /// Read-only view over the live list, so callers see removals made after initialization but
        /// cannot add or remove entries themselves.
        /// </summary>
        public IReadOnlyCollection<IDhPlugin> Plugins => _plugins.AsReadOnly();
        private readonly List<IDhPlugin> _plugins = new();

        public PluginHost(
            ILogger<PluginHost> logger,
            ILoggerFactory loggerFactory,
            MilaRoClientConfig configuration,
            IPluginFinder pluginFinder,
            ICoreServiceInvoker coreServiceInvoker,
            DynamicHostedServiceManager dynamicHostedServiceManager,
            TokenContainer tokenContainer)
        {
            _logger = logger;
            _loggerFactory = loggerFactory;
            _configuration = configuration;
            _pluginFinder = pluginFinder;
            _coreServiceInvoker = coreServiceInvoker;
            _dynamicHostedServiceManager = dynamicHostedServiceManager;
            _tokenContainer = tokenContainer;
        }

        /// <summary>
        /// Returns this so a caller can chain GetRoutes. Each call loads and initializes again and
        /// appends to the same list, so calling it twice yields duplicate plugin instances.
        /// </summary>
        public IPluginHost LoadPlugins()
        {
            _logger.LogInformation("Loading plugins...");

            var loaders = GetPluginLoaders();

            // Initialization runs only when at least one loader exists; with none, the token and
            // configuration are never handed out.
            if (loaders.Any())
            {
                LoadPlugins(loaders);
                InitializePlugins();
            }
            else
            {
                _logger.LogWarning("No plugins found to load.");
            }

            return this;
        }

        /// <summary>
        /// Before LoadPlugins has run, or when every plugin failed, this returns an empty sequence.
        /// </summary>
        public IEnumerable<PluginRoute> GetRoutes()
        {
            if (!_plugins.Any())
            {
                return Enumerable.Empty<PluginRoute>();
            }

            _logger.LogInformation("Getting routes from all plugins...");

            // SelectMany is lazy: plugin GetRoutes calls happen when the result is enumerated, and
            // again on every enumeration.
            return _plugins.SelectMany(GetPluginRoutes);
        }

        /// <summary>
        /// A plugin that throws or returns null contributes no routes instead of stopping the
        /// others.
        /// </summary>
        private IEnumerable<PluginRoute> GetPluginRoutes(IDhPlugin plugin)
        {
            try
            {
                return plugin.GetRoutes() ?? Enumerable.Empty<PluginRoute>();
            }
            catch(Exception e)
            {
                _logger.LogError(e, "Error getting routes from plugin '{PluginType}': {Message}", plugin.GetType(), e.Message);
                return Enumerable.Empty<PluginRoute>();
            }
        }

        /// <summary>
        /// The folder is fixed to "Plugins" under the application base directory, not the working
        /// directory.
        /// </summary>
        private List<PluginLoader> GetPluginLoaders()
        {
            var pluginsDir = Path.Combine(AppContext.BaseDirectory, "Plugins");
            _logger.LogInformation("Plugins directory: '{PluginsDir}'", pluginsDir);

            if (!Directory.Exists(pluginsDir))
            {
                _logger.LogWarning("Plugins directory does not exist.");
                return new();
            }

            // A folder without a matching DLL gives a null loader; these are filtered out so
            // LoadPlugins only sees real loaders.
            return FindPlugins(pluginsDir)
                .Select(CreatePluginLoader!)
                .Where(loader => loader != null)
                .ToList();
        }

        /// <summary>
        /// A failing or null-returning finder counts as "no plugins" rather than stopping startup.
        /// </summary>
        private IEnumerable<string> FindPlugins(string pluginsDir)
        {
            try
            {
                return _pluginFinder.SelectPluginDirectories(pluginsDir)
                    ?? Enumerable.Empty<string>();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to find plugin directories.");
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Only the text before the first '-' names the DLL. For "Sensors-1.2.0" the file must be
        /// "Milaro.Plugin.Sensors.dll" inside that folder.
        /// </summary>
        private PluginLoader? CreatePluginLoader(string pluginsFolder)
        {
            var dirName = Path.GetFileName(pluginsFolder);
            var pluginName = dirName    // expected directory format: PluginName[-x.x.x]
                .Split('-')             // Get plugin name...
                .FirstOrDefault();      // ... and ignore the version number

            // Split always gives at least one element, so this catches a name that starts with
            // '-', where the first part is empty.
            if (string.IsNullOrEmpty(pluginName))
            {
                _logger.LogWarning("Invalid plugin directory name '{DirName}'.", dirName);
                return null;
            }

            var pluginDllPath = Path.Combine(
                pluginsFolder,
                $"Milaro.Plugin.{pluginName}.dll");

            if (!File.Exists(pluginDllPath))
            {
                _logger.LogWarning(
                    "Plugin DLL '{PluginDll}' not found. This violates the plugin naming convention ('Milaro.Plugin.[PluginName].dll').",
                    pluginDllPath);

                return null;
            }

            _logger.LogInformation("Found plugin '{PluginDll}'.", pluginDllPath);

            // These types are shared with the host so that the host's IDhPlugin, ILoggerFactory
            // and ITimeLimitedDataProtector are the same types the plugin sees; otherwise the
            // IDhPlugin checks and casts below would fail across load contexts.
            return PluginLoader.CreateFromAssemblyFile(
                assemblyFile: pluginDllPath,
                sharedTypes: new[] { typeof(IDhPlugin), typeof(ILoggerFactory), typeof(ITimeLimitedDataProtector) });
        }

        /// <summary>
        /// One faulty assembly is logged and skipped; the remaining loaders still run.
        /// </summary>
        private void LoadPlugins(IEnumerable<PluginLoader> loaders)
        {
            foreach (var loader in loaders)
            {
                try
                {
                    var assembly = loader.LoadDefaultAssembly();
                    // GetTypes can throw when some types cannot be loaded; the catch below then
                    // skips the whole assembly.
                    var pluginTypes = assembly
                        .GetTypes()
                        .Where(t => typeof(IDhPlugin).IsAssignableFrom(t) && !t.IsAbstract)
                        .ToList();

                    if (!pluginTypes.Any())
                    {
                        _logger.LogWarning("No valid plugin found in assembly '{Location}' ({FullName})", assembly.Location, assembly.FullName);
                    }

                    pluginTypes.ForEach(LoadPlugin);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error loading plugin assembly: {Message}", e.Message);
                }
            }
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor; a type without one
        /// throws, and the outer catch drops the rest of that assembly.
        /// </summary>
        private void LoadPlugin(Type pluginType)
        {
            _logger.LogInformation("Loading plugin '{PluginType}'...", pluginType);

            if(Activator.CreateInstance(pluginType) is IDhPlugin plugin)
            {
                _plugins.Add(plugin);
                _logger.LogInformation("Plugin '{PluginType}' loaded.", pluginType);
                return;
            }

            _logger.LogWarning("Failed to create instance of plugin '{PluginType}'", pluginType);
        }

        private void InitializePlugins()
        {
            _logger.LogInformation("{PluginCount} plugin(s) loaded. Initializing...", _plugins.Count);

            // All plugins receive one shared context: the configuration as a JSON string and the
            // token container set to the current token.
            var context = new PluginInitializationContext(
                _loggerFactory,
                JsonSerializer.Serialize(_configuration),
                _coreServiceInvoker,
                _dynamicHostedServiceManager,
                _tokenContainer.WithToken(_configuration.CurrentToken)
            );

            // ToList forces every Initialize call to run once, before any removal changes the list
            // being enumerated.
            var failedPlugins = _plugins
                .Where(plugin => !InitializePlugin(plugin, context)).ToList();

            // Remove all plugins that failed to initialize.
            _plugins.RemoveAll(plugin => failedPlugins.Contains(plugin));

            _logger.LogInformation("{PluginCount} plugin(s) successfully initialized.", _plugins.Count);
        }

        /// <summary>
        /// Any exception from Initialize marks the plugin as failed instead of stopping the others.
        /// </summary>
        private bool InitializePlugin(IDhPlugin plugin, PluginInitializationContext context)
        {
            try
            {
                plugin.Initialize(context);
                _logger.LogInformation("Plugin '{PluginType}' initialized.", plugin.GetType());
                return true;
            } 
            catch(Exception e)
            {
                _logger.LogError(e, "Error initializing plugin '{PluginType}': {Message}", plugin.GetType(), e.Message);
                return false;
            }
        }
    }
}
