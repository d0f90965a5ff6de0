/*
 * MVC page that renders the Index view with the client configuration as its model. The default
 * route leads here.
 */
using Microsoft.AspNetCore.Mvc;
using Milaro.Functionalities.Models;

namespace Milaro.Main.Playground.Controllers.Mvc;

[Controller]
public class PlaygroundController : Controller
{
    private readonly MilaRoClientConfig _cfg;
    
    public PlaygroundController(MilaRoClientConfig cfg)
    {
        _cfg = cfg;
    }
    
    public IActionResult Index()
    {
        return View(_cfg);
    }
}
