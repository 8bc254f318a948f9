using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Torverex.Sympholight.Engine.Management.Extensions
{
    /// <summary>
    /// Keeps a password in a settings file so that it can be read back: AES with a key derived
    /// from the given key text, the salt and IV in front of the Base64 text.
    /// </summary>
    public static class EncryptionExtensions
    {
        private const int SaltLength = 16;

        public static string EncryptString(string clearText, string key)
        {
            if (string.IsNullOrEmpty(clearText))
            {
                return string.Empty;
            }

            using (var aes = Aes.Create())
            {
                byte[] salt = new byte[SaltLength];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(salt);
                }

                aes.Key = DeriveKey(key, salt, aes.KeySize / 8);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(clearText);
                        crypto.Write(data, 0, data.Length);
                    }

                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string DecryptString(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            byte[] data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                int ivLength = aes.BlockSize / 8;
                byte[] salt = new byte[SaltLength];
                byte[] iv = new byte[ivLength];
                Array.Copy(data, 0, salt, 0, SaltLength);
                Array.Copy(data, SaltLength, iv, 0, ivLength);
                aes.Key = DeriveKey(key, salt, aes.KeySize / 8);
                aes.IV = iv;
                using (var input = new MemoryStream(data, SaltLength + ivLength, data.Length - SaltLength - ivLength))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static byte[] DeriveKey(string key, byte[] salt, int length)
        {
            using (var derive = new Rfc2898DeriveBytes(key ?? string.Empty, salt, 10000))
            {
                return derive.GetBytes(length);
            }
        }
    }
}
