/*
 * Plain settable properties; DhFunctionDto comes from the Forward namespace imported above, and
 * DeviceNames holds DhDeviceNameDto items.
 */
using MilaRo.Core.Communication.Dto.Forward;

namespace MilaRo.Core.Communication.Dto;

public class DhOperationDto : IDhOperationDto
{
    public DhFunctionDto Function { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public bool Active { get; set; }
    public DhDeviceNameDto[] DeviceNames { get; set; }
    public string[] Errors { get; set; }
}
