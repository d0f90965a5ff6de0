/*
 * Names a workstation to test by tenant, workstation id, TI id and connector-side name.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiTestWorkstationDto
{
    public string TenantId { get; set; }

    public string WorkstationId { get; set; }

    public string TiWorkstationId { get; set; }

    public string TiWorkstationNameConnector { get; set; }
}
