/*
 * Error that carries a single message string for file operations.
 */
namespace Milaro.Core.Models;

public class FileManagementError
{
    public string Message { get; set; }
}
