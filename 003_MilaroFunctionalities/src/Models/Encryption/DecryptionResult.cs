/*
 * Result type holding the decrypted plain text, implementing IDecryptionResult.
 */
using Milaro.Functionalities.Contracts.Encryption;

namespace Milaro.Functionalities.Models.Encryption;

public class DecryptionResult : IDecryptionResult
{
    public string PlainText { get; set; }
}
