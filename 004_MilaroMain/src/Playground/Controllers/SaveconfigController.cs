/*
 * POST api/Saveconfig takes a JSON body with a Filename and writes the current in-memory client
 * configuration to that file through SaveAsJsonAsync.
 */
using Microsoft.AspNetCore.Mvc;
using Milaro.Functionalities.Models;

namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiController)]
public class SaveconfigController: ControllerBase
{
    private readonly MilaRoClientConfig _config;
    public SaveconfigController(MilaRoClientConfig config)
    {
        _config = config;
    }

    [HttpPost]
    public Task PostAsync([FromBody] SaveDto save)
    {
        return _config.SaveAsJsonAsync(save.Filename);
    }
}

public record struct SaveDto(string Filename);
