using System.Xml.Serialization;

namespace Milaro.EReg.Models;

/// <summary>
/// Read from the --cfgvat XML file (root VatDepartments with one VatDepartment element per rate)
/// or from the settings section of the same name.
/// </summary>
public class VatDepartments
{
    [XmlElement("VatDepartment")]
    public List<VatDepartment> VatDepartment { get; set; } = new();
}

/// <summary>
/// Maps a VAT rate (e.g. 22) to the printer department id that prints it.
/// </summary>
public class VatDepartment
{
    public decimal VatValue { get; set; }
    public int VatId { get; set; }
}
