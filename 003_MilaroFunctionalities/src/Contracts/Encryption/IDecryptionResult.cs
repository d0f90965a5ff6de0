/*
 * Holds decrypted text in a property that is both readable and settable.
 */
namespace Milaro.Functionalities.Contracts.Encryption;

public interface IDecryptionResult
{
    public string PlainText { get; set; }
}
