using System.IO;
using System.IO.Compression;
using ZlibCoding = ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Archiving
{
    public static class TextCompressor
    {
        public static string DecompressFromBase64(string tmpHexString)
        {
            byte[] inputBytes = Convert.FromBase64String(tmpHexString);
            var productResult = DecompressBytes(inputBytes);
            return System.Text.Encoding.UTF8.GetString(productResult);
        }

        public static string CompressToBase64(string str)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(str);
            var productResult = CompressBytes(inputBytes);
            return Convert.ToBase64String(productResult);
        }

        public static Stream CompressToStream(string tmpHexString)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(tmpHexString);

            var productResult = CompressBytes(inputBytes);
            var stream = BinaryData.FromBytes(productResult).ToStream();
            stream.Position = 0;
            return stream;
        }

        public static byte[] DecompressBytes(byte[] bytes)
        {
            // the first 4 bytes hold the uncompressed size
            using (var tmpMemoryStream = new MemoryStream(bytes))
            {
                // decompress actual data
                var size = new byte[4];
                tmpMemoryStream.Read(size, 0, 4);
                var uncompressedSize = BitConverter.ToInt32(size, 0);

                using (var zlibStream = new GZipStream(tmpMemoryStream, CompressionMode.Decompress))
                {
                    var result = new byte[uncompressedSize];
                    int offset = 0;
                    int read;
                    while (offset < uncompressedSize && (read = zlibStream.Read(result, offset, uncompressedSize - offset)) > 0)
                        offset += read;
                    return result;
                }
            }
        }

        public static byte[] CompressBytes(byte[] bytes)
        {
            using var zlibMemory = new MemoryStream();
            var lengthMemory = BitConverter.GetBytes(bytes.Length);
            zlibMemory.Write(lengthMemory, 0, 4);
            using (var zlibStream = new GZipStream(zlibMemory, CompressionMode.Compress))
            {
                zlibStream.Write(bytes, 0, bytes.Length);
                zlibStream.Flush();
            }
            return zlibMemory.ToArray();
        }

        public static void GunzipFileToFile(string path, string newPath)
        {
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var productResult = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(fileStream))
            using (var reader = new StreamReader(productResult))
            {
                var text = reader.ReadToEnd();
                File.WriteAllText(newPath, text);
            }
        }

        public static string DecompressStreamToText(Stream streamData)
        {
            var arrayData = System.BinaryData.FromStream(streamData).ToArray();

            var binaryData = System.BinaryData.FromBytes(DecompressBytes(arrayData));

            using (Stream stream = binaryData.ToStream())
            {
                stream.Position = 0;
                return TextDecoder.ConvertStreamToString(stream);
            }
        }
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
        public static string InflateFromBase64(string tmp_data)
        {
            byte[] inputBytes = Convert.FromBase64String(tmp_data);
            string text = InflateToText(inputBytes);
            return text;
        }

        public static string GunzipFromBase64(string value)
        {
            byte[] inputBytes = Convert.FromBase64String(value);
            byte[] decompressedBytes;
            using (var memoryStream = new MemoryStream(inputBytes))
            {
                using (var decompressedStream = new MemoryStream())
                {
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
