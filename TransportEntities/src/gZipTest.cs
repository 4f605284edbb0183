using System.IO;
using System.IO.Compression;

namespace TransportEntities
{
    public class GZipTest
    {
        /// <summary>
        /// Reads all bytes from a stream into the buffer.
        /// </summary>
        public static int ReadAllBytesFromStream(Stream stream, byte[] buffer)
        {
            int offset = 0;
            int totalCount = 0;
            while (true)
            {
                // Reads 100 bytes at a time, fewer where the buffer has less room left, until
                // Read returns 0; it reads no more than the buffer holds.
                int bytesRead = stream.Read(buffer, offset, System.Math.Min(100, buffer.Length - offset));
                if (bytesRead == 0)
                {
                    break;
                }
                offset += bytesRead;
                totalCount += bytesRead;
            }
            return totalCount;
        }

        //
        // This is used to compare two byte arrays.
        //
        public static bool CompareData(byte[] buf1, int len1, byte[] buf2, int len2)
        {
            // Arrays with different lengths are never equal; otherwise only the first len1 bytes
            // are compared.
            if (len1 != len2)
            {
                return false;
            }
            for (int i = 0; i < len1; i++)
            {
                if (buf1[i] != buf2[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static byte[] GZipDecompress(byte[] buffer)
        {
            // The decompressed bytes are returned, however many there are.
            byte[] uncompressDataBuffer;

            using (MemoryStream inStream = new MemoryStream(buffer))
            {
                using (GZipStream GZipStream = new GZipStream(inStream, CompressionMode.Decompress))
                {
                    MemoryStream outStream = new MemoryStream();
                    GZipStream.CopyTo(outStream);
                    uncompressDataBuffer = outStream.ToArray();
                    GZipStream.Close();
                }
                inStream.Close();
            }

            return uncompressDataBuffer;
        }

        public static byte[] GZipCompress(byte[] buffer)
        {
            byte[] compressBufferData;

            using (MemoryStream outStream = new MemoryStream())
            {
                // leaveOpen is true so outStream stays usable after the gzip stream is closed.
                using (GZipStream GZipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    GZipStream.Write(buffer, 0, buffer.Length);
                    // Closing the gzip stream first flushes the gzip footer, so ToArray gets
                    // complete data.
                    GZipStream.Close();
                    // use this to obtain a byte[] from the compresed stream.
                    compressBufferData = outStream.ToArray();
                }
                outStream.Close();
            }

            return compressBufferData;
        }
    }
}
