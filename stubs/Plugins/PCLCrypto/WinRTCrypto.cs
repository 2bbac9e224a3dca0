// Stand-in for PCLCrypto (WinRTCrypto, WinRTExtensions): AES-CBC-PKCS7 done by System.Security.Cryptography.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public interface ISymmetricKeyAlgorithmProviderFactory { }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface ICryptographicKey { }

    public interface ICryptographicEngine
    {
        byte[] Encrypt(ICryptographicKey key, byte[] data);
        byte[] Decrypt(ICryptographicKey key, byte[] data);
    }

    public static class WinRTCrypto
    {
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new ProviderFactory();
        public static ICryptographicEngine CryptographicEngine { get; } = new Engine();

        class ProviderFactory : ISymmetricKeyAlgorithmProviderFactory { }

        class Engine : ICryptographicEngine
        {
            public byte[] Encrypt(ICryptographicKey key, byte[] data)
            {
                using (var aes = ((AesKey)key).CreateAes())
                using (var encryptor = aes.CreateEncryptor())
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data)
            {
                using (var aes = ((AesKey)key).CreateAes())
                using (var decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }

    public static class WinRTExtensions
    {
        /// <summary>
        /// The algorithm argument is ignored, so every call gives AES-CBC-PKCS7, whereas PCLCrypto
        /// opens the algorithm that is named.
        /// </summary>
        public static ISymmetricKeyAlgorithmProvider OpenAlgorithm(this ISymmetricKeyAlgorithmProviderFactory factory, SymmetricAlgorithm algorithm) =>
            new AesCbcPkcs7Provider();
    }

    class AesCbcPkcs7Provider : ISymmetricKeyAlgorithmProvider
    {
        public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new AesKey(keyMaterial);
    }

    // The key material is the AES key (16, 24 or 32 bytes); no IV is given, so it is all zeros.
    class AesKey : ICryptographicKey
    {
        readonly byte[] material;

        public AesKey(byte[] material)
        {
            this.material = (byte[])material.Clone();
        }

        public Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = material;
            aes.IV = new byte[aes.BlockSize / 8];
            return aes;
        }
    }
}
