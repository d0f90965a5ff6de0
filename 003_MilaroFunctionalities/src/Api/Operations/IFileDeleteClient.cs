/*
 * Deletes a file, returning either a FileManagementError or an IFileManagementResult.
 */
using Milaro.Core.Contracts;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Functionalities.Api.Operations;

public interface IFileDeleteClient
{
    public Either<FileManagementError, IFileManagementResult> DoDelete(string filePath, string fileInfo);
}
