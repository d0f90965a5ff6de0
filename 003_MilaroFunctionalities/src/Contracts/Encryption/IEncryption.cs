/*
 * Encrypts and decrypts text with a pass phrase, returning an EncryptionError on the left on
 * failure.
 */
using Milaro.Functionalities.Models.Encryption;
using LanguageExt;

namespace Milaro.Functionalities.Contracts.Encryption;

public interface IEncryption
{
    public Either<EncryptionError, IEncryptionResult> Encrypt(string plainText, string passPhrase);

    public Either<EncryptionError, IDecryptionResult> Decrypt(string encryptedText, string passPhrase);
}
