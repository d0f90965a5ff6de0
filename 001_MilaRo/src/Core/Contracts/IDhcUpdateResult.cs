/*
 * Update result contract that carries only a settable status string.
 */
namespace Milaro.Core.Contracts;

public interface IDhcUpdateResult
{
    string Status { get; set; }
}
