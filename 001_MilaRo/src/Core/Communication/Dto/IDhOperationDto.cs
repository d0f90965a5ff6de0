/*
 * Shape of an operation DTO: a function, a description, a category, an active flag, device names
 * and error strings, all of them settable.
 */
using MilaRo.Core.Communication.Dto.Forward;

namespace MilaRo.Core.Communication.Dto;

public interface IDhOperationDto {
    DhFunctionDto Function { get; set; }
    string Description { get; set; }
    string Category { get; set; }
    bool Active { get; set; }
    DhDeviceNameDto[] DeviceNames { get; set; }
    string[] Errors { get; set; }
}
