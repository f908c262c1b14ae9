/*
 * Encrypts and decrypts strings with AES: Encrypt returns Base64 text and Decrypt returns plain
 * text. Both build the key from the UTF-8 bytes of the key string and use the same fixed 16-byte
 * IV, so a value decrypts only with the key string that encrypted it. Failures are logged and
 * returned as an empty string rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public static class EncryptionHelper
    {
        private static OneDriver.Log4NetLogger.Logger _Log = OneDriver.Log4NetLogger.Logger.GetGeneralLogger();

        /// <summary>
        /// The UTF-8 form of key must be 16, 24 or 32 bytes; for example, a 32-character ASCII key
        /// gives AES-256. Any other length makes the Key setter throw, and the method returns an
        /// empty string.
        /// </summary>
        public static string Encrypt(string plainText, string key)
        {
            _Log.I("[EncryptionHelper] Encrypt() has been started");
            try
            {
                byte[] iv = new byte[16]; // 16 bytes IV

                byte[] buffer;
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;

                    var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer flushes the text and writes the final padded
                            // block through the crypto stream, so the buffer is complete only
                            // after this block ends.
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }
                            buffer = memoryStream.ToArray();
                        }
                    }
                }
                _Log.I("[EncryptionHelper] Encrypt() has been finished");
                return Convert.ToBase64String(buffer);
            }
            catch (Exception ex)
            {
                _Log.E("[EncryptionHelper][Encrypt] " + ex.Message);
                _Log.I("[EncryptionHelper] Encrypt() has been finished");
                return "";
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            _Log.I("[EncryptionHelper] Decrypt() has been started");
            try
            {
                byte[] iv = new byte[16]; // 16 bytes IV

                // Invalid Base64, a key of the wrong length or a padding error all end in the
                // catch and return an empty string, the same result as an empty plain text.
                byte[] buffer = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;
                    var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream(buffer))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                _Log.I("[EncryptionHelper] Decrypt() has been finished");
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.E("[EncryptionHelper][Decrypt] " + ex.Message);
                _Log.I("[EncryptionHelper] Decrypt() has been finished");
                return "";
            }
        }
    }
}
