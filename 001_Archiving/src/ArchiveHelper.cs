/*
 * Detects, measures and unpacks gzip and zip data from files and streams using SharpZipLib. The
 * gzip header check reads ten bytes and then rewinds, so a caller can test a stream and pass the
 * same stream to GunzipStream. The size helpers either read the gzip trailer, estimate from file
 * length, or count bytes by decompressing. Zip data is either extracted whole through FastZip or
 * reduced to its first usable entry in memory, which DecompressToTempFile and
 * ExtractFirstZipEntryToFile then write to disk after resetting its position.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace Archiving
{
    public static class ArchiveHelper
    {
        /// <summary>
        /// Header bytes 0 and 1 of a gzip member are these two ID bytes, and byte 2 is the
        /// compression method, where 8 means deflate.
        /// </summary>
        private const int GZIP_MAGIC_NUMBER_1 = 0x1F;
        private const int GZIP_MAGIC_NUMBER_2 = 0x8B;
        private const int GZIP_CM_DEFLATE = 0x08;
        private const int GZIP_FLG_FNAME = 0x08;
        /// <summary>
        /// IsGZipHeader rejects any flag byte greater than this value, while 0x20 itself and every
        /// smaller value pass.
        /// </summary>
        private const int GZIP_FLG_MAX = 0x20;


        public static string DecompressFile(string filePath)
        {
            // Get the stream of the source file.
            FileInfo fileToDecompress = new FileInfo(filePath);
            string? newFileName = null;
            using (var originalFileStream = fileToDecompress.OpenRead())
            {
                string? currentFileName = fileToDecompress.FullName;
                // Strips the last extension from the full path so the output sits beside the
                // source, e.g. C:\data\log.txt.gz becomes C:\data\log.txt; File.Create overwrites
                // an existing file of that name.
                newFileName = currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length);

                using var decompressedFileStream = File.Create(newFileName);
                using var decompressionStream = new GZipInputStream(originalFileStream);
                decompressionStream.CopyTo(decompressedFileStream);
                Console.WriteLine($"Decompressed: {fileToDecompress.Name}");
                return newFileName;
            }
        }
        /// <summary>
        /// Decompresses the whole gzip input into a new MemoryStream and rewinds it to 0 so it can
        /// be read at once; the caller owns the returned stream.
        /// </summary>
        public static MemoryStream GunzipStream(MemoryStream stream)
        {
            MemoryStream decompressed = new MemoryStream();

            using var decompressionStream = new GZipInputStream(stream);
            decompressionStream.CopyTo(decompressed);
            decompressed.Position = 0;

            return decompressed;
        }

        /// <summary>
        /// Same body as the MemoryStream overload, for any readable stream.
        /// </summary>
        public static MemoryStream GunzipStream(Stream stream)
        {
            MemoryStream decompressed = new MemoryStream();

            using var decompressionStream = new GZipInputStream(stream);
            decompressionStream.CopyTo(decompressed);
            decompressed.Position = 0;

            return decompressed;
        }
        public static bool IsGzipFile(string path)
        {
            // A missing path answers false instead of throwing, but open or read failures on an
            // existing file still propagate.
            if (!File.Exists(path))
            {
                return false;
            }
            // Get the stream of the source file.
            FileInfo fileToDecompress = new FileInfo(path);
            using (var originalFileStream = fileToDecompress.OpenRead())
            {
                return IsGZipHeader(originalFileStream);
            }
        }

        public static bool IsGzipStream(Stream stream)
        {
            if (stream is null)
            {
                return false;
            }

            return IsGZipHeader(stream);
        }

        /// <summary>
        /// Reads the fixed 10-byte gzip header and checks the ID bytes, the deflate method, the
        /// flag byte and the extra-flags byte; the stream must be seekable because the read is
        /// always undone.
        /// </summary>
        private static bool IsGZipHeader(Stream stream)
        {
            var headerBytes = new byte[10];
            var n = stream.Read(headerBytes, 0, headerBytes.Length);

            // Rewinds by exactly the bytes read, before any early return, so the stream position
            // is restored on every path that reaches this point.
            stream.Seek(-n, SeekOrigin.Current);

            if (n < headerBytes.Length)
            {
                return false;
            }

            if ((headerBytes[0] != GZIP_MAGIC_NUMBER_1) || (headerBytes[1] != GZIP_MAGIC_NUMBER_2) || (headerBytes[2] != GZIP_CM_DEFLATE))
            {
                return false;
            }

            var flags = headerBytes[3];
            // Example: a header carrying only the file-name flag has flags 0x08 and passes, while
            // a flag byte of 0x40 fails.
            var invalidFlagBitsAreSet = (flags > GZIP_FLG_MAX);
            if (invalidFlagBitsAreSet)
            {
                return false;
            }

            // Byte 8 is the extra-flags field, where 2 marks maximum compression, 4 the fastest
            // and 0 neither; any other value is rejected.
            var extraFlags = headerBytes[8];
            var unknownExtraFlagsAreSet = ((extraFlags != 0) && (extraFlags != 2) && (extraFlags != 4));
            if (unknownExtraFlagsAreSet)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Returns the size recorded in the gzip trailer, or -1 when the file lacks the gzip marker
        /// or cannot be read.
        /// </summary>
        public static long GetUncompressedSize(string filename)
        {
            return GetUncompressedSize(new FileInfo(filename));
        }

        public static long GetUncompressedSize(FileInfo fileInfo)
        {
            // The layout of a gzip file can be found here: http://www.gzip.org/zlib/rfc-gzip.html#file-format

            // Retrieving the uncompressed file size is done by reading the last 4 bytes of a gzip file which
            // contains the uncompressed size modulo 2^32.

            try
            {
                using (var stream = fileInfo.OpenRead())
                {
                    try
                    {
                        // Check for GZip marker
                        byte[] header = new byte[3];
                        stream.Read(header, 0, 3);
                        // Only the first three header bytes are checked here, not the flag and
                        // extra-flag bytes that IsGZipHeader also tests.
                        if (header[0] != GZIP_MAGIC_NUMBER_1 || header[1] != GZIP_MAGIC_NUMBER_2 || header[2] != GZIP_CM_DEFLATE)
                            return -1;

                        //read uncompressed size (modulo 2^32)
                        byte[] buffer = new byte[4];
                        // The gzip trailer ends with the input size modulo 2^32 as four bytes, so
                        // the value wraps for large inputs: a 5 GiB original reports 1 GiB.
                        stream.Seek(-4, SeekOrigin.End);
                        stream.Read(buffer, 0, 4);
                        long uncompressedSize = BitConverter.ToUInt32(buffer, 0);

                        return uncompressedSize;
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or one shorter than four bytes, yields -1,
                // the same value as a non-gzip file.
                return -1;
            }
        }

        /// <summary>
        /// The path counts as a zip archive when SharpZipLib can open it and read its entry count;
        /// every exception, including a missing file, maps to false.
        /// </summary>
        public static bool IsZipFile(string path)
        {
            try
            {
                using (ZipFile zipFile = new ZipFile(path))
                {
                    var count = zipFile.Count;
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        public static bool IsZipStream(Stream data)
        {
            try
            {
                // Same test on an open stream; ZipFile needs a seekable stream to read the central
                // directory, so a non-seekable one ends in the catch and reports false.
                ZipFile zipFile = new ZipFile(data, true);
                var count = zipFile.Count;
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool ExtractZipFile(string filePath, string targetDirectory)
        {
            // False only means the archive could not be opened; errors during extraction itself
            // propagate from FastZip, which is given a null filter.
            if (!IsZipFile(filePath))
            {
                return false;
            }
            FastZip fastZip = new FastZip();
            fastZip.ExtractZip(filePath, targetDirectory, null);
            return true;
        }
        public static long GetDecompressedSize(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            // Files above 1,000,000,000 bytes are not read at all; their size is estimated as 25
            // times the compressed length, so a 2,000,000,000-byte file reports 50,000,000,000.
            if (fileInfo.Length > 1000_000_000)
            {
                return fileInfo.Length * 25;
            }

            long result = 0;
            using Stream fileStream = File.OpenRead(filePath);
            using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(fileStream))
            {
                using var bufferedStream = new BufferedStream(gzipStream, 1024_000);
                var buffer = new byte[1024_000];
                int bytesRead;
                // Smaller files are fully decompressed and only the byte counts are summed, so the
                // result is exact but costs a full pass over the data.
                while ((bytesRead = bufferedStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    result += bytesRead;
                }
            }

            return result;
        }

        public static string DecompressToTempFile(string filePath)
        {
            // GetTempFileName already creates an empty file, so this path exists before extraction
            // and, on success, is the caller's to delete.
            string tmpFile = Path.GetTempFileName();
            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The input is read as a zip archive and only its first usable entry is
                    // written out; a null entry becomes InvalidDataException.
                    using (var entryStream = ExtractFirstZipEntry(fileStream) ?? throw new InvalidDataException())
                    {
                        using var tempFileStream = new FileStream(tmpFile, FileMode.Create);
                        // The entry stream is returned positioned at its end after being filled,
                        // so it is rewound before copying.
                        entryStream.Position = 0;
                        entryStream.CopyTo(tempFileStream);
                    }
                }
            }
            catch
            {
                // Any failure removes the temp file before rethrowing, so no empty or partial file
                // is left behind.
                File.Delete(tmpFile);
                throw;
            }

            return tmpFile;
        }

        /// <summary>
        /// Writes the first usable zip entry of the stream to path, creating the file or
        /// overwriting an existing one.
        /// </summary>
        public static void ExtractFirstZipEntryToFile(Stream stream, string path)
        {
            using var entryStream = ExtractFirstZipEntry(stream) ?? throw new InvalidDataException();
            using var output = new FileStream(path, FileMode.Create);
            entryStream.Position = 0;
            entryStream.CopyTo(output);
        }

        /// <summary>
        /// Copies from the stream's current position to its end; the stream is neither rewound nor
        /// closed here.
        /// </summary>
        public static void SaveStreamToFile(Stream stream, string path)
        {
            using var output = new FileStream(path, FileMode.Create);
            stream.CopyTo(output);
        }
        /// <summary>
        /// Walks the entries in archive order and returns the first one that resolves inside the
        /// temp directory and names a file, buffered whole into a new MemoryStream left at its end
        /// position. Null means no such entry was found or reading failed, since every exception is
        /// swallowed.
        /// </summary>
        public static MemoryStream ExtractFirstZipEntry(Stream stream)
        {
            try
            {
                using (ZipInputStream zipStream = new ZipInputStream(stream))
                {
                    while (true)
                    {
                        ZipEntry entry = zipStream.GetNextEntry();
                        if (entry != null)
                        {
                            string fileName = entry.Name;
                            byte[] buffer = new byte[4096];
                            string tempDirectory = Path.GetFullPath(Path.GetTempPath());
                            // A trailing separator makes the prefix test below exact, so a sibling
                            // folder whose name merely starts with the temp folder's name does not
                            // match.
                            if (!tempDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                                tempDirectory += Path.DirectorySeparatorChar;
                            string path = Path.GetFullPath(Path.Combine(tempDirectory, fileName));
                            // An entry such as ../x.txt resolves outside the temp directory and is
                            // skipped rather than read.
                            if (!path.StartsWith(tempDirectory, StringComparison.Ordinal))
                            {
                                continue;
                            }
                            // This creates the entry's directory under the temp folder on disk,
                            // although the entry's data is only kept in memory.
                            string directoryName = Path.GetDirectoryName(path);
                            if (directoryName.Length > 0)
                                Directory.CreateDirectory(directoryName);

                            // Directory entries such as docs/ resolve to a path with an empty file
                            // name and are skipped.
                            if (Path.GetFileName(path).Length == 0)
                            {
                                continue;
                            }

                            MemoryStream memoryStream = new MemoryStream();
                            StreamUtils.Copy(zipStream, memoryStream, buffer);
                            return memoryStream;
                        }
                        else
                            break;
                    }
                }
            }
            catch
            {

            }
            return null;
        }
    }
}
