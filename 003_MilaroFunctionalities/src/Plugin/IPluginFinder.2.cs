namespace Milaro.Functionalities.Plugin
{
    /// <summary>
    /// Chooses which plugin folders under the given directory are loaded.
    /// </summary>
    public interface IPluginFinder
    {
        /// <summary>
        /// Returns full folder paths, not names.
        /// </summary>
        IEnumerable<string> SelectPluginDirectories(string pluginsDir);
    }
}
