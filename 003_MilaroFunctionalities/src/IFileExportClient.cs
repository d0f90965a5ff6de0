using Milaro.Core.Contracts;
using Milaro.Core.Model;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Functionalities;

/// <summary>
/// Declared in Milaro.Functionalities, so callers import that namespace, not Api.Operations.
/// </summary>
public interface IFileExportClient
{
    public Either<FileManagementError, IFileManagementResult> DoExport(string filePath, FileDescription file);
}
