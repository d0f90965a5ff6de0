/*
 * HTTP endpoint at api/wingesfar/ExportWg that reads the whole POST body as text and passes it to
 * ExportWgService.
 */
using Microsoft.AspNetCore.Mvc;
using Milaro.Functionalities.Services.Wingesfar;

namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiWingesfarController)]
public class ExportWgController : ControllerBase
{
    private readonly ExportWgService _exportWgService;
    public ExportWgController(ExportWgService exportWgService)
    {
        _exportWgService = exportWgService;
    }

    [HttpPost]
    public async Task<StatusCodeResult> PostAsync()
    {
        using StreamReader streamReader = new(Request.Body);
        {
            string content = await streamReader.ReadToEndAsync();
            // An empty body gets 400 without calling the service. Otherwise the endpoint answers
            // 202 once Send has completed.
            if (string.IsNullOrEmpty(content)) return StatusCode(400);
            await _exportWgService.Send(content);
            return StatusCode(202);
        }
    }
}
