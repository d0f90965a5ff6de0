/*
 * Answers GET api/Health with a fixed UP status, which App polls while it waits for the port.
 */
using Microsoft.AspNetCore.Mvc;

namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiController)]
public class HealthController: ControllerBase
{
    [HttpGet]
    public string Get()
    {
        return "{\"status\":\"UP\"}";
    }
}
