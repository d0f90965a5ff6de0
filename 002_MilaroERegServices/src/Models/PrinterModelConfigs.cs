using System.Xml.Serialization;

namespace Milaro.EReg.Models;

/// <summary>
/// Read from the --cfgpr XML file (root PrinterModelConfigs with one PrinterModelConfig element per
/// model) or from the settings section of the same name.
/// </summary>
public class PrinterModelConfigs
{
    [XmlElement("PrinterModelConfig")]
    public List<PrinterModelConfig> PrinterModelConfig { get; set; } = new();
}

/// <summary>
/// The printer's own payment codes for one printer model; PrinterModel is matched against the
/// printer name.
/// </summary>
public class PrinterModelConfig
{
    public string PrinterModel { get; set; }
    public int Cash { get; set; }
    public int CreditCard { get; set; }
    public int Invoice { get; set; }
    public int Credit { get; set; }
    public int GiftCard { get; set; }
}
