/*
 * Provides string-level cryptographic helpers: a salted MD5 digest rendered as hex, and AES-CBC
 * with PKCS7 padding that turns text into Base64 ciphertext and back. Encrypt and Decrypt derive
 * the key the same way, from the UTF-16 bytes of the secret, so a value only decrypts with the
 * exact secret string used to encrypt it.
 */
using System;
using System.Text;
using PCLCrypto;
using Bradelin.Mobile.Core.Services.Exceptions;
using static PCLCrypto.WinRTCrypto;
using static PCLCrypto.WinRTExtensions;

namespace Bradelin.Mobile.Core.Services.Cryptography
{
    public class CryptoService : ICryptoService
    {
        /// <summary>
        /// MD5 of the UTF-8 text followed by the salt, as lower-case hex.
        /// </summary>
        public string ComputeMd5Hash(string plainText, byte[] saltBytes)
        {
            var textBytes = Encoding.UTF8.GetBytes(plainText);
            // A null salt counts as zero bytes. Example: text "ab" (2 UTF-8 bytes) plus a 3-byte
            // salt gives a 5-byte buffer, with the salt copied to offset 2.
            var bytes = new byte[textBytes.Length + (saltBytes?.Length ?? 0)];
            textBytes.CopyTo(bytes, 0);
            saltBytes?.CopyTo(bytes, textBytes.Length);

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // The 16-byte digest becomes 32 lower-case hex characters once BitConverter's
                // dashes are removed.
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public string Encrypt(string text, string secret)
        {
            var aes = WinRTExtensions.OpenAlgorithm(SymmetricKeyAlgorithmProvider, SymmetricAlgorithm.AesCbcPkcs7);
            // Encoding.Unicode gives two bytes per character in the Basic Multilingual Plane, and
            // AES accepts only 16, 24 or 32 byte keys. The secret must therefore map to one of
            // those lengths, for example 8, 12 or 16 such characters.
            var aesSecret = Encoding.Unicode.GetBytes(secret);
            var key = aes.CreateSymmetricKey(aesSecret);
            var plainTextBytes = Encoding.UTF8.GetBytes(text);
            // Exceptions here are not caught, unlike in Decrypt, so they reach the caller.
            var cipherTextBytes = CryptographicEngine.Encrypt(key, plainTextBytes);
            
            return Convert.ToBase64String(cipherTextBytes);
        }

        public string Decrypt(string text, string secret)
        {
            try
            {
                var aes = WinRTExtensions.OpenAlgorithm(SymmetricKeyAlgorithmProvider, SymmetricAlgorithm.AesCbcPkcs7);
                var aesSecret = Encoding.Unicode.GetBytes(secret);
                var key = aes.CreateSymmetricKey(aesSecret);
                var cipherTextBytes = Convert.FromBase64String(text);
                var plainTextBytes = CryptographicEngine.Decrypt(key, cipherTextBytes);
                
                return Encoding.UTF8.GetString(plainTextBytes, 0, plainTextBytes.Length);
            }
            catch (Exception exception)
            {
                // Any failure, such as invalid Base64, is logged here and the method returns an
                // empty string, which callers cannot tell apart from an empty plaintext.
                ExceptionHandler.Log(exception);
            }

            return string.Empty;
        }
    }
}
