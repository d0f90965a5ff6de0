namespace MilaRo.Core.Communication.Dto;

/// <summary>
/// The JSON text a forward carries as its payload: {"Body": argument or result}.
/// </summary>
public class DhPayloadDto
{
    public object Body { get; set; }
}
