/*
 * Groups import, export and delete in one contract whose signatures match IFileImportClient,
 * IFileExportClient and IFileDeleteClient, each returning an Either with FileManagementError on
 * the left.
 */
using Milaro.Core.Contracts;
using Milaro.Core.Model;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Functionalities.Api.RoutingTable;

public interface IFileSystemFactory
{
    public Either<FileManagementError, IFileManagementResult> Import(string filePath, string fileInfo, int? fileMaxNumber);

    public Either<FileManagementError, IFileManagementResult> Export(string filePath, FileDescription file);

    public Either<FileManagementError, IFileManagementResult> Delete(string filePath, string file);
}
