/*
 * GET api/Test always answers with the string "true", as a minimal reachability check.
 */
using Microsoft.AspNetCore.Mvc;

namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiController)]
public class TestController : ControllerBase
{
    [HttpGet]
    public Task<string> GetAsync()
    {
        return Task.FromResult("true");
    }
}
