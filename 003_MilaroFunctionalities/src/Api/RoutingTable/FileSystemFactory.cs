/*
 * Logs the start of each file import, export or deletion, then forwards the call unchanged to the
 * matching injected client and returns that client's Either result as is.
 */
using Milaro.Core.Contracts;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Operations;
using LanguageExt;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Api.RoutingTable;

public class FileSystemFactory : IFileSystemFactory
{
    private readonly ILogger<FileSystemFactory> _logger;
    private readonly IFileImportClient _fileImportClient;
    private readonly IFileExportClient _fileExportClient;
    private readonly IFileDeleteClient _fileDeleteClient;

    public FileSystemFactory(
        ILogger<FileSystemFactory> logger,
        IFileImportClient fileImportClient,
        IFileExportClient fileExportClient, 
        IFileDeleteClient fileDeleteClient)
    {
        _logger = logger;
        _fileImportClient = fileImportClient;
        _fileExportClient = fileExportClient;
        _fileDeleteClient = fileDeleteClient;
    }

    /// <summary>
    /// fileMaxNumber is nullable and passed through without checks; the import client decides what
    /// null means.
    /// </summary>
    public Either<FileManagementError, IFileManagementResult> Import(string filePath, string fileInfo,
        int? fileMaxNumber)
    {
        _logger.LogInformation("FILE_MANAGEMENT-Import started of " + fileInfo + " from " + filePath);
        return _fileImportClient.DoImport(filePath, fileInfo, fileMaxNumber);
    }

    public Either<FileManagementError, IFileManagementResult> Export(string filePath, FileDescription file)
    {
        // file.Name is read for the log line before the export client is called.
        _logger.LogInformation("FILE_MANAGEMENT-Export started of " + file.Name + " to " + filePath);
        return _fileExportClient.DoExport(filePath, file);
    }
    
    public Either<FileManagementError, IFileManagementResult> Delete(string filePath, string file)
    {
        _logger.LogInformation("FILE_MANAGEMENT-Deletion started of " + file + " to " + filePath);
        return _fileDeleteClient.DoDelete(filePath, file);
    }
}
