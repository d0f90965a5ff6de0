/*
 * Exception built on DhException that also carries a FileManagementError, exposed as Error, beside
 * the message.
 */
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Models;

namespace Milaro.Functionalities.Exceptions;

public class FileManagementException : DhException
{
    public FileManagementError Error { get; }

    public FileManagementException(string message, FileManagementError error) : base(message)
    {
        Error = error;
    }
}
