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
        /// On failure this returns the error message in place of plain text, so callers get a
        /// string either way.
        /// </summary>
        public string Decrypt(string encryptedText)
        {
            var decryptionResult = _encryption.Decrypt(encryptedText, "<encryption-key>");

            return decryptionResult.Match(
                 res => res.PlainText,
                 err => err.Message);
        }

        public string Encrypt(string plainText)
        {
            // As with Decrypt, a failed encryption returns the error message instead of cipher
            // text.
            var encryptionResult = _encryption.Encrypt(plainText, "<encryption-key>");
            return encryptionResult.Match(
                Right: res => res.EncryptedText,
                Left: err => err.Message);
        }
    }
}
