using PCLCrypto;
using System;
using System.Text;

namespace Magister.Api.Helper
{
    public static class Crypt
    {
        /// <summary>
        /// Genereerd een nieuwe salt als aanvulling op een paswoord voor het encrypten
        /// </summary>
        /// <returns></returns>
        public static byte[] CreateSalt()
        {
            // 8 random bytes from the platform's cryptographic generator.
            var aBytes = new byte[8];

            PCLCrypto.NetFxCrypto.RandomNumberGenerator.GetBytes(aBytes);

            return aBytes;
        }

        /// <summary>
        /// Genereert een salt op basis van de DeviceUDID
        /// </summary>
        /// <param name="DeviceUDID"></param>
        /// <returns></returns>
        public static byte[] CreateDeviceSalt(Guid DeviceUDID)
        {
            var salt = new byte[16];
            // Guid.ToString() gives 32 hex digits once hyphens are removed. GetBytes turns them
            // into 64 UTF-16 bytes, and bytes 3..18 are taken. The same GUID always yields the
            // same 16 bytes.
            Buffer.BlockCopy(GetBytes(DeviceUDID.ToString().Replace("{", "").Replace("-", "")), 3, salt, 0, 16);
            return salt;
        }

        /// <summary>
        /// Encryptie
        /// </summary>
        /// <param name="plainText">plain text</param>
        /// <param name="salt">salt</param>
        /// <returns></returns>
        public static byte[] Encrypt(string plainText, byte[] salt)
        {
            var symetricKeyAlgorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            // The salt bytes become the AES key itself, so their length must be 16, 24 or 32.
            ICryptographicKey key = symetricKeyAlgorithm.CreateSymmetricKey(salt);
            byte[] iv = null;

            // Plain text is converted as raw UTF-16 code units, matching GetString in Decrypt.
            byte[] encipheredBuffer = WinRTCrypto.CryptographicEngine.Encrypt(key, GetBytes(plainText), iv);

            return encipheredBuffer;
        }

        /// <summary>
        /// Decryptie
        /// </summary>
        /// <param name="encryptedText">encrypted text</param>
        /// <param name="salt">salt</param>
        /// <returns></returns>
        public static string Decrypt(byte[] encryptedText, byte[] salt)
        {

            var symetricKeyAlgorithm = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            ICryptographicKey key = symetricKeyAlgorithm.CreateSymmetricKey(salt);
            byte[] iv = null;

            // Throws when the PKCS7 padding of the deciphered data is invalid.
            var decipheredBuffer = WinRTCrypto.CryptographicEngine.Decrypt(key, encryptedText, iv);

            return GetString(decipheredBuffer);
        }

 
        /// <summary>
        /// Converteer een string naar bytes
        /// </summary>
        /// <param name="str">Tekst</param>
        /// <returns></returns>
        static byte[] GetBytes(string str)
        {
            // Copies raw UTF-16 code units with no encoding step, so "ab" becomes 4 bytes.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Converteer array van bytes naar string
        /// </summary>
        /// <param name="bytes">array van bytes</param>
        /// <returns></returns>
        static string GetString(byte[] bytes)
        {
            // Inverse of GetBytes. It expects an even byte count.
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Maakt een random key string van een gegeven lengte
        /// </summary>
        /// <param name="length">gegeven lengte</param>
        /// <returns></returns>
        public static string CreateRandomKeyStyring(int length)
        {
            // length is the number of random bytes, not the string length: 16 bytes give 24 Base64
            // characters.
            var data = new byte[length];

            PCLCrypto.NetFxCrypto.RandomNumberGenerator.GetBytes(data);

            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Sha256
        /// </summary>
        public static string ToCodeChallenge(this string input)
        {
            // SHA-256 of the input, Base64url without padding, as used for an S256 code challenge.
            return ToSha256(input);
        }

        /// <summary>
        /// Sha256
        /// </summary>
        public static string ToSha256(this string input)
        {
            return ToHashString(input, HashAlgorithm.Sha256);
        }

        /// <summary>
        /// Md5
        /// </summary>
        public static string ToMd5(this string input)
        {
            return ToHashString(input, HashAlgorithm.Md5);
        }

        /// <summary>
        /// Hash als base64url string
        /// </summary>
        private static string ToHashString(this string input, HashAlgorithm algorithm)
        {
            // ASCII encoding turns non-ASCII characters into '?', so inputs that differ only there
            // hash alike.
            byte[] content = Encoding.ASCII.GetBytes(input);
            return Base64UrlEncode(WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(algorithm).HashData(content));
        }

        public static string Base64UrlEncode(byte[] arg)
        {
            // Strips '=' padding and swaps '+' and '/' for '-' and '_'. A 32-byte hash gives 43
            // characters.
            return Convert.ToBase64String(arg).Split('=')[0].Replace('+', '-').Replace('/', '_');
        }
    }
}
