/*
 * GET api/Whatcanido lists the operations the client can route. Each request reads the routing
 * table's value, turns it into route descriptions and adapts those into operation DTOs for the
 * response.
 */
using Microsoft.AspNetCore.Mvc;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Model;
using Milaro.Functionalities.Services;

namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiController)]
public class WhatcanidoController : ControllerBase
{
    private readonly RoutingTableService _routingTableService;
    
    public WhatcanidoController(RoutingTableService routingTableService)
    {
        _routingTableService = routingTableService;
    }
    
    public List<IDhOperationDto> Get()
    {
        return DhOperationDtoAdapter.Adapt(global::Milaro.Core.Model.RouteDescriptions.From(_routingTableService.RoutingTable.Value));
    }
}
