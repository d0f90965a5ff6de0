/*
 * POST api/Shutdown returns the shutdown service's task, so the request completes only when
 * ShutdownAsync does.
 */
using Microsoft.AspNetCore.Mvc;
using Milaro.Functionalities.Services;

namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiController)]
public class ShutdownController: ControllerBase
{
    private readonly IShutdownService _service;
    public ShutdownController(IShutdownService service)
    {
        _service = service;
    }

    [HttpPost]
    public Task PostAsync()
    {
            return _service.ShutdownAsync();
    }
}
