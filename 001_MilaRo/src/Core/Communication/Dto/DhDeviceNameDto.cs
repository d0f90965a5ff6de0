/*
 * Plain data object with an Id string and a Name string, both settable.
 */
namespace MilaRo.Core.Communication.Dto;

public class DhDeviceNameDto
{
    public string Id { get; set; }
    public string Name { get; set; }
}
