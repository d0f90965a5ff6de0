/*
 * Symmetric string encryption behind IEncryption. Encrypt and Decrypt are inverses and share
 * DeriveKey, so the same pass phrase and the stored salt rebuild the same key. Exceptions are
 * returned as EncryptionError instead of being thrown.
 */
using System.Security.Cryptography;
using System.Text;
using Milaro.Functionalities.Contracts.Encryption;
using Milaro.Functionalities.Models.Encryption;
using LanguageExt;

namespace Milaro.Functionalities.Services;

/// <summary>
/// AES with a key derived from the pass phrase (PBKDF2, SHA-256). The encrypted text is base64 of
/// salt, IV and cipher text.
/// </summary>
public class AesEncryption : IEncryption
{
    private const int SaltSize = 16;
    private const int Iterations = 100_000;

    public Either<EncryptionError, IEncryptionResult> Encrypt(string plainText, string passPhrase)
    {
        try
        {
            // A fresh random salt on every call means the same text and pass phrase encrypt
            // differently each time.
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using var aes = Aes.Create();
            aes.Key = DeriveKey(passPhrase, salt);
            // Aes.Create supplies a random IV, and EncryptCbc pads with PKCS7 by default.
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return new EncryptionResult { EncryptedText = Convert.ToBase64String([..salt, ..aes.IV, ..cipher]) };
        }
        catch (Exception e)
        {
            return new EncryptionError { Message = $"Encryption failed: {e.Message}" };
        }
    }

    public Either<EncryptionError, IDecryptionResult> Decrypt(string encryptedText, string passPhrase)
    {
        try
        {
            var data = Convert.FromBase64String(encryptedText);
            using var aes = Aes.Create();
            aes.Key = DeriveKey(passPhrase, data[..SaltSize]);
            // With a 128-bit block the IV is bytes 16 to 31, and the cipher text starts at byte
            // 32.
            var iv = data[SaltSize..(SaltSize + aes.BlockSize / 8)];
            // A wrong pass phrase gives a different key, which usually fails the padding check and
            // ends in the catch.
            var plain = aes.DecryptCbc(data[(SaltSize + iv.Length)..], iv);
            return new DecryptionResult { PlainText = Encoding.UTF8.GetString(plain) };
        }
        catch (Exception e)
        {
            return new EncryptionError { Message = $"Decryption failed: {e.Message}" };
        }
    }

    /// <summary>
    /// A 32-byte output gives an AES-256 key.
    /// </summary>
    private static byte[] DeriveKey(string passPhrase, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 32);
}
