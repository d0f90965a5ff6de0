// Stand-in for the outside fiscal-printer client library EReg.Client (not the real library): only the
// members the project calls. It plays the eReg printer server too: config only checks that something
// listens at host:port (the eReg server, see stubs/ERegServer); the one simulated printer
// "SimReg1400" "prints" each receipt by appending its lines to <logDir>/<printer>.journal and
// numbers receipts in <logDir>/<printer>.counter (a new WGClient is made for every job).
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace EReg.Client;

public class WGClient
{
    private const string SimulatedPrinter = "SimReg1400";
    private const string PrintedCode = "5";

    private readonly string _logDir;
    private string _stationId;
    private string _printer;

    // The receipt being built: null when none is begun; Ended once it may be printed.
    private List<string> _lines;
    private bool _ended;
    private decimal _total;
    private decimal _paid;

    private readonly Dictionary<string, PrintedReceipt> _printed = new();
    private (string Primary, string Secondary, string Description) _lastError = ("0", "0", "");

    private record PrintedReceipt(string Number, string ZNumber, string Signature);

    public WGClient(string logDir, string logFile, string logLevel, string stationId)
    {
        _logDir = logDir;
        _stationId = stationId;
    }

    public bool config(string host, string port, string stationId)
    {
        try
        {
            using var server = new TcpClient();
            server.Connect(host, int.Parse(port));
            _stationId = stationId;
            return true;
        }
        catch (Exception e) when (e is SocketException or FormatException)
        {
            return Fail("1", $"No eReg server at {host}:{port}: {e.Message}");
        }
    }

    public bool init(string host, string port, string printerName)
    {
        if (!Known(printerName)) return false;
        _printer = printerName;
        return true;
    }

    public bool getFPrintersList(ref string printers)
    {
        printers = SimulatedPrinter;
        return true;
    }

    public bool getFPrinterStatus(string printerName, ref string status)
    {
        if (!Known(printerName)) return false;
        // 0 is idle: the simulated printer is never busy, since every print finishes in the call.
        status = "0";
        return true;
    }

    public bool getFPrinterId(string printerName, ref string id)
    {
        if (!Known(printerName)) return false;
        id = printerName;
        return true;
    }

    public bool beginNonFiscalReceipt() => Begin("NON FISCAL RECEIPT");

    public bool endNonFiscalReceipt() => End();

    public bool beginNonFiscalLine() => _lines != null && !_ended;

    public bool endNonFiscalLine() => _lines != null && !_ended;

    public bool addNonFiscalMessage(string message) => Add(message);

    public bool addBarcode(string code, string type, string p3, string p4) => Add($"[BARCODE type {type}] {code}");

    public bool addBarcodeV2(string code, string width, string height, string p4, string p5) =>
        Add($"[QRCODE {width}x{height}] {code}");

    public bool beginFiscalReceipt() => Begin("FISCAL RECEIPT");

    public bool beginStornoReceipt(string receiptNumber, string zNumber, string serialNumber, string receiptDate) =>
        Begin($"STORNO OF RECEIPT {zNumber}-{receiptNumber} OF {receiptDate} PRINTER {serialNumber}");

    public bool addFiscalItem(string description, string quantity, string unitPrice, string department)
    {
        if (!TryAmount(quantity, out var qty) || !TryAmount(unitPrice, out var price)) return false;
        _total += qty * price;
        return Add($"{description}  {Format(qty)} x {Format(price)} = {Format(qty * price)}  VAT dep. {department}");
    }

    public bool addPayment(string paymentType, string amount)
    {
        if (!TryAmount(amount, out var value)) return false;
        _paid += value;
        return Add($"PAYMENT type {paymentType}  {Format(value)}");
    }

    /// <summary>
    /// Ends a fiscal or storno receipt with its totals; the payments must cover the total.
    /// </summary>
    public bool endFiscalReceipt()
    {
        if (_lines == null || _ended) return Fail("3", "No receipt begun");
        if (_paid < _total) return Fail("4", $"Payments {Format(_paid)} do not cover the total {Format(_total)}");
        _lines.Add($"TOTAL {Format(_total)}");
        _lines.Add($"CHANGE {Format(_paid - _total)}");
        return End();
    }

    /// <summary>
    /// Gives the receipt its number, appends it to the printer's journal and returns its token.
    /// </summary>
    public bool printFiscalReceipt(ref string token)
    {
        if (_lines == null || !_ended) return Fail("3", "No ended receipt to print");

        var (zNumber, number) = NextNumber();
        var text = string.Join(Environment.NewLine, _lines);
        var signature = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)))[..16];
        var block = new StringBuilder()
            .AppendLine($"=== {_printer} station {_stationId} {DateTime.Now:yyyy-MM-dd HH:mm:ss} Z {zNumber} N {number}")
            .AppendLine(text)
            .AppendLine($"SIGNATURE {signature}")
            .ToString();
        File.AppendAllText(Path.Combine(_logDir, _printer + ".journal"), block);

        token = Guid.NewGuid().ToString("N");
        _printed[token] = new PrintedReceipt(number.ToString(), zNumber.ToString(), signature);
        _lines = null;
        return true;
    }

    public bool getFiscalReceiptStatus(string token, ref string statusCode, ref string statusDescription,
        ref string errorCode, ref string errorDescription)
    {
        (statusCode, statusDescription, errorCode, errorDescription) = ("", "", "", "");
        if (!_printed.ContainsKey(token)) return Fail("5", $"Unknown receipt {token}");
        statusCode = PrintedCode;
        statusDescription = "printed";
        errorCode = "0";
        errorDescription = "";
        return true;
    }

    public bool getLastError(ref string primaryErrorCode, ref string secondaryErrorCode, ref string description)
    {
        (primaryErrorCode, secondaryErrorCode, description) = _lastError;
        return true;
    }

    public bool finalizeFiscalReceipt(string token, ref string receiptId)
    {
        if (!_printed.TryGetValue(token, out var receipt)) return Fail("5", $"Unknown receipt {token}");
        receiptId = receipt.Number;
        return true;
    }

    public bool finalizeFiscalReceiptExtended(string token, ref string receiptId, ref string signature,
        ref string zNumber, ref string serialNumber)
    {
        if (!_printed.TryGetValue(token, out var receipt)) return Fail("5", $"Unknown receipt {token}");
        receiptId = receipt.Number;
        signature = receipt.Signature;
        zNumber = receipt.ZNumber;
        serialNumber = $"{_printer}-{_stationId}";
        return true;
    }

    private bool Known(string printerName) =>
        printerName == SimulatedPrinter || Fail("2", $"Unknown printer {printerName}");

    private bool Begin(string title)
    {
        if (_printer == null) return Fail("2", "No printer initialised");
        _lines = new List<string> { title };
        _ended = false;
        _total = 0;
        _paid = 0;
        return true;
    }

    private bool Add(string line)
    {
        if (_lines == null || _ended) return Fail("3", "No receipt begun");
        _lines.Add(line);
        return true;
    }

    private bool End()
    {
        if (_lines == null || _ended) return Fail("3", "No receipt begun");
        _ended = true;
        return true;
    }

    /// <summary>
    /// The counter file holds "date;Z number;last receipt number". A new day closes the day: the Z
    /// number goes up and receipts are numbered from 1 again.
    /// </summary>
    private (int ZNumber, int Number) NextNumber()
    {
        Directory.CreateDirectory(_logDir);
        var counterFile = Path.Combine(_logDir, _printer + ".counter");
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        var (zNumber, number) = (1, 0);
        if (File.Exists(counterFile))
        {
            var parts = File.ReadAllText(counterFile).Trim().Split(';');
            (zNumber, number) = parts[0] == today
                ? (int.Parse(parts[1]), int.Parse(parts[2]))
                : (int.Parse(parts[1]) + 1, 0);
        }

        number++;
        File.WriteAllText(counterFile, $"{today};{zNumber};{number}");
        return (zNumber, number);
    }

    private bool TryAmount(string text, out decimal value) =>
        decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value)
        || Fail("6", $"Not an amount: {text}");

    private static string Format(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    private bool Fail(string code, string description)
    {
        _lastError = (code, "0", description);
        return false;
    }
}
