/*
 * Encrypts and decrypts strings with AES, turning UTF-8 text into Base64 ciphertext and back. Both
 * methods read the same key and IV properties, so text can be decrypted only with the values that
 * encrypted it. Decrypt returns text that begins with '{' and ends with '}' untouched, without
 * decoding it.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;


namespace LorreNix.GPv3Integration
{
    public static class Encryption
    {
        /// <summary>
        /// The byte length picks the AES key size; the Aes.Key setter accepts only 16, 24 or 32
        /// bytes and throws on anything else.
        /// </summary>
        static byte[] EncryptionKey { get { return Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CH_"); /* 32 */ } }
        /// <summary>
        /// AES needs an IV of exactly one 16-byte block.
        /// </summary>
        static byte[] EncryptionIV { get { return Encoding.UTF8.GetBytes("IV_PLACEHOLDER16"); /* 16 */ } }
        static Encoding FileEncoding { get { return Encoding.UTF8; } }

        #region Public methods

        // Encrypt
        internal static string Encrypt(string message)
        {
            string cipherMessage = "";
            byte[] messageBytes = FileEncoding.GetBytes(message);

            using (Aes _aesAlgorithm = Aes.Create())
            {
                _aesAlgorithm.Key = EncryptionKey;
                _aesAlgorithm.IV = EncryptionIV;
                using (MemoryStream _cipherStream = new MemoryStream())
                {
                    // Aes.Create defaults to CBC with PKCS7 padding, so an empty message still
                    // yields one 16-byte block, which is 24 Base64 characters.
                    using (CryptoStream _cryptoStream = new CryptoStream(_cipherStream, _aesAlgorithm.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        _cryptoStream.Write(messageBytes, 0, messageBytes.Length);
                        // Closing flushes the final padded block; without it the ciphertext would
                        // be cut short.
                        _cryptoStream.Close();
                    }
                    // MemoryStream.ToArray still works after the crypto stream has closed the
                    // underlying stream.
                    cipherMessage = System.Convert.ToBase64String(_cipherStream.ToArray());
                }
            }

            return cipherMessage;
        }

        // Decrypt
        internal static string Decrypt(string message)
        {
            // A null message throws here before any decoding.
            if(message.StartsWith("{") && message.EndsWith("}"))
            {
                return message;
            }
            string originalMessage = "";
            // Input that is not valid Base64 throws FormatException; a wrong key or damaged data
            // fails with CryptographicException when the stream closes.
            byte[] messageBytes = System.Convert.FromBase64String(message);
            using (Aes _aesAlgorithm = Aes.Create())
            {
                _aesAlgorithm.Key = EncryptionKey;
                _aesAlgorithm.IV = EncryptionIV;

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, _aesAlgorithm.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(messageBytes, 0, messageBytes.Length);
                        cryptoStream.Close();
                    }
                    originalMessage = FileEncoding.GetString(memoryStream.ToArray());
                }
            }
            return originalMessage;
        }
        #endregion
    }
}
