/*
 * Holds encrypted text in a property that is both readable and settable.
 */
namespace Milaro.Functionalities.Contracts.Encryption;

public interface IEncryptionResult
{
    public string EncryptedText { get; set; }
}
