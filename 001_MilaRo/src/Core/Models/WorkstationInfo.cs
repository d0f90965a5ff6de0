/*
 * Describes a client workstation by version and tenancy; Type is a fixed computed string, so
 * record equality ignores it.
 */
namespace Milaro.Core.Models;

public record WorkstationInfo(string Version, TenancyInfo TenancyInfo)
{
    public string Type => "MilaRoClient";
}
