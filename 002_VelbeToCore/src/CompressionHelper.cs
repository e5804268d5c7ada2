using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace VelbeTo.Core
{
    /// <summary>
    /// A set of methods used to compress/decompress long strings using GZIP.
    /// </summary>
    public static class CompressionHelper
    {
        /// <summary>
        /// Compresses the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static string Compress(string text)
        {
            // Retrieve the bytes from the input string
            var buffer = Encoding.UTF8.GetBytes(text);

            // Create the compression stream
            var ms = new MemoryStream();
            // The third argument leaves the memory stream open after the GZip stream is disposed,
            // so the compressed bytes can still be read back below.
            using (var zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                // Write and close the stream
                zip.Write(buffer, 0, buffer.Length);
            }

            // Set the position to the beginning of the stream
            ms.Position = 0;

            // Create a byte array with the same size as the stream
            var compressed = new byte[ms.Length];

            // Read the stream into the byte array
            ms.Read(compressed, 0, compressed.Length);

            // Create a new byte array that additionally stores the size of the original 
            // To do so, create a new byte array that is 4 bytes larger than the 
            // compressed array
            var gzBuffer = new byte[compressed.Length + 4];

            // Copy the compressed data to the new array at position 4
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);

            // Insert the length of the original data at position 0
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);

            // Convert the result to base64 so it can be represented as a string and return it
            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Decompresses the string.
        /// </summary>
        /// <param name="compressedText">The compressed text.</param>
        /// <returns></returns>
        public static string Decompress(string compressedText)
        {
            // Convert the input string into a byte array
            var gzBuffer = Convert.FromBase64String(compressedText);

            // Create a stream for the compressed data
            using (var ms = new MemoryStream())
            {
                // Read the length of the original data from the array (already added by compression methods)
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                // A negative length can only come from a damaged or foreign header, and it would
                // make the read loop below do nothing.
                if (msgLength < 0)
                {
                    throw new InvalidDataException("The compressed data has an invalid length");
                }

                // Write the compressed data into the stream while stripping the original length (first 4 bytes)
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                // Reset the position of the stream 
                ms.Position = 0;

                // The output stream grows as chunks arrive, so the header length is used only as a
                // read limit, never to preallocate a buffer.
                using (var output = new MemoryStream())
                {
                    // Open the compression stream
                    using (var zip = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        // Read the data in chunks, up to the size of the original data
                        var chunk = new byte[4096];
                        // The header length caps the bytes read. For example, a header of 10000
                        // reads chunks of 4096, 4096 and 1808, then stops even if the stream holds
                        // more.
                        int remaining = msgLength;
                        int read;
                        // Read returning zero ends the loop early, so a stream shorter than its
                        // header gives a shorter string instead of an exception.
                        while (remaining > 0 && (read = zip.Read(chunk, 0, Math.Min(chunk.Length, remaining))) > 0)
                        {
                            output.Write(chunk, 0, read);
                            remaining -= read;
                        }
                    }

                    // Convert the decompressed byte array into a string and return it
                    return Encoding.UTF8.GetString(output.ToArray());
                }
            }
        }
    }
}
