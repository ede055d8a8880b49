// Stand-in for the CompressString package's StringCompressor: GZip for bytes, GZip of UTF-8 then Base64 for strings, written from this project's callers.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CompressString
{
    public static class StringCompressor
    {
        public static byte[] Compress(byte[] data)
        {
            MemoryStream m = new MemoryStream();
            using (GZipStream z = new GZipStream(m, CompressionLevel.Optimal)) z.Write(data, 0, data.Length);
            return m.ToArray();
        }

        public static byte[] Decompress(byte[] data)
        {
            MemoryStream m = new MemoryStream();
            using (GZipStream z = new GZipStream(new MemoryStream(data), CompressionMode.Decompress)) z.CopyTo(m);
            return m.ToArray();
        }

        public static string CompressString(string text) { return Convert.ToBase64String(Compress(Encoding.UTF8.GetBytes(text))); }
        public static string DecompressString(string text) { return Encoding.UTF8.GetString(Decompress(Convert.FromBase64String(text))); }
    }
}
