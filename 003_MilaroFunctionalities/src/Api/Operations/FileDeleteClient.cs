/*
 * Deletes one named file from a directory and reports the outcome as a status string rather than
 * as an exception. DoDelete checks the directory first, then the combined file path. A missing
 * directory or file becomes a status on the success side of the Either, and only a thrown
 * exception becomes the error side.
 */
using Milaro.Core.Contracts;
using Milaro.Core.Model;
using Milaro.Core.Models;
using LanguageExt;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Api.Operations;

public class FileDeleteClient : IFileDeleteClient
{
    private readonly ILogger<FileDeleteClient> _logger;

    public FileDeleteClient(ILogger<FileDeleteClient> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// The DeleteFileResult and the FileManagementError are both returned directly, converted
    /// implicitly into the right and left sides of the Either.
    /// </summary>
    public Either<FileManagementError, IFileManagementResult> DoDelete(string filePath, string fileInfo)
    {
        try
        {
            var fileManagementResult = new DeleteFileResult();
            var phisicalPath = new DirectoryInfo(filePath);
            // A missing directory gives PathNotFound without looking for the file at all.
            if (!phisicalPath.Exists)
            {
                _logger.LogWarning($"FILE_MANAGEMENT-Path {filePath} not exists");
                fileManagementResult.Status = FileStatusEnum.PathNotFound.ToString();
            }
            else
            {
                // Path.Combine joins the directory and the file name. For example, a directory
                // "data" and a file "a.txt" become "data" plus separator plus "a.txt".
                var fullPath = Path.Combine(filePath, fileInfo);
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    fileManagementResult.Status = FileStatusEnum.Successful.ToString();
                }
                else
                {
                    fileManagementResult.Status = FileStatusEnum.FileNotFound.ToString();
                }
            }

            // This line is logged on every path that does not throw, including the two not-found
            // outcomes.
            _logger.LogInformation($"FILE_MANAGEMENT-Deletion finished for {fileInfo} from {filePath}");
            return fileManagementResult;
        }
        catch (Exception e)
        {
            // Any exception, such as from a null argument or a file the process cannot delete,
            // becomes the error value carrying the same text as the log line.
            _logger.LogError($"FILE_MANAGEMENT-Exception on deleting {fileInfo} from {filePath} {e.Message}");
            return new FileManagementError
            {
                Message = $"FILE_MANAGEMENT-Exception on deleting {fileInfo} from {filePath} {e.Message}"
            };
        }
    }
}
