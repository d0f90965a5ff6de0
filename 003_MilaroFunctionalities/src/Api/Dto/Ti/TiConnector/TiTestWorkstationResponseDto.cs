/*
 * Result of a workstation test: it echoes the tenant and workstation ids, gives a pass or fail
 * status and lists card terminals.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiTestWorkstationResponseDto
{
    public string TenantId { get; set; }

    public string WorkstationId { get; set; }

    public string TiWorkstationId { get; set; }

    public bool Status { get; set; }

    public List<CardTerminal> CardTerminals { get; set; }

    /// <summary>
    /// Each terminal entry holds its connector id and a Local flag.
    /// </summary>
    public class CardTerminal
    {
        public string IdConnector { get; set; }

        public bool Local { get; set; }
    }
}
