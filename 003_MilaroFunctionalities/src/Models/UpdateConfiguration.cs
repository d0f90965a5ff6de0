/*
 * Holds update settings that default to an empty URL, auto-update off and a base path under
 * c:\stella, while InstallUpdateAgentOnStartup stays false. ToString lists all four as name: value
 * pairs.
 */
namespace Milaro.Functionalities.Models;

public class UpdateConfiguration
{
    public UpdateConfiguration()
    {
        Url = string.Empty;
        AutoUpdateEnabled = false;
        StellaBasePath = "c:\\stella";
    }

    public string Url { get; set; }
    public bool AutoUpdateEnabled { get; set; }
    public string StellaBasePath { get; set; }
    public bool InstallUpdateAgentOnStartup { get; set; }

    public override string ToString()
    {
        return
            $"{nameof(Url)}: {Url}, {nameof(AutoUpdateEnabled)}: {AutoUpdateEnabled}, {nameof(StellaBasePath)}: {StellaBasePath}, {nameof(InstallUpdateAgentOnStartup)}: {InstallUpdateAgentOnStartup}";
    }
}
