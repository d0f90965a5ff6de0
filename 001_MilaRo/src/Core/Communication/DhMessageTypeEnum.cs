namespace MilaRo.Core.Communication;

/// <summary>
/// Message types of the websocket transport; they travel as their names.
/// </summary>
public enum DhMessageTypeEnum
{
    Subscribe,
    Forward,
    Ack,
    Nack,
    Describe,
    PublishCommand
}
