/*
 * Text encryption with AES. The 32-byte key and 16-byte IV come from PBKDF2 over the password and
 * UTF-8 salt with 1000 iterations. Encrypt writes UTF-8 bytes through an encrypting CryptoStream
 * and returns Base64. Decrypt reverses this, so it reads only text made by an instance built from
 * the same password and salt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.Utils
{
    /// <summary>
    /// AES-256 (CBC) with key and IV derived from the password and salt (PBKDF2); text in, Base64 out.
    /// </summary>
    public class Encryption
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        public Encryption(string password, string salt)
        {
            using (var derive = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 1000))
            {
                key = derive.GetBytes(32);
                // The IV is the next 16 bytes of the same derivation, after the key's 32.
                iv = derive.GetBytes(16);
            }
        }

        public string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var output = new MemoryStream())
            {
                // The CryptoStream must be disposed before output.ToArray, so its final padded
                // block is written.
                using (var stream = new CryptoStream(output, aes.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(output.ToArray());
            }
        }

        public string Decrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var input = new MemoryStream(Convert.FromBase64String(text)))
            using (var stream = new CryptoStream(input, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                // Input that is not Base64 throws FormatException before any decryption.
                return reader.ReadToEnd();
            }
        }
    }
}
