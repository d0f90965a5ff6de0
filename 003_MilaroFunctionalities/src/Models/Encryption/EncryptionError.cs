/*
 * Error type for encryption operations that carries only a message.
 */
namespace Milaro.Functionalities.Models.Encryption;

public class EncryptionError
{
    public string Message { get; set; }
}
