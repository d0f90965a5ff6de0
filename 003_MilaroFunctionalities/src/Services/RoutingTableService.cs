/*
 * Builds, on first use, a table that maps message keys to handlers for fiscal printing, file
 * import, export and delete, smart card reading, client updates, graceful shutdown and a Wingesfar
 * export call, and adds the TI routes through RegisterTiRoutes. The constructor only stores the
 * injected collaborators and wraps BuildRoutingTable in a Lazy, so the table is built when
 * RoutingTable.Value is first read. File handlers log the request, call the file-system factory
 * and pass its Either result to RunOperation, which turns success into a response DTO and failure
 * into a thrown FileManagementException. The shutdown handler first puts any staged batch and
 * manifest files in place in the parent folder and then asks the shutdown service to stop.
 */
using MilaRo.Core.Communication;
using Milaro.Core.Contracts;
using Milaro.Core.Helpers;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Core.Update;
using Milaro.Functionalities.Api;
using Milaro.Functionalities.Api.Dto;
using Milaro.Functionalities.Api.Operations;
using Milaro.Functionalities.Api.RoutingTable;
using Milaro.Functionalities.Api.Wingesfar;
using Milaro.Functionalities.Contracts;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti;
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector;
using LanguageExt;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Threading;

namespace Milaro.Functionalities.Services;

public class RoutingTableService
{
    /// <summary>
    /// Route keys for the five fiscal printer handlers; BuildRoutingTable pairs each key with
    /// exactly one DTO type and one Print overload.
    /// </summary>
    public const string PrintFiscalReceiptKey = "fiscalReceiptPrinters.onSuccess.printFiscalReceipt";
    public const string PrintStornoReceiptKey = "fiscalReceiptPrinters.onSuccess.printStornoReceipt";
    public const string PrintPickUpReceiptKey = "fiscalReceiptPrinters.onSuccess.printPickUpReceipt";
    public const string PrintNonFiscalReceiptKey = "fiscalReceiptPrinters.onSuccess.printNonFiscalReceipt";
    public const string PrintCouponKey = "fiscalReceiptPrinters.onSuccess.printCoupon";

    /// <summary>
    /// Route keys for the file-system handlers, which are served by ImportFile, ExportFile and
    /// DeleteFile below.
    /// </summary>
    public const string ImportKey = "fileSystem.onSuccess.readFromPath";
    public const string ExportKey = "fileSystem.onSuccess.saveToPath";
    public const string DeleteKey = "fileSystem.onSuccess.deleteFromPath";

    public const string SmartCardReaderKey = "smartCardReader.onSuccess.readTSCard";

    /// <summary>
    /// Keys for the update, v2 update, shutdown and Wingesfar export routes, all of which are
    /// registered with RouteAction.
    /// </summary>
    public const string StartUpdateKey = "milaroclient.onSuccess.downloadAndStartNewVersionOfdhc";
    public const string UpdateToV2Key = "milaroclient.onSuccess.updateToV2";
    public const string StopDhcKey = "milaroclient.onSuccess.gracefullyShutdown";
    public const string ExportWgKey = "wingesfar.onSuccess.export";
    private readonly ILogger<RoutingTableService> _logger;
    private readonly IFiscalReceiptPrinter _fiscalReceiptPrinter;
    private readonly IFileSystemFactory _fileSystemFactory;
    private readonly ITSCardReader _tsCardReader;
    private readonly IDhcUpdater _dhcUpdater;
    private readonly IUpdaterV2 _updaterV2;
    private readonly IShutdownService _shutdownService;
    private readonly IWingesfarCaller _wingesfarCaller;
    /// <summary>
    /// The TI service, configuration, publish service and client config are used only when
    /// RegisterTiRoutes adds the TI routes to the table.
    /// </summary>
    private readonly ITiService _tiService;
    private readonly IConfiguration _configuration;
    private readonly PublishCommandService<IDhMessage> _publishCommandService;
    private readonly MilaRoClientConfig _dhcConfig;

    public RoutingTableService(ILogger<RoutingTableService> logger, IFiscalReceiptPrinter fiscalReceiptPrinter,
        IFileSystemFactory fileSystemFactory, ITSCardReader tSCardReader, IDhcUpdater dhcUpdater,
        IUpdaterV2 updaterV2, IShutdownService shutdownService, IWingesfarCaller wingesfarCaller, 
        ITiService tiService, IConfiguration configuration, 
        PublishCommandService<IDhMessage> publishCommandService, MilaRoClientConfig dhcConfig)
    {
        _logger = logger;
        _fiscalReceiptPrinter = fiscalReceiptPrinter;
        _fileSystemFactory = fileSystemFactory;
        _tsCardReader = tSCardReader;
        _dhcUpdater = dhcUpdater;
        _updaterV2 = updaterV2;
        _shutdownService = shutdownService;
        _wingesfarCaller = wingesfarCaller;
        _tiService = tiService;
        _configuration = configuration;
        _publishCommandService = publishCommandService;
        _dhcConfig = dhcConfig;
        // Lazy<T> built from a factory alone runs in thread-safe mode, so BuildRoutingTable runs
        // at most once even when several threads read Value at the same moment. If it throws, that
        // exception is cached and rethrown on every later read.
        RoutingTable = new Lazy<RoutingTable>(BuildRoutingTable);
    }

    public Lazy<RoutingTable> RoutingTable { get; }

    /// <summary>
    /// The table is built as one fluent chain, and the final Table call returns the finished table.
    /// The printer and smart card routes also get a callback that fills their description from the
    /// device's own Describe method.
    /// </summary>
    private RoutingTable BuildRoutingTable()
    {
        // The longRunning route receives a long and casts it to int before sleeping; for example,
        // 1500 reaches BlockForTheGivenTime as 1500 ms.
        return new RoutingTable()
            .Route<string, string>("milaro.client.onSuccess.logstring", str => LogString(str))
                .DescribeRoute("It logs the received value on the console and answers back ok.") 
            .RouteAction<string>("milaro.client.onSuccess.broadcast", LogBroadcastedString)
                .DescribeRoute("It logs the received value on the console and doesn't answer anything.")
            .BlockingRoute<long, string>("milaro.client.onSuccess.longRunning", time => BlockForTheGivenTime((int)time))
                .DescribeRoute("It it blocks the thread for the given period of time.")
            .BlockingRoute(PrintFiscalReceiptKey,
                (PrintFiscalReceiptDto printReceiptDto) => _fiscalReceiptPrinter.Print(printReceiptDto))
                .DescribeRoute("It prints a fiscal receipt using a fiscal printer", RouteCategoryEnum.FiscalReceiptPrinter,
                description => _fiscalReceiptPrinter.Describe(description)) 
            .BlockingRoute(PrintStornoReceiptKey,
                (PrintStornoReceiptDto printStornoReceiptDto) => _fiscalReceiptPrinter.Print(printStornoReceiptDto))
                .DescribeRoute("It prints a storno receipt using a fiscal printer", RouteCategoryEnum.FiscalReceiptPrinter,
                description => _fiscalReceiptPrinter.Describe(description)) 
            .BlockingRoute(PrintPickUpReceiptKey,
                (PrintPickUpReceiptDto printPickUpReceiptDto) => _fiscalReceiptPrinter.Print(printPickUpReceiptDto))
                .DescribeRoute("It prints a pick up receipt using a fiscal printer", RouteCategoryEnum.FiscalReceiptPrinter,
                description => _fiscalReceiptPrinter.Describe(description)) 
            .BlockingRoute(PrintNonFiscalReceiptKey,
                (PrintNonFiscalReceiptDto printNonFiscalReceiptDto) => _fiscalReceiptPrinter.Print(printNonFiscalReceiptDto))
                .DescribeRoute("It prints a non fiscal receipt using a fiscal printer", RouteCategoryEnum.FiscalReceiptPrinter,
                description => _fiscalReceiptPrinter.Describe(description))
            .BlockingRoute(PrintCouponKey,
                (PrintCouponDto printCouponDto) => _fiscalReceiptPrinter.Print(printCouponDto))
                .DescribeRoute("It prints a coupon using a fiscal printer", RouteCategoryEnum.FiscalReceiptPrinter,
                description => _fiscalReceiptPrinter.Describe(description))
            .Route(ImportKey, (ImportFileDto importFileDto) => ImportFile(importFileDto))
                .DescribeRoute("It reads single or multiple files given the path and rules for identify the file [name|type[txt|xml|json]]", RouteCategoryEnum.FileSystem)
            .Route(ExportKey, (ExportFileDto exportFileDto) => ExportFile(exportFileDto))
                .DescribeRoute("It creates a file given the path, name and content", RouteCategoryEnum.FileSystem)
            .Route(DeleteKey, (DeleteFileDto deleteFileDto) => DeleteFile(deleteFileDto))
                .DescribeRoute("It deletes single or multiple files given the path and rules for identify the file [name|type[txt|xml|json]]", RouteCategoryEnum.FileSystem)
            .Route(SmartCardReaderKey, (TSCardDto tsCardDto) => _tsCardReader.ReadCard())
                .DescribeRoute("Read TS card PIN with a SmartCard Reader", RouteCategoryEnum.SmartCardReader, 
                    description => _tsCardReader.Describe(description))   
            .RouteAction(StartUpdateKey, (UpdateDto updateDto) => StartUpdate(updateDto))
                .DescribeRoute("It downloads and run the new version of Milaro client")
            .RouteAction(UpdateToV2Key, (V2UpdateRequestDto requestDto) => StartUpdateToV2(requestDto))
                .DescribeRoute("Downloads v2 packages and updates DHC v1 to v2")
            .RouteAction(StopDhcKey, (string empty) => StopDhc(empty))
                .DescribeRoute("It downloads and run the new version of Milaro client")
            .RouteAction(ExportWgKey, (WingesfarDto exportWgDto) => _wingesfarCaller.CallWingesfar(exportWgDto))
                .DescribeRoute("It manage data exported by Wingesfar", RouteCategoryEnum.Wingesfar)
            .RegisterTiRoutes(_tiService, _configuration, _publishCommandService, _dhcConfig)
            .Table;
    }

    /// <summary>
    /// Logs the target, has the factory write the file described by FileDescription under Path, and
    /// lets RunOperation wrap the successful result in an ExportFiletResponseDto.
    /// </summary>
    private ExportFiletResponseDto ExportFile(ExportFileDto exportFileDto)
    {
        _logger.LogInformation($"FILE_MANAGEMENT-Received request to export {exportFileDto.FileDescription.Name} to  {exportFileDto.Path}");
        return RunOperation(
            _fileSystemFactory.Export(exportFileDto.Path, exportFileDto.FileDescription),
            (result) => new ExportFiletResponseDto() { Result = result });
    }

    /// <summary>
    /// Works like ExportFile but reads instead of writing. It also passes FileMaxNumber to the
    /// factory unchanged, along with the path and the file-matching info.
    /// </summary>
    private ImportFileResponseDto ImportFile(ImportFileDto importFileDto)
    {
        _logger.LogInformation($"FILE_MANAGEMENT-Received request to import {importFileDto.FileInfo} from  {importFileDto.Path}");
        return RunOperation(
            _fileSystemFactory.Import(importFileDto.Path, importFileDto.FileInfo, importFileDto.FileMaxNumber),
            (result) => new ImportFileResponseDto() { Result = result });
    }

    /// <summary>
    /// Works like ImportFile but deletes the matching files, and it takes no file count.
    /// </summary>
    private DeleteFileResponseDto DeleteFile(DeleteFileDto deleteFileDto)
    {
        _logger.LogInformation($"FILE_MANAGEMENT-Received request to delete {deleteFileDto.FileInfo} from  {deleteFileDto.Path}");
        return RunOperation(
            _fileSystemFactory.Delete(deleteFileDto.Path, deleteFileDto.FileInfo),
            (result) => new DeleteFileResponseDto() { Result = result });
    }

    /// <summary>
    /// Any exception from the updater is logged and then rethrown with a bare throw, which keeps
    /// the original stack trace and lets the failure reach whoever dispatched the route.
    /// </summary>
    private void StartUpdate(UpdateDto updateDto)
    {
        _logger.LogInformation($"START_UPDATE_COMMAND- Received request to download update with path {updateDto.DownloadPath}");

        try
        {
            _dhcUpdater.UpdateMilaRoClient(updateDto);
            _logger.LogInformation($"START_UPDATE_COMMAND- Finished without errors");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"START_UPDATE_COMMAND- Error: {ex.Message}");
            throw;
        }
    }

    /// <summary>
    /// The log arguments are evaluated before the try block, so a null CorePackage throws before
    /// the updater is called and without the error log. Any exception raised by UpdateToV2 itself
    /// is logged and rethrown.
    /// </summary>
    private void StartUpdateToV2(V2UpdateRequestDto requestDto)
    {
        _logger.LogInformation("UPDATE_TO_V2_COMMAND- Received request to update DHC v1 to v2, version {OldVersion} to {NewVersion}", 
            requestDto.Version, requestDto.CorePackage.Version);
        try
        {
            _updaterV2.UpdateToV2(requestDto);
            _logger.LogInformation("UPDATE_TO_V2_COMMAND- UpdateAgent notified");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "UPDATE_TO_V2_COMMAND- Error: {Message}", ex.Message);
            throw;
        }
    }

    /// <summary>
    /// The string argument is ignored. The staged files are swapped in before Shutdown is called,
    /// so they are already in place when the process stops; an exception from UpdateStartBatch
    /// skips the shutdown.
    /// </summary>
    private void StopDhc(string emptyString)
    {
        _logger.LogInformation($"GRACEFULLY_SHUTDOWN_COMMAND- Received");
        UpdateStartBatch();
        _shutdownService.Shutdown(true);
        _logger.LogInformation($"GRACEFULLY_SHUTDOWN_COMMAND- Shutting down....");
    }

    /// <summary>
    /// Both paths are relative, so "../" resolves against the process's current working directory
    /// rather than the executable's folder. The batch file is handled before the manifest, and each
    /// one is swapped independently.
    /// </summary>
    private void UpdateStartBatch()
    {
        UpdateFile("../", Constants.DhcBatchName);
        UpdateFile("../", Constants.DhcManifestName);
    }

    /// <summary>
    /// For a name n, the live file is folder/n, the staged copy is n plus NewFileExt and the backup
    /// is n plus BackupFileExt. The backup is overwritten on each swap, so only the last replaced
    /// version is kept. If a copy fails, the exception propagates and the staged file stays in
    /// place for a later attempt.
    /// </summary>
    private static void UpdateFile(string folder, string filename)
    {
        var current = Path.Combine(folder, filename);
        var newVersion = Path.Combine(folder, filename + Constants.NewFileExt);
        var backup = Path.Combine(folder, filename + Constants.BackupFileExt);

        // Without a staged update there is nothing to put in place.
        if (!File.Exists(newVersion))
            return;

        //Backup the actual batch
        if (File.Exists(current))
            File.Copy(current, backup, true);

        // Move the new batch
        File.Copy(newVersion, current, true);

        // Delete .new file
        File.Delete(newVersion);
    }
        
    /// <summary>
    /// Blocks the calling thread with Thread.Sleep and returns a text built from the same value;
    /// for example, 500 gives "500 ms has expired". A negative value other than -1 makes
    /// Thread.Sleep throw ArgumentOutOfRangeException.
    /// </summary>
    private string BlockForTheGivenTime(int time)
    {
        _logger.LogInformation($"blocking for {time} ms");
        Thread.Sleep(time);
        _logger.LogInformation($"timeout of {time} ms has expired");

        return $"{time} ms has expired";
    }

    /// <summary>
    /// Always answers "ok", whatever the input, after logging it.
    /// </summary>
    private string LogString(string str)
    {
        _logger.LogInformation($"received "+str);
        return "ok";
    }

    /// <summary>
    /// Logs the same way as LogString but returns nothing, matching the RouteAction registration
    /// for broadcasts.
    /// </summary>
    private void LogBroadcastedString(string str)
    {
        _logger.LogInformation($"received " + str);
    }

    /// <summary>
    /// Matches on the LanguageExt Either: the Right branch logs the result's status at debug level
    /// and builds the response through resultFactory. The Left branch never returns and throws a
    /// FileManagementException carrying the error's message and the error itself, so callers get
    /// either a response or an exception and never a default value.
    /// </summary>
    private T RunOperation<T>(Either<FileManagementError, IFileManagementResult> fileManagementResult, Func<IFileManagementResult, T> resultFactory)
    {
        return fileManagementResult.Right(result =>
        {
            _logger.LogDebug($"FILE_MANAGEMENT-The operation of the file was correctly done. Result is {result.Status}");
            return resultFactory(result);
        }).Left(error =>
        {
            throw new FileManagementException(error.Message, error);
        });
    }
}
