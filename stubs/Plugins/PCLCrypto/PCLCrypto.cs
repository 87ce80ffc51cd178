// Stand-in for PCLCrypto (not served): the random bytes, AES-CBC-PKCS7 and SHA-256/MD5 calls of
// Magister.Api/Helper/Crypt.cs, on System.Security.Cryptography. A null IV means an all-zero IV.
using System;
using Sys = System.Security.Cryptography;

namespace PCLCrypto
{
    /// <summary>
    /// Unlike PCLCrypto, whose SymmetricAlgorithm and HashAlgorithm enums name many algorithms,
    /// these hold only AES-CBC with PKCS7 padding, SHA-256 and MD5, each backed here by
    /// System.Security.Cryptography.
    /// </summary>
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public enum HashAlgorithm
    {
        Sha256,
        Md5
    }

    public interface IRandomNumberGenerator
    {
        void GetBytes(byte[] buffer);
    }

    public interface ICryptographicKey
    {
        int KeySize { get; }
    }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface IHashAlgorithmProvider
    {
        byte[] HashData(byte[] data);
    }

    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }

    public interface IHashAlgorithmProviderFactory
    {
        IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
    }

    public interface ICryptographicEngine
    {
        byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv);
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv);
    }

    public static class NetFxCrypto
    {
        public static IRandomNumberGenerator RandomNumberGenerator { get; } = new RandomBytes();

        private sealed class RandomBytes : IRandomNumberGenerator
        {
            public void GetBytes(byte[] buffer) => Sys.RandomNumberGenerator.Fill(buffer);
        }
    }

    public static class WinRTCrypto
    {
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new Factories();
        public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new Factories();
        public static ICryptographicEngine CryptographicEngine { get; } = new AesEngine();

        private sealed class Factories : ISymmetricKeyAlgorithmProviderFactory, IHashAlgorithmProviderFactory
        {
            /// <summary>
            /// The algorithm argument is ignored and AES-CBC-PKCS7 is always opened in this stub,
            /// whereas PCLCrypto opens the algorithm named.
            /// </summary>
            public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => new AesProvider();
            public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm) => new HashProvider(algorithm);
        }

        private sealed class AesProvider : ISymmetricKeyAlgorithmProvider
        {
            public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial)
            {
                if (keyMaterial == null || (keyMaterial.Length != 16 && keyMaterial.Length != 24 && keyMaterial.Length != 32))
                    throw new ArgumentException("AES key material must be 16, 24 or 32 bytes.", nameof(keyMaterial));
                return new AesKey((byte[])keyMaterial.Clone());
            }
        }

        private sealed class AesKey : ICryptographicKey
        {
            public AesKey(byte[] material) => Material = material;
            public byte[] Material { get; }
            public int KeySize => Material.Length * 8;
        }

        private sealed class AesEngine : ICryptographicEngine
        {
            public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv)
            {
                using var aes = Create(key);
                return aes.EncryptCbc(data, iv ?? new byte[16], Sys.PaddingMode.PKCS7);
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv)
            {
                using var aes = Create(key);
                return aes.DecryptCbc(data, iv ?? new byte[16], Sys.PaddingMode.PKCS7);
            }

            private static Sys.Aes Create(ICryptographicKey key)
            {
                var aes = Sys.Aes.Create();
                aes.Key = ((AesKey)key).Material;
                return aes;
            }
        }

        private sealed class HashProvider : IHashAlgorithmProvider
        {
            private readonly HashAlgorithm algorithm;

            public HashProvider(HashAlgorithm algorithm) => this.algorithm = algorithm;

            public byte[] HashData(byte[] data) =>
                algorithm == HashAlgorithm.Md5 ? Sys.MD5.HashData(data) : Sys.SHA256.HashData(data);
        }
    }
}
