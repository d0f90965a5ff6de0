namespace Milaro.Functionalities.Models;

/// <summary>
/// Root object holding the milaro client settings.
/// </summary>
public class ClientConfig
{
    public MilaRoClientConfig MilaRoClientConfig { get; set; }
}
