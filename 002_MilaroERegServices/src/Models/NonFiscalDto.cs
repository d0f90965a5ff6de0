namespace Milaro.EReg.Models;

/// <summary>
/// Each comment is printed as its own non-fiscal line.
/// </summary>
public class NonFiscalDto
{
    public List<string> comments { get; set; } = new();
}
