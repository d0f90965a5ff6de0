/*
 * Route templates shared by the API controllers; for example, HealthController resolves to
 * api/Health.
 */
namespace Milaro.Main.Playground.Controllers;

public class ApiConstants
{
    public const string Api = "api";
    public const string Wingesfar = "wingesfar";
    public const string ApiController = Api + "/[controller]";
    public const string ApiWingesfarController = Api + "/" + Wingesfar + "/[controller]";
}
