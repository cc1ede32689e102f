using System;
using System.Security.Cryptography;
using System.Text;

namespace BrariVan.Utility.Encryption
{
    /// <summary>
    /// Encrypts configuration secrets such as passwords: AES-256 with the product's own key and
    /// a random IV, written as base64 text of the IV followed by the ciphertext.
    /// </summary>
    public static class ComponentEncryption
    {
        private const int IvLength = 16;

        private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("BrariVan component configuration key, version 1"));

        /// <summary>
        /// The base64 ciphertext of the text; null stays null.
        /// </summary>
        public static string EncryptData(string data)
        {
            if (data == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(data), aes.IV);
                byte[] result = new byte[IvLength + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IvLength);
                Buffer.BlockCopy(cipher, 0, result, IvLength, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// The text that EncryptData encrypted; null and empty stay as they are. Throws
        /// for text that EncryptData did not make.
        /// </summary>
        public static string DecryptData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }
            byte[] bytes = Convert.FromBase64String(data);
            byte[] iv = new byte[IvLength];
            Buffer.BlockCopy(bytes, 0, iv, 0, IvLength);
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, IvLength, bytes.Length - IvLength), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
