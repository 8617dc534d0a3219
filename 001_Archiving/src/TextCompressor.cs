/*
 * Converts text and bytes to and from compressed forms. The main format, written by CompressBytes
 * and read by DecompressBytes, is a 4-byte length of the original data followed by a gzip stream,
 * and the Base64, stream and text helpers wrap that pair. Other helpers read plain gzip without
 * the prefix, whole gzip files via SharpZipLib, and zlib-wrapped deflate data through
 * InflaterInputStream.
 */
using System.IO;
using System.IO.Compression;
using ZlibCoding = ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Archiving
{
    public static class TextCompressor
    {
        public static string DecompressFromBase64(string base64)
        {
            byte[] inputBytes = Convert.FromBase64String(base64);
            var decompressedBytes = DecompressBytes(inputBytes);
            return System.Text.Encoding.UTF8.GetString(decompressedBytes);
        }

        public static string CompressToBase64(string text)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(text);
            var compressedBytes = CompressBytes(inputBytes);
            return Convert.ToBase64String(compressedBytes);
        }

        public static Stream CompressToStream(string text)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(text);

            var compressedBytes = CompressBytes(inputBytes);
            var stream = BinaryData.FromBytes(compressedBytes).ToStream();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Reads the prefix in the machine's byte order, allocates exactly that many bytes and
        /// reads until they are filled or the gzip data ends; if the data ends early, the rest of
        /// the array stays zero.
        /// </summary>
        public static byte[] DecompressBytes(byte[] bytes)
        {
            // the first 4 bytes hold the uncompressed size
            using (var input = new MemoryStream(bytes))
            {
                // decompress actual data
                var size = new byte[4];
                input.Read(size, 0, 4);
                var uncompressedSize = BitConverter.ToInt32(size, 0);

                using (var gzipStream = new GZipStream(input, CompressionMode.Decompress))
                {
                    var result = new byte[uncompressedSize];
                    int offset = 0;
                    int read;
                    while (offset < uncompressedSize && (read = gzipStream.Read(result, offset, uncompressedSize - offset)) > 0)
                        offset += read;
                    return result;
                }
            }
        }

        public static byte[] CompressBytes(byte[] bytes)
        {
            using var output = new MemoryStream();
            // Example: 5 input bytes give the prefix 05 00 00 00 on a little-endian machine.
            var lengthBytes = BitConverter.GetBytes(bytes.Length);
            output.Write(lengthBytes, 0, 4);
            // The gzip stream is disposed before ToArray so its final block and trailer reach the
            // buffer; ToArray still works even though that disposal also closes output.
            using (var gzipStream = new GZipStream(output, CompressionMode.Compress))
            {
                gzipStream.Write(bytes, 0, bytes.Length);
                gzipStream.Flush();
            }
            return output.ToArray();
        }

        /// <summary>
        /// Decodes the gzip content as text and writes it back as text, holding the whole file in
        /// memory as one string.
        /// </summary>
        public static void GunzipFileToFile(string path, string newPath)
        {
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(fileStream))
            using (var reader = new StreamReader(gzipStream))
            {
                var text = reader.ReadToEnd();
                File.WriteAllText(newPath, text);
            }
        }

        /// <summary>
        /// Expects the length-prefixed format, not plain gzip, and reads the whole input stream
        /// into memory first.
        /// </summary>
        public static string DecompressStreamToText(Stream compressedStream)
        {
            var compressedBytes = System.BinaryData.FromStream(compressedStream).ToArray();

            var binaryData = System.BinaryData.FromBytes(DecompressBytes(compressedBytes));

            using (Stream stream = binaryData.ToStream())
            {
                stream.Position = 0;
                return TextDecoder.ConvertStreamToString(stream);
            }
        }
        /// <summary>
        /// Inflates zlib-wrapped data into a new MemoryStream rewound to 0; the caller owns the
        /// returned stream.
        /// </summary>
        public static Stream InflateToStream(byte[] compressed)
        {
            var outputMemory = new MemoryStream();
            using (var memory = new MemoryStream(compressed))
            using (var zlib = new ZlibCoding.InflaterInputStream(memory))
            {
                zlib.CopyTo(outputMemory);
                outputMemory.Position = 0;
                return outputMemory;
            }
        }
        public static string InflateToText(byte[] compressed)
        {
            using var outputMemory = new MemoryStream();
            using (var memory = new MemoryStream(compressed))
            using (var zlib = new ZlibCoding.InflaterInputStream(memory))
            {
                zlib.CopyTo(outputMemory);
                outputMemory.Position = 0;
                return TextDecoder.ConvertStreamToString(outputMemory);
            }
        }
        public static string InflateFromBase64(string base64)
        {
            byte[] inputBytes = Convert.FromBase64String(base64);
            return InflateToText(inputBytes);
        }

        /// <summary>
        /// Reads plain gzip without the 4-byte prefix, unlike DecompressFromBase64, and decodes the
        /// result as UTF-8.
        /// </summary>
        public static string GunzipFromBase64(string value)
        {
            byte[] inputBytes = Convert.FromBase64String(value);
            byte[] decompressedBytes;
            using (var memoryStream = new MemoryStream(inputBytes))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    // leaveOpen leaves memoryStream open so that its own using block disposes it.
                    using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress, leaveOpen: true))
                    {
                        gzipStream.CopyTo(decompressedStream);
                    }
                    decompressedBytes = decompressedStream.ToArray();
                }
            }
            return System.Text.Encoding.UTF8.GetString(decompressedBytes);
        }
    }
}
