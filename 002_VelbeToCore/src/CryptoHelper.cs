using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CMS.LicenseProvider;

namespace VelbeTo.Core
{
    /// <summary>
    /// Used to handle encryption and decryption between toolkit agent on individual websites and central toolkit server.
    /// </summary>
    public class CryptoHelper
    {
        /// <summary>
        /// Encrypts the specified plain text.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="sharedSecret">The key.</param>
        /// <returns></returns>
        public static string Encrypt(string plainText, string sharedSecret)
        {
            // This is a public wrapper over the internal routine, so the message format stays
            // defined in one place.
            return EncryptString(plainText, sharedSecret);
        }

        /// <summary>
        /// Decrypts the specified cipher text.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="sharedSecret">The key.</param>
        /// <returns></returns>
        public static string Decrypt(string cipherText, string sharedSecret)
        {
            return DecryptString(cipherText, sharedSecret);
        }

        /// <summary>
        /// Toolkit instances should use this to register a key with the toolkit central server.
        /// </summary>
        /// <returns></returns>
        public static string GetGlobalBaseKey()
        {
            // Every instance hashes the same fixed text, so all instances share this key.
            return GenerateHash("YOUR_GLOBAL_BASE_KEY");
        }

        /// <summary>
        /// Toolkit instances should use this to register a key with the toolkit central server.
        /// </summary>
        /// <returns></returns>
        public static string GetLocalSiteKey()
        {
            // Only the last line of the license key is hashed. A key that ends with a newline
            // leaves an empty last line, and the hash is then of an empty string.
            string[] licenseLines = LicenseContext.CurrentLicenseInfo.Key.Split('\n');
            return GenerateHash(licenseLines[licenseLines.Length - 1]);
        }

        /// <summary>
        /// Generates the hash.
        /// </summary>
        /// <param name="fullText">The full text.</param>
        /// <returns></returns>
        public static string GenerateHash(string fullText)
        {
            // Any hashing failure makes this method return an empty string instead of throwing, so
            // callers must treat an empty result as no key.
            try
            {
                using (var md5 = MD5.Create())
                {
                    // Generate a new hash for string
                    string hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(fullText))).Replace("-", String.Empty);

                    // Return result
                    return hash;
                }
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }

        /// <summary>
        /// Initialization vector to use when encrypting and decrypting
        /// </summary>
        internal static byte[] IV = Encoding.ASCII.GetBytes("MAPW92KWS927T501");

        /// <summary>
        /// Encrypts the string.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="sharedSecret">The shared secret.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// The text to encrypt cannot be null or empty
        /// or
        /// The key cannot be null or empty
        /// </exception>
        internal static string EncryptString(string plainText, string sharedSecret)
        {
            if (String.IsNullOrEmpty(plainText))
            {
                throw new ArgumentNullException("The text to encrypt cannot be null or empty");
            }

            if (String.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("The key cannot be null or empty");
            }

            string outStr = null;
            RijndaelManaged rijndaelCipher = null;
            try
            {
                // The fixed IV bytes are used as the PBKDF2 salt, so the same secret always
                // derives the same key on both ends.
                var secretKey = new Rfc2898DeriveBytes(sharedSecret, IV);

                rijndaelCipher = new RijndaelManaged();
                // KeySize is in bits. The default Rijndael size of 256 bits asks for 32 derived
                // bytes.
                rijndaelCipher.Key = secretKey.GetBytes(rijndaelCipher.KeySize / 8);

                ICryptoTransform transform = rijndaelCipher.CreateEncryptor(rijndaelCipher.Key, rijndaelCipher.IV);

                using (var memStream = new MemoryStream())
                {
                    // The output layout is a 4-byte IV length, then the IV, then the ciphertext.
                    // DecryptString reads back exactly this layout.
                    memStream.Write(BitConverter.GetBytes(rijndaelCipher.IV.Length), 0, sizeof(int));
                    memStream.Write(rijndaelCipher.IV, 0, rijndaelCipher.IV.Length);

                    // Disposing the writer and the crypto stream flushes the final padded block.
                    // The array must be taken only after both have closed.
                    using (var crypto = new CryptoStream(memStream, transform, CryptoStreamMode.Write))
                    {
                        using (var sw = new StreamWriter(crypto))
                        {
                            sw.Write(plainText);
                        }
                    }

                    // This reads from the memory stream after the crypto stream has disposed it,
                    // which ToArray still permits.
                    outStr = Convert.ToBase64String(memStream.ToArray());
                }
            }
            finally
            {
                if (rijndaelCipher != null)
                {
                    // Clear releases the key material even when an exception is thrown.
                    rijndaelCipher.Clear();
                }
            }

            return outStr;
        }

        /// <summary>
        /// Decrypts the string.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="sharedSecret">The shared secret.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// The text to decrypt cannot be null or empty
        /// or
        /// The key cannot be null or empty
        /// </exception>
        internal static string DecryptString(string cipherText, string sharedSecret)
        {
            if (String.IsNullOrEmpty(cipherText))
            {
                throw new ArgumentNullException("The text to decrypt cannot be null or empty");
            }

            if (String.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("The key cannot be null or empty");
            }

            RijndaelManaged rijndaelCipher = null;
            string outStr = null;
            try
            {
                // The key must be derived the same way as in EncryptString, or decryption fails
                // with a padding error.
                var secretKey = new Rfc2898DeriveBytes(sharedSecret, IV);


                using (var memStream = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    rijndaelCipher = new RijndaelManaged();
                    rijndaelCipher.Key = secretKey.GetBytes(rijndaelCipher.KeySize / 8);
                    // The per-message IV comes from the header, so the stream is now positioned at
                    // the start of the ciphertext.
                    rijndaelCipher.IV = ReadByteArray(memStream);

                    ICryptoTransform transform = rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV);

                    using (var cryptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(cryptoStream))
                        {
                            outStr = reader.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                if (rijndaelCipher != null)
                {
                    rijndaelCipher.Clear();
                }
            }

            return outStr;
        }

        /// <summary>
        /// Reads the byte array.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns>System.Byte[][]{byte}.</returns>
        /// <exception cref="System.SystemException">Stream did not contain properly formatted byte array</exception>
        internal static byte[] ReadByteArray(Stream s)
        {
            var rawLength = new byte[sizeof(int)];
            // Fewer than 4 bytes means there is no length prefix at all.
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            int length = BitConverter.ToInt32(rawLength, 0);
            // This rejects negative lengths, and on seekable streams lengths longer than the
            // remaining data, before any allocation is made from untrusted input.
            if (length < 0 || (s.CanSeek && length > s.Length - s.Position))
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            var buffer = new byte[length];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException("Did not read byte array properly");
            }

            return buffer;
        }
    }
}
