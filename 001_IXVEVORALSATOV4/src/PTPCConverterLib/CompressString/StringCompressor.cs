using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace IXVEVO.RALSATO.V4.CompressString
{
    /// <summary>
    /// Packs a string as Base64 of its GZip-compressed UTF-8 bytes, and unpacks it again. Used for
    /// the JobExtPT parameter on queues other than the R queue.
    /// </summary>
    public static class StringCompressor
    {
        public static string CompressString(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    zip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string DecompressString(string compressedText)
        {
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(compressedText)))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
