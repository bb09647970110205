/*
 * Converts strings to GZip-compressed UTF-8 bytes and back. A second pair of methods also XORs the
 * compressed bytes with a fixed repeating key: Zipp calls Zip and then masks the result, and
 * Unzipp unmasks and then calls Unzip. Output from Zipp must be read with Unzipp, and output from
 * Zip with Unzip.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace QuizApp.Extensions
{
    public static class Compressor
    {
        public static void CopyTo(Stream src, Stream dest)
        {
            var bytes = new byte[4096];
            int cnt;
            // Read returns 0 only at the end of the stream, so this copies src in chunks of up to
            // 4096 bytes until it is exhausted.
            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        public static byte[] Zip(this string str)
        {
            using var msi = new MemoryStream(Encoding.UTF8.GetBytes(str));
            using var mso = new MemoryStream();
            // The GZipStream must be disposed before ToArray so that it writes its final block and
            // footer into mso.
            using (var compressor = new GZipStream(mso, CompressionMode.Compress))
            {
                CopyTo(msi, compressor);
            }

            return mso.ToArray();
        }
        
        private static readonly byte[] _key = { 1, 2, 3, 4, 5, 6, 7, 8 };
        
        public static byte[] Zipp(this string str)
        {
            var bytes = Zip(str);
            var key = _key;
            var result = new byte[bytes.Length];

            for (var i = 0; i < bytes.Length; i++)
            {
                // The key index wraps every 8 bytes, and XOR with the same key undoes itself,
                // which is why Unzipp repeats this loop.
                result[i] = (byte)(bytes[i] ^ key[i % key.Length]);
            }
            
            return result;
        }
        
        public static string Unzip(this byte[] bytes)
        {
            using var msi = new MemoryStream(bytes);
            using var mso = new MemoryStream();
            using var decompressor = new GZipStream(msi, CompressionMode.Decompress);

            CopyTo(decompressor, mso);

            return Encoding.UTF8.GetString(mso.ToArray());
        }
        
        public static string Unzipp(this byte[] bytes)
        {
            var key = _key;
            var result = new byte[bytes.Length];

            for (var i = 0; i < bytes.Length; i++)
            {
                result[i] = (byte)(bytes[i] ^ key[i % key.Length]);
            }
            
            return Unzip(result);
        }        
        
    }
}
