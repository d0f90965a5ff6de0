/*
 * Update result that carries only a status string.
 */
using Milaro.Core.Contracts;

namespace Milaro.Core.Models;

public class DhcStartUpdateResult : IDhcUpdateResult
{
    public string Status { get; set; }
}
