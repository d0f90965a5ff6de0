/*
 * Visitor that turns route descriptions into operation DTOs for a describe reply. Adapt hands a
 * fresh instance to RouteDescriptions.List, which calls the Use overloads; each call appends one
 * DTO, so the list order follows the call order. All three overloads copy the description,
 * category name, active flag and the route key's domain, type and name. The error variant adds the
 * error message, and the device-names variant adds one entry per device name.
 */
using System.Collections.Generic;
using System.Linq;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Dto.Forward;
using Milaro.Core.Model;
using Milaro.Core.Models;


namespace MilaRo.Core.Communication;

using global::MilaRo.Core.Communication.Dto.Forward;

public class DhOperationDtoAdapter : IRouteDescriptionConsumer
{
    /// <summary>
    /// Starts empty and is only appended to; Adapt returns this same list rather than a copy.
    /// </summary>
    public List<IDhOperationDto> Dtos { get; private set; }

    public DhOperationDtoAdapter()
    {
        Dtos = new List<IDhOperationDto>();
    }

    public void Use(SimpleRouteDescription routeDescription)
    {
        Dtos.Add(new DhOperationDto
        {
            Description = routeDescription.Description,
            Category = routeDescription.Category.ToString(),
            Function = new DhFunctionDto
            {
                Domain = routeDescription.Key.Domain,
                Type = routeDescription.Key.Type,
                Name = routeDescription.Key.Name
            },
            Active = routeDescription.Active,
        });
    }


    public void Use(DeviceNamesDescriptionError routeDescription)
    {

        Dtos.Add(new DhOperationDtoWithError
        {
            Description = routeDescription.Description,
            Category = routeDescription.Category.ToString(),
            Function = new DhFunctionDto
            {
                Domain = routeDescription.Key.Domain,
                Type = routeDescription.Key.Type,
                Name = routeDescription.Key.Name
            },
            Active = routeDescription.Active,
            Errors = new [] { routeDescription.Error.Message }
        });
    }

    public void Use(DeviceNamesRouteDescription routeDescription)
    {
        Dtos.Add(new DhOperationDtoWithDeviceNames
        {
            Description = routeDescription.Description,
            Category = routeDescription.Category.ToString(),
            Function = new DhFunctionDto()
            {
                Domain = routeDescription.Key.Domain,
                Type = routeDescription.Key.Type,
                Name = routeDescription.Key.Name
            },
            Active = routeDescription.Active,
            DeviceNames = routeDescription.DeviceNames.Select(deviceName => new DhDeviceNameDto()
            {
                Id = deviceName.Name,
                Name = deviceName.Name,
            }).ToArray()
        });
    }

    public static List<IDhOperationDto> Adapt(RouteDescriptions routeDescriptions)
    {
        // A new instance for each call keeps DTOs from piling up across describe requests.
        var visitor = new DhOperationDtoAdapter();
        routeDescriptions.List(visitor);
        return visitor.Dtos;
    }
}
