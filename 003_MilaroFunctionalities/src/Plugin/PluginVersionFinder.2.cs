namespace Milaro.Functionalities.Plugin
{
    /// <summary>
    /// Selects the plugin directories to load. If there are multiple
    /// directories of the same plugin with different versions attached,
    /// only the plugin folder with the latest version will be selected.
    /// Example folder format: '[PluginName]-[x.x.x]'.
    /// </summary>
    public class PluginVersionFinder : IPluginFinder
    {
        /// <summary>
        /// Folders are grouped by the part before the first '-'. Only "Name-version" folders whose
        /// version parses take part in the comparison; for "Sensors-1.2.0" and "Sensors-1.10.0",
        /// 1.10.0 wins because Version compares numerically.
        /// </summary>
        public IEnumerable<string> SelectPluginDirectories(string pluginsDir)
        {
            var selectedPlugins = new Dictionary<string, string>();

            foreach (var directory in Directory.GetDirectories(pluginsDir))
            {
                var dirName = Path.GetFileName(directory);
                var dirNameSplit = dirName.Split('-');
                var pluginName = dirNameSplit[0];

                // A folder whose name starts with '-' has no plugin name and is ignored.
                if (string.IsNullOrWhiteSpace(pluginName))
                {
                    continue;
                }

                if (dirNameSplit.Length > 1)
                {
                    // A folder with a version that fails to parse, such as "Sensors-beta", is
                    // skipped.
                    if (Version.TryParse(dirNameSplit[1], out var ver))
                    {
                        if (!selectedPlugins.TryGetValue(pluginName, out var selectedPlugin))
                        {
                            // This plugin has not been found yet. Select it.
                            selectedPlugins[pluginName] = directory;
                        }
                        else
                        {
                            var selectedPluginDir = Path.GetFileName(selectedPlugin);
                            var selectedPluginVersionStr = selectedPluginDir.Split('-').ElementAtOrDefault(1);

                            // When the stored folder has no version that parses, it is kept and
                            // the versioned one is dropped.
                            if (Version.TryParse(selectedPluginVersionStr, out var selectedPluginVersion) && ver > selectedPluginVersion)
                            {
                                // A higher version was found. Select it.
                                selectedPlugins[pluginName] = directory;
                            }
                        }
                    }
                }
                else
                {
                    // A folder without '-' is keyed by its full name, which equals the plugin
                    // name, so it shares a slot with versioned folders of that plugin; whichever
                    // comes later in directory order can replace it.
                    selectedPlugins[dirName] = directory;
                }
            }

            // Only one folder per name is returned; order follows the dictionary, not version or
            // name.
            return selectedPlugins.Values;
        }
    }
}
