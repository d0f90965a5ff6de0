namespace Milaro.Functionalities;

/// <summary>
/// Bindings between the RabbitMQ exchanges and routing keys
/// </summary>
public static class RabbitMqBindings
{
    /// <summary>
    /// Publishing and binding must use this exchange and routing key together.
    /// </summary>
    public const string ErxRoutingKey = "prescriptionRoutingKey";
    public const string ErxExchange = "ePrescriptionExchange";
}
