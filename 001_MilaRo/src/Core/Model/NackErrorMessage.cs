/*
 * Extracts an error text from a response by double dispatch: From applies the response to a fresh
 * instance, and a nack yields its error description while an ack yields an empty string.
 */
using MilaRo.Core.Communication;

namespace Milaro.Core.Model;

public class NackErrorMessage : IDhResponseConsumer
{
    private NackErrorMessage(){}

    public static string From(IDhResponse dhResponse)
    {
        var message = new NackErrorMessage();
        dhResponse.Apply(message);
        return message.Message;
    }

    public string Message { get; private set; }
    public void Receive(NackResponse response) => Message = response.Error.Description;
    public void Receive(AckResponse response) => Message = string.Empty;
}
