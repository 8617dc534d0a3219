using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using App.Strings;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;

namespace Analysis
{
    public static class CompressionUtils
    {
        private const int GzipId1 = 31;
        private const int GzipId2 = 139;
        private const int GzipMethodDeflate = 8;
        private const int GzipExtraFlagsOffset = 8;
        private const int GzipMaxFlags = 32;
        private const int DefaultBufferSize = 65536;

        public static string DecompressGzipFile(string path)
        {
            FileInfo f = new FileInfo(path);
            using (var sourceStream = f.OpenRead())
            {
                var currentFileName = f.FullName;
                // The output path is the input path with its last extension cut off, written next
                // to the source and replacing any file already there.
                var destinationFilename = currentFileName.Remove(currentFileName.Length - f.Extension.Length);

                using (var destinationStream = File.Create(destinationFilename))
                    using (var decompressionStream = new GZipInputStream(sourceStream))
                {
                    decompressionStream.CopyTo(destinationStream);
                    Console.WriteLine(StringTable.GetString307(), f.Name);
                    return destinationFilename;
                }
            }
        }

        public static MemoryStream DecompressGzipToMemory(Stream source)
        {
            MemoryStream result = new MemoryStream();

            using (GZipInputStream gzipStream = new GZipInputStream(source))
            {
                gzipStream.CopyTo(result);
                // Rewound so the caller can read the decompressed data from the start.
                result.Position = 0;
                return result;
            }
        }

        public static bool IsGzipFile(string path)
        {
            if (!File.Exists(path))
                return false;

            var fileInfo = new FileInfo(path);
            using (var fsr = fileInfo.OpenRead())
                return CheckGzipHeader(fsr);
        }
        
        public static bool IsGzipStream(Stream fsr)
        {
            if (fsr == null)
                return false;
            return CheckGzipHeader(fsr);
        }
        
        private static bool CheckGzipHeader(Stream fsr)
        {
            // Non-seekable streams are rejected because the header bytes could not be given back
            // after peeking.
            if (!fsr.CanSeek)
                return false; // o criterimos un gzip para streaming 

            byte[] header = new byte[10];
            int n = fsr.Read(header, 0, header.Length);
            // The stream is rewound by the count actually read, so a short read of fewer than 10
            // bytes still leaves the caller's position where it started.
            fsr.Seek(-n, SeekOrigin.Current);

            if (n < header.Length)
                return false; // No tenemos 10 bytes para un header

            // Comprueba los 3 primeros bytes estadnar
            if (header[0] != GzipId1 || header[1] != GzipId2 || header[2] != GzipMethodDeflate)
                return false;

            // Use of unallocated flags
            if (header[3] > GzipMaxFlags)
                return false;

            // Byte 8 is the extra-flags field; only 0, 2 and 4 are accepted, so any other value
            // makes the file count as not GZip.
            if (header[GzipExtraFlagsOffset] != 0 && header[GzipExtraFlagsOffset] != 2 && header[GzipExtraFlagsOffset] != 4)
                return false;

            return true;
        }
        
        public static int GetGzipSize(string path)
        {
            FileInfo f = new FileInfo(path);
            return ReadGzipSizeTrailer(f);
        }

        /// <summary>
        /// Measure size descompress data size using GZIP
        /// </summary>
        /// <param name="file">FileInfo class</param>
        /// <returns>uncompressedLength (int)</returns>
        public static int ReadGzipSizeTrailer(FileInfo file)
        {
            try
            {
                using (var fileStream = file.OpenRead())
                {
                    try
                    {
                        var bytesToRead = 3;
                        var signatureBuffer = new byte[bytesToRead];

                        // The read count is not checked; a file shorter than 3 bytes leaves zeros
                        // in the buffer and fails the signature test, giving -1.
                        fileStream.Read(signatureBuffer, 0, bytesToRead);

                        if (signatureBuffer[0] == GzipId1 && signatureBuffer[1] == GzipId2 && signatureBuffer[2] == GzipMethodDeflate)
                        {
                            var lengthBuffer = new byte[4];
                            // The last four bytes of a GZip member hold the uncompressed size
                            // modulo 2^32 in little-endian order, so payloads of 4 GiB or more
                            // wrap and values from 2 GiB up read as negative.
                            fileStream.Seek(-4, SeekOrigin.End);
                            fileStream.Read(lengthBuffer, 0, 4);
                            return BitConverter.ToInt32(lengthBuffer, 0);
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    finally
                    {
                        fileStream.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any I/O or parse failure is reported as -1, the same value as a non-GZip file.
                return -1;
            }
        }

        public static bool IsZipFile(string path)
        {
            if (!File.Exists(path))
                return false;

            using (var fs = File.OpenRead(path))
                return HasZipHeader(fs);
        }
        
        public static bool HasZipHeader(Stream fs)
        {
            if (fs == null || !fs.CanRead)
                return false;

            // A non-seekable stream loses its first four bytes after this check because the
            // position cannot be restored.
            long pos = fs.CanSeek ? fs.Position : 0;
            byte[] buf = new byte[4];
            try
            {
                return fs.Read(buf, 0, buf.Length) == buf.Length
                    && buf[0] == 0x50
                    && buf[1] == 0x4B
                    && (buf[2] == 0x03 || buf[2] == 0x05 || buf[2] == 0x07)
                    && (buf[3] == 0x04 || buf[3] == 0x06 || buf[3] == 0x08);
            }
            finally
            {
                if (fs.CanSeek)
                    fs.Position = pos;
            }
        }
        
        /// <summary>
        /// Decompress
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="destination">Destiny</param>
        /// <returns></returns>
        public static bool ExtractZipArchive(string source, string destination)
        {
            if (!IsZipFile(source))
                return false;

            FastZip fastZip = new FastZip();
            fastZip.ExtractZip(source, destination, null); // null Filter
            return true;
        }

        /// <summary>
        /// Measure de size GZip
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetUncompressedLength(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            // Files over 1,000,000,000 bytes are not decompressed; the size is guessed as 25 times
            // the packed length, e.g. 2 GB packed gives 50 GB.
            if (fileInfo.Length > 1000000000)
                return fileInfo.Length * 25;

            long outSize = 0;
            using (FileStream fileStream = File.OpenRead(path))
            using (var decompressionStream = new GZipInputStream(fileStream))
            using (BufferedStream bs = new BufferedStream(decompressionStream, 1024 * 1000))
            {
                byte[] buffer = new byte[1024 * 1000];
                int bytesRead;
                // Counts bytes by fully decompressing the stream, so the time grows with the
                // unpacked size rather than the packed size.
                while ((bytesRead = bs.Read(buffer, 0, buffer.Length)) > 0)
                    outSize += bytesRead;
            }
            return outSize;
        }

        /// <summary>
        /// Resolve a file to a plain-text path, extracting GZip or ZIP payloads to an owned temp file.
        /// </summary>
        public static TempFileHandle ResolveToTempCopy(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException(StringTable.GetString308(), StringTable.GetString309());
            if (!File.Exists(path))
                throw new FileNotFoundException(StringTable.GetString310(), path);

            // GZip is tested before ZIP, so a GZip file is never checked for a ZIP header.
            if (IsGzipFile(path))
                return new TempFileHandle(ExtractGzipToTemp(path), true);

            if (IsZipFile(path))
                return new TempFileHandle(ExtractTextEntryToTemp(path), true);

            // Plain files are returned unowned so disposing the handle never deletes the caller's
            // original file.
            return new TempFileHandle(path, false);
        }

        public sealed class TempFileHandle : IDisposable
        {
            private readonly bool ownsFile;
            private string filePath;

            /// <summary>
            /// Create a file reference that cleans up a temp file only when the wrapper explicitly owns it.
            /// </summary>
            internal TempFileHandle(string path, bool owns)
            {
                SetPath(path);
                ownsFile = owns;
            }
            /// <summary>
            /// Gets the effective file path exposed to callers.
            /// </summary>
            public string GetPath()
            {
                return filePath;
            }
            private void SetPath(string path)
            {
                filePath = path;
            }
            /// <summary>
            /// Delete the owned temp file after the caller finishes using it.
            /// </summary>
            public void Dispose()
            {
                // Only handles created for extracted temp files delete anything on dispose.
                if (!ownsFile || string.IsNullOrWhiteSpace(GetPath()))
                    return;

                try
                {
                    if (File.Exists(GetPath()))
                        File.Delete(GetPath());
                }
                catch
                {
                    // Temp file cleanup is best-effort and should never crash the host app.
                }
            }
        }

        /// <summary>
        /// Open a text file transparently whether the payload is plain text, GZip-compressed, or zipped.
        /// </summary>
        public static StreamReader OpenTextReader(string path, Encoding encoding = null, int bufferSize = DefaultBufferSize)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException(StringTable.GetString308(), StringTable.GetString309());
            if (!File.Exists(path))
                throw new FileNotFoundException(StringTable.GetString310(), path);

            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize);
            try
            {
                return OpenTextReader(fileStream, encoding, bufferSize);
            }
            catch
            {
                // On failure the stream is disposed here, because no reader exists yet to own it.
                fileStream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Open a text stream transparently whether the payload is plain text, GZip-compressed, or zipped.
        /// </summary>
        public static StreamReader OpenTextReader(Stream input, Encoding encoding = null, int bufferSize = DefaultBufferSize)
        {
            if (input == null)
                throw new ArgumentNullException(StringTable.GetString311());

            encoding = encoding ?? Encoding.UTF8;

            // Calling both helpers is deliberate so caller streams are rewound before they are re-read in another format path.
            Rewind(input);
            // Detection order is GZip, then ZIP, then plain text; each probe needs the stream back
            // at zero first.
            if (IsGzipStream(input))
            {
                Rewind(input);
                // The GZip reader takes ownership of the input, so disposing the returned reader
                // closes the caller's stream.
                return new StreamReader(new GZipInputStream(input), encoding, true, bufferSize);
            }

            Rewind(input);
            // A stream that cannot seek is not probed, since the probed bytes could not be given back.
            if (input.CanSeek && HasZipHeader(input))
            {
                Rewind(input);
                ZipInputStream zipStream = new ZipInputStream(input);
                try
                {
                    // Positioning the inner zip stream prevents metadata entries from being decoded as the payload.
                    SeekToTextEntry(zipStream);
                    return new StreamReader(zipStream, encoding, true, bufferSize);
                }
                catch
                {
                    zipStream.Dispose();
                    throw;
                }
            }

            Rewind(input);
            return new StreamReader(input, encoding, true, bufferSize);
        }
        /// <summary>
        /// Enumerates lines from a plain text, GZip-compressed, or zipped file without extracting it to disk.
        /// </summary>
        public static IEnumerable<string> ReadLinesFromFile(string path)
        {
            // Lines are read lazily; the file stays open until enumeration ends or the enumerator
            // is disposed.
            using (var reader = OpenTextReader(path))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    yield return line;
            }
        }

        /// <summary>
        /// Enumerates lines from a stream without buffering the full input in memory.
        /// </summary>
        public static IEnumerable<string> ReadLinesFromStream(Stream input)
        {
            using (var reader = OpenTextReader(input))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    yield return line;
            }
        }

        /// <summary>
        /// Create a text writer that preserves the requested output container for large already-processed files.
        /// </summary>
        public static StreamWriter CreateTextWriter(string path, Encoding encoding = null, int bufferSize = DefaultBufferSize)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException(StringTable.GetString312(), StringTable.GetString313());

            encoding = encoding ?? Encoding.UTF8;

            // Ensure the destination folder exists before choosing a writer so downstream callers do not need duplicate setup logic.
            string directory = Path.GetDirectoryName(path);
            // A bare file name has no directory part, so nothing is created for it.
            if (!string.IsNullOrWhiteSpace(directory))
                Directory.CreateDirectory(directory);

            FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize);
            try
            {
                // The output extension is the explicit packaging contract, so GZip and ZIP wrapping only happen when requested.
                if (path.EndsWith(StringTable.GetString314(), StringComparison.OrdinalIgnoreCase))
                {
                    ZipOutputStream zipOutput = new ZipOutputStream(fileStream);
                    // Level 6 is a mid setting between speed and size on SharpZipLib's 0 to 9
                    // scale.
                    zipOutput.SetLevel(6);
                    // The returned writer must be disposed for the ZIP entry and central directory
                    // to be written.
                    zipOutput.PutNextEntry(new ZipEntry(GetInnerEntryName(path)) { DateTime = DateTime.Now });
                    return new StreamWriter(zipOutput, encoding, bufferSize);
                }

                if (path.EndsWith(StringTable.GetString226(), StringComparison.OrdinalIgnoreCase))
                    return new StreamWriter(new GZipOutputStream(fileStream), encoding, bufferSize);

                // Anything not matching the two packed extensions is written as plain text.
                return new StreamWriter(new BufferedStream(fileStream, bufferSize), encoding, bufferSize);
            }
            catch
            {
                fileStream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Extract the first file entry of a ZIP archive to a real temp file.
        /// </summary>
        public static string ExtractZipToTemp(string path)
        {
            // Any non-directory entry is accepted, regardless of its extension.
            string outputPath = Path.GetTempFileName();
            try
            {
                using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    CopyFirstZipEntry(input, output, false);

                return outputPath;
            }
            catch
            {
                // The temp file is created before extraction, so it is removed here if extraction
                // fails.
                TryDeleteFile(outputPath);
                throw;
            }
        }

        /// <summary>
        /// Extract a ZIP payload entry to a real temp file while preserving multiline legacy input records intact.
        /// </summary>
        public static string ExtractTextEntryToTemp(string path)
        {
            // Select the first plausible sequence entry so native tools can consume zipped legacy inputs without guessing the file path.
            string outputPath = Path.GetTempFileName();
            try
            {
                using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    CopyFirstZipEntry(input, output, true);

                return outputPath;
            }
            catch
            {
                TryDeleteFile(outputPath);
                throw;
            }
        }

        private static string ExtractGzipToTemp(string path)
        {
            // This private helper keeps the temp-file fallback dedicated to GZip-only inputs when a native tool needs a real path.
            string outputPath = Path.GetTempFileName();
            try
            {
                using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (GZipInputStream gzipStream = new GZipInputStream(input))
                using (FileStream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    gzipStream.CopyTo(output);

                return outputPath;
            }
            catch
            {
                TryDeleteFile(outputPath);
                throw;
            }
        }

        private static void CopyFirstZipEntry(Stream input, Stream output, bool textEntriesOnly)
        {
            // Copying the first acceptable zip entry limits temp-file work to the payload the native tools actually need.
            using (ZipInputStream zip = new ZipInputStream(input))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    if (entry.IsDirectory)
                        continue;

                    if (textEntriesOnly && !IsTextEntryName(entry.Name))
                        continue;

                    // Only the first matching entry is copied; later entries are never read.
                    StreamUtils.Copy(zip, output, new byte[4096]);
                    return;
                }
            }

            // Reached only when no entry qualified, including an empty archive.
            throw new InvalidDataException(
                textEntriesOnly
                    ? StringTable.GetString316()
                    : StringTable.GetString315());
        }

        private static void SeekToTextEntry(ZipInputStream zipStream)
        {
            ZipEntry entry;
            while ((entry = zipStream.GetNextEntry()) != null)
            {
                if (!entry.IsDirectory && IsTextEntryName(entry.Name))
                    return;
            }

            throw new InvalidDataException(StringTable.GetString316());
        }

        private static bool IsTextEntryName(string entryName)
        {
            if (string.IsNullOrWhiteSpace(entryName))
                return false;

            // Backslashes are turned into forward slashes so paths written on Windows still yield
            // the bare file name.
            string fileName = Path.GetFileName(entryName.Replace('\\', '/'));
            if (string.IsNullOrWhiteSpace(fileName))
                return false;

            // Only entries with one of the accepted extensions are selected.
            string extension = Path.GetExtension(fileName);
            for (int i = 0; i < TextExtensions.Length; i++)
            {
                if (string.Equals(extension, TextExtensions[i], StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        private static string GetInnerEntryName(string path)
        {
            // ZIP wrapping preserves the inner filename expected by the viewer and downstream tooling.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
            if (string.IsNullOrWhiteSpace(fileNameWithoutExtension))
                return StringTable.GetString317();

            // A name with no inner extension is given a default one, so a file such as "x.zip"
            // holds an entry named "x" plus that suffix.
            return string.IsNullOrWhiteSpace(Path.GetExtension(fileNameWithoutExtension))
                ? fileNameWithoutExtension + StringTable.GetString318()
                : fileNameWithoutExtension;
        }

        private static void Rewind(Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
        }
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch
            {
                // Temp files are disposable, so cleanup should not hide the original extraction failure.
            }
        }
        /// <summary>
        /// This array is initialised with the class; the extension strings come from StringTable.
        /// </summary>
        private static readonly string[] TextExtensions = new string[] { StringTable.GetString318(), StringTable.GetString319(), StringTable.GetString320() };
    }
}
