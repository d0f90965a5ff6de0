/*
 * Error that carries a single message string for update failures.
 */
namespace Milaro.Core.Models;

public class MilaRoUpdateError
{
    public string Message { get; set; }
}
