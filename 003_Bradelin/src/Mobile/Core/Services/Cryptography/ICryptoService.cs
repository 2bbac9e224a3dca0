/*
 * Salted MD5 hashing and secret-based text encryption and decryption.
 */
namespace Bradelin.Mobile.Core.Services.Cryptography
{
    public interface ICryptoService
    {
        string ComputeMd5Hash(string plainText, byte[] saltBytes);
        string Encrypt(string text, string secret);
        string Decrypt(string text, string secret);
    }
}
