/*
 * Writes a file's bytes into an existing directory and reports the outcome as a LanguageExt
 * Either. A missing directory, an empty name or any thrown exception gives a FileManagementError
 * on the left. A completed write gives an ExportFileResult with OK status on the right. Both
 * checks run before the write, so rejected input leaves the disk untouched.
 */
using System;
using System.IO;
using Milaro.Core.Contracts;
using Milaro.Core.Model;
using Milaro.Core.Models;
using LanguageExt;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities;

public class FileExportClient : IFileExportClient
{
    private readonly ILogger<FileExportClient> _logger;

    public FileExportClient(ILogger<FileExportClient> logger)
    {
        _logger = logger;
    }

    /// <summary>
    ///     export file to path
    /// </summary>
    public Either<FileManagementError, IFileManagementResult> DoExport(string filePath, FileDescription file)
    {
        try
        {
            var directoryInfo = new DirectoryInfo(filePath);
            // Exists is also false when the path names a file rather than a directory, so that
            // case is rejected too.
            if (!directoryInfo.Exists)
            {
                _logger.LogInformation($"FILE_MANAGEMENT-Path {filePath} not exists");
                return new FileManagementError { Message = $"Path {filePath} not exists" };
            }

            if (string.IsNullOrEmpty(file.Name))
            {
                _logger.LogInformation($"FILE_MANAGEMENT-Cannot save file to {filePath} with empty name");
                return new FileManagementError
                    { Message = $"FILE_MANAGEMENT-Cannot save file to {filePath} with empty name" };
            }

            // An empty Binary is only logged, and the write still creates a zero-length file.
            if (file.Binary.Length == 0)
                _logger.LogInformation($"FILE_MANAGEMENT-Saving {file.Name} to {filePath} but is empty");

            var result = new ExportFileResult();

            // WriteAllBytes replaces any existing file with the same name.
            File.WriteAllBytes(Path.Combine(filePath, file.Name), file.Binary);

            // Status is set only after the write returns, so OK means the bytes were written.
            result.Status = FileStatusEnum.OK.ToString();

            _logger.LogInformation($"FILE_MANAGEMENT-Export finished for {file.Name} to {filePath}");

            return result;
        }
        catch (Exception ex)
        {
            // Exceptions such as a denied write come back as a Left rather than propagating.
            _logger.LogError($"FILE_MANAGEMENT-Exception on saving {file.Name} to {filePath} {ex.Message}");

            return new FileManagementError
                { Message = $"FILE_MANAGEMENT-Exception on saving {file.Name} to {filePath} {ex.Message}" };
        }
    }
}
