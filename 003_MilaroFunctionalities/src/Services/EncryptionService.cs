using System.Security.Cryptography;
using Milaro.Functionalities.Contracts.Encryption;
using Milaro.Functionalities.Models.Encryption;

namespace Milaro.Functionalities.Services
{
    public class EncryptionService
    {
        private readonly IEncryption _encryption;

        public EncryptionService(IEncryption encryption)
        {
            _encryption = encryption;
        }

        /// <summary>
        /// On failure this throws with the error message, so no caller takes it for plain text; an
        /// empty text (no secret set) stays empty.
        /// </summary>
        public string Decrypt(string encryptedText)
        {
            var decryptionResult = _encryption.Decrypt(encryptedText, "<encryption-key>");

            return decryptionResult.Match(
                 res => res.PlainText,
                 err => string.IsNullOrEmpty(encryptedText) ? encryptedText : throw new CryptographicException(err.Message));
        }

        public string Encrypt(string plainText)
        {
            // As with Decrypt, a failed encryption throws with the error message instead of
            // returning it as cipher text.
            var encryptionResult = _encryption.Encrypt(plainText, "<encryption-key>");
            return encryptionResult.Match(
                Right: res => res.EncryptedText,
                Left: err => throw new CryptographicException(err.Message));
        }
    }
}
