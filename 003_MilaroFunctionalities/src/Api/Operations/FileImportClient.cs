/*
 * Reads files from a directory and returns their names, sizes, UTC write times and full contents.
 * DoImport validates the directory and picks the files, either by a wildcard pattern or by a
 * regular expression. GetFileDescription then orders the files, caps their number and fills the
 * shared result object. Missing directories and empty listings become statuses; only exceptions
 * become the error side of the Either.
 */
using System.Text.RegularExpressions;
using Milaro.Core.Contracts;
using Milaro.Core.Model;
using Milaro.Core.Models;
using LanguageExt;
using Microsoft.Extensions.Logging;

namespace Milaro.Functionalities.Api.Operations;

public class FileImportClient : IFileImportClient
{
    private readonly ILogger<FileImportClient> _logger;

    public FileImportClient(ILogger<FileImportClient> logger)
    {
        _logger = logger;
    }

    public Either<FileManagementError, IFileManagementResult> DoImport(string filePath, string fileInfo, int? fileMaxNumber)
    {
        try
        {
            var result = new ImportFileResult();
            var directory = new DirectoryInfo(filePath);
            if (!directory.Exists)
            {
                _logger.LogWarning($"FILE_MANAGEMENT-Path {filePath} not exists");
                result.Status = FileStatusEnum.PathNotFound.ToString();
            }
            else
            {
                // A pattern enclosed in ^ and $ is treated as a regex. For example, "^a.*\.txt$"
                // lists every file and filters names afterwards, while "*.txt" goes straight to
                // GetFiles as a wildcard.
                var isRegex = fileInfo.StartsWith("^") && 
                              fileInfo.EndsWith("$");
                var files = directory.GetFiles(isRegex ? "*" : fileInfo);
                // This checks the unfiltered listing. In the regex case, a directory with files
                // where none match still reaches GetFileDescription and ends as Successful with
                // zero files.
                if (!files.Any())
                {
                    result.Status = FileStatusEnum.FileNotFound.ToString();
                }
                else
                {
                    if (isRegex)
                    {
                        // An invalid expression throws here and is reported through the catch
                        // block as an error.
                        var reg = new Regex(fileInfo);
                        GetFileDescription(result, files.Where(file => reg.IsMatch(file.Name)), fileMaxNumber);
                    }
                    else{ 
                        GetFileDescription(result, files, fileMaxNumber);
                    }
                }
            }

            _logger.LogInformation($"FILE_MANAGEMENT-Import finished for {fileInfo} from {filePath}");
            return result;
        }
        catch (Exception e)
        {
            _logger.LogError($"FILE_MANAGEMENT-Exception on getting {fileInfo} from {filePath} {e.Message}");
            return new FileManagementError
            {
                Message = $"FILE_MANAGEMENT-Exception on getting {fileInfo} from {filePath} {e.Message}"
            };
        }
    }

    /// <summary>
    /// Mutates the passed result: it sets Status to Successful first, then the file list and its
    /// count.
    /// </summary>
    private static void GetFileDescription(ImportFileResult result, IEnumerable<FileInfo> files, int? fileMaxNumber)
    {
        result.Status = FileStatusEnum.Successful.ToString();
        // Files are sorted oldest first by last write time, and a null cap takes all of them. With
        // five matching files and a cap of 2, only the two oldest are read. Each chosen file is
        // read fully into memory.
        var fileDescriptions = files.OrderBy(f => f.LastWriteTime).Take(fileMaxNumber??files.Count()).Select(file => new FileDescription
        {
            Name = file.Name,
            Size = file.Length.ToString(),
            LastWriteTime = file.LastWriteTimeUtc.ToString("o"),
            Binary = File.ReadAllBytes(file.FullName)
        }).ToList();
        // The count is taken from the materialized list, so it reflects the cap and the regex
        // filter.
        result.NumberOfFiles = fileDescriptions.Count;
        result.FilesDescription = fileDescriptions;
    }
}
