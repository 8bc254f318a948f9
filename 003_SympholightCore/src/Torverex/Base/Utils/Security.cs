using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// Encryption of secret block settings (client IDs, passwords) as stored in show files: AES,
    /// UTF-8 text. The old scheme takes a key and keeps the IV in front of the data; the newer one
    /// takes the IV and the salt, the salt being the key. The product's exact cipher parameters
    /// are not in the repository.
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// Decrypts data of the old scheme. Throws CryptographicException (or ArgumentException)
        /// when the data was not encrypted with this key.
        /// </summary>
        public static string Decrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.Key = key;
                aes.IV = iv;
                using (var input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Encrypts text with the newer scheme.
        /// </summary>
        public static byte[] EncryptNew(string text, byte[] iv, byte[] salt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = salt;
                aes.IV = iv;
                using (var output = new MemoryStream())
                {
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                        crypto.Write(bytes, 0, bytes.Length);
                    }

                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypts data of the newer scheme. Throws CryptographicException when the data was not
        /// encrypted with this IV and salt.
        /// </summary>
        public static string DecryptNew(byte[] data, byte[] iv, byte[] salt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = salt;
                aes.IV = iv;
                using (var input = new MemoryStream(data))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The text a SecureString holds (a password shown or stored); null for null.
        /// </summary>
        public static string ConvertToUnsecureString(SecureString secureString)
        {
            if (secureString == null)
                return null;

            var pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// A read-only SecureString holding <paramref name="text"/>; null for null.
        /// </summary>
        public static SecureString ConvertToSecureString(string text)
        {
            if (text == null)
                return null;

            var secureString = new SecureString();
            foreach (var character in text)
                secureString.AppendChar(character);
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
