using Milaro.EReg.Helpers;
using Milaro.EReg.Models;
using EReg.Client;
using LanguageExt;

namespace Milaro.EReg.Services;

/// <summary>
/// The fiscal printers the eReg server knows, as the names InitPrinter takes.
/// </summary>
public class PrintersList
{
    private readonly WGClient _wgClient;
    private readonly ConfigurationModels.ERegConfiguration _configuration;

    public PrintersList(ERegClient client)
    {
        _wgClient = client.WgClient;
        _configuration = client.Configuration;
    }

    public Either<EregError, List<PrinterName>> List()
    {
        // The server answers with the names separated by ';'.
        var printers = string.Empty;

        return _wgClient.getFPrintersList(ref printers)
            .ToEither(new EregError($"There was an error with {_configuration.Server} while trying to list the fiscal printers"), printers)
            .Map(names => names.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(name => new PrinterName(name)).ToList());
    }
}
