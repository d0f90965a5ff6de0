/*
 * Imports from a path; fileMaxNumber is nullable, so callers may pass null for it.
 */
using Milaro.Core.Contracts;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Functionalities.Api.Operations;

public interface IFileImportClient
{
    public Either<FileManagementError, IFileManagementResult> DoImport(string filePath, string fileInfo, int? fileMaxNumber);
}
