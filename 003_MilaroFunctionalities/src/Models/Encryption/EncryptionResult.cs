/*
 * Result type holding the encrypted text, implementing IEncryptionResult.
 */
using Milaro.Functionalities.Contracts.Encryption;

namespace Milaro.Functionalities.Models.Encryption;

public class EncryptionResult : IEncryptionResult
{
    public string EncryptedText { get; set; }
}
