/*
 * Copies a tab-separated, VCF-style text file while dropping named columns from the tenth column
 * onward. It reads plain, gzip or zip input in one pass. Run unpacks a zip to a temporary file and
 * picks a plain or gzip reader. ProcessHeader then copies header lines up to the column-header
 * line, where ProcessColumnHeader records the surviving column indexes in keptIndices.
 * ProcessDataLines streams every later line through ProcessDataLine, which slices out the kept
 * fields by tab position. Run flushes the writer but leaves it open, so Dispose must be called
 * afterwards to close the output file.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Analysis;
using App.Strings;
using ICSharpCode.SharpZipLib.GZip;// 提供 GZipInputStream 类，用于读取 GZIP 压缩的 VCF 文件
using System.Linq;

namespace App.Utilities
{
    /// <summary>
    /// 掩码过滤操作：一次扫描完成指定字段删除。
    /// 支持 .gz 和 zip 输入。
    /// </summary>
    public class ColumnProjector : IDisposable
    {
        /// <summary>添加进度更新处理程序：参数是 (进度百分比, 最大值, 状态消息)。</summary>
        public void AddProgressHandler(Action<int, int, string> handler)
        {
            // Lock-free add: the combined delegate is stored only if the field still holds the
            // value read. If another thread changed it in between, CompareExchange returns that
            // newer value and the loop retries on it. Delegate.Combine with a null current value
            // yields just the handler.
            var current = progressHandler;
            Action<int, int, string> original;
            do
            {
                original = current;
                var combined = (Action<int, int, string>)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref progressHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }

        /// <summary>移除进度更新处理程序。</summary>
        public void RemoveProgressHandler(Action<int, int, string> handler)
        {
            // Uses the same compare-and-swap retry as AddProgressHandler. Removing a handler that
            // was never added leaves the invocation list as it was.
            var current = progressHandler;
            Action<int, int, string> original;
            do
            {
                original = current;
                var combined = (Action<int, int, string>)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref progressHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }

        /// <summary>
        /// Only checks arguments and records settings; no file is opened until Run. The exclusion
        /// list may be empty, in which case every sample column is kept.
        /// </summary>
        public ColumnProjector(string inputPath, string outputPath, IEnumerable<string> excludedFields)
        {
            if (string.IsNullOrWhiteSpace(inputPath))
                throw new ArgumentException(StringTable.qp(), StringTable.qQ());
            if (string.IsNullOrWhiteSpace(outputPath))
                throw new ArgumentException(StringTable.qq(), StringTable.qR());
            if (!File.Exists(inputPath))
                throw new FileNotFoundException(StringTable.qr(), inputPath);
            if (excludedFields == null)
                throw new ArgumentNullException(StringTable.qS());

            inputFilePath = inputPath;
            outputFilePath = outputPath;
            // Names match ignoring case, so excluding "s1" also drops a header column "S1".
            // Duplicates collapse into one entry, which affects the counts GetCounts reports.
            excludedColumns = new HashSet<string>(
                excludedFields.Select(s => s.ToUpperInvariant()),
                StringComparer.OrdinalIgnoreCase);
            keptColumns = new List<string>();

            try
            {
                // The file length is the denominator for progress percentages; -1 marks it as
                // unknown.
                inputLength = new FileInfo(inputPath).Length;
            }
            catch
            {
                inputLength = -1;
            }
        }

        /// <summary>
        /// 执行掩码过滤。
        /// </summary>
        public void Run()
        {
            string inputPath = inputFilePath;
            // Set only when a zip was extracted, so the finally block deletes the temporary copy
            // and never the caller's input.
            bool needsCleanup = false;

            try
            {
                // 第一步：如果是 zip 格式，先解压到临时文件
                if (CompressionUtils.IsZipFile(inputFilePath))
                {
                    // Returns the path of the unpacked copy; every later step reads that copy
                    // instead of the original.
                    inputPath = CompressionUtils.ExtractZipToTemp(inputFilePath);
                    needsCleanup = true;
                }

                // 第二步：检测输入是否为压缩格式
                isCompressed = (CompressionUtils.IsGzipFile(inputPath) || inputPath.EndsWith(StringTable.GetString226(), StringComparison.OrdinalIgnoreCase));

                // 第三步：打开输入文件
                reader = OpenReader(inputPath, isCompressed);

                // 第四步：创建输出流
                FileStream outputFs = new FileStream(
                    outputFilePath,
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.None,
                    DEFAULT_BUFFER_SIZE);

                // Encoding.UTF8 makes the writer emit a byte-order mark at the start of the new
                // file. The writer stays open after Run returns and is closed by Dispose.
                writer = new StreamWriter(outputFs, Encoding.UTF8, DEFAULT_BUFFER_SIZE);

                // 第五步：处理头部
                ProcessHeader();

                // 第六步：处理数据行
                ProcessDataLines();

                // 第七步：刷新输出并完成
                writer.Flush();
                // Sent only after every line has been written and flushed. ProcessDataLines has
                // already sent its own 100 report, so handlers see 100 twice.
                progressHandler?.Invoke(100, 100, StringTable.qs());
            }
            catch (Exception ex)
            {
                // Every failure, including argument and I/O errors from the helpers, reaches the
                // caller as InvalidOperationException. The message is prefixed and the original
                // exception is kept as InnerException.
                throw new InvalidOperationException(StringTable.qT() + ex.Message, ex);
            }
            finally
            {
                // 清理临时文件
                if (needsCleanup && File.Exists(inputPath))
                {
                    // The reader still holds the temp file open; it is closed first so the file
                    // can be deleted where open files are locked.
                    reader?.Dispose();
                    // Deletion errors are swallowed, so a cleanup problem never replaces the
                    // result or the exception from the try block.
                    try
                    {
                        File.Delete(inputPath);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 处理 VCF 头部行：保留元信息行，找到列头行并修改字段列表。
        /// </summary>
        private void ProcessHeader()
        {
            string line;
            bool foundChromHeader = false;
            int lineNum = 0;

            // Lines are classified by prefix in the order below, so a line matching the first test
            // is copied even if a later test would also match it. The loop stops right after the
            // column-header line, which leaves the reader at the first data line for
            // ProcessDataLines.
            while ((line = reader.ReadLine()) != null)
            {
                lineNum++;

                if (line.StartsWith(StringTable.GetString4()))
                {
                    // meta line，直接保留
                    writer.WriteLine(line);
                    continue;
                }
                else if (line.StartsWith(StringTable.GetString301()))
                {
                    // 列头行，处理掩码字段
                    foundChromHeader = true;
                    ProcessColumnHeader(line);
                    break;
                }
                else if (line.StartsWith(StringTable.GetString7()))
                {
                    // 其他头部行，直接保留
                    writer.WriteLine(line);
                }
                else
                {
                    // Any line before the column header that matches none of the prefixes ends the
                    // run. So does reaching end of file without finding the column-header line.
                    throw new InvalidOperationException(StringTable.qt());
                }
            }

            if (!foundChromHeader)
                throw new InvalidOperationException(StringTable.qU());
        }

        /// <summary>
        /// 修改 #CHROM 行的列头：保留第 1-9 个字段，删除掩码字段。
        /// </summary>
        private void ProcessColumnHeader(string headerLine)
        {
            // 分割列头
            string[] parts = headerLine.Split('\t');
            // With at least nine parts, the fixed-column copy below cannot index past the array.
            if (parts.Length < 9)
                throw new InvalidOperationException(StringTable.qu());

            var keepIndices = new List<int>();
            var newParts = new List<string>();

            // 前 9 个字段总是保留（#CHROM, POS, ID, REF, ALT, QUAL, FILTER, INFO, FORMAT）
            for (int i = 0; i < 9; i++)
                newParts.Add(parts[i]);

            // 处理掩码字段（第 10 列起）
            for (int i = 9; i < parts.Length; i++)
            {
                // Sample names are trimmed before lookup and written trimmed. Blank names are
                // neither kept nor counted, and their index never enters keptIndices, so those
                // columns also vanish from data lines.
                string field = parts[i].Trim();
                if (!string.IsNullOrWhiteSpace(field))
                {
                    if (!excludedColumns.Contains(field))
                    {
                        // 这个字段不在删除列表中，保留它
                        keptColumns.Add(field);
                        keepIndices.Add(i);
                        newParts.Add(field);
                    }
                    // 否则跳过（这是要删除的掩码字段）
                }
            }

            // Holds original 0-based column numbers, each 9 or more and in ascending order;
            // ProcessDataLine depends on both properties.
            keptIndices = keepIndices.ToArray();

            // 写出新列头
            var sb = new StringBuilder(headerLine.Length);
            // Rebuilt from the kept parts only; when no sample column is kept, the header ends at
            // the ninth field.
            sb.Append(newParts[0]);
            for (int i = 1; i < newParts.Count; i++)
            {
                sb.Append('\t');
                sb.Append(newParts[i]);
            }
            writer.WriteLine(sb.ToString());

            // 可选的进度通知
            var handler = progressHandler;
            // Reports 5 percent once the header is done. The message carries the kept count and
            // the size of the exclusion set, not the number of columns actually found and removed.
            handler?.Invoke(5, 100, $"{StringTable.qV()}{keptColumns.Count}{StringTable.qv()}{excludedColumns.Count}{StringTable.qW()}");
        }

        /// <summary>
        /// 处理所有数据行：每行删除指定的字段。
        /// </summary>
        private void ProcessDataLines()
        {
            string line;
            long lineCount = 0;
            var removalSb = new StringBuilder(4096);

            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines are dropped rather than copied and do not count toward lineCount.
                if (string.IsNullOrEmpty(line))
                    continue;

                // Header-style lines that appear after the column header pass through untouched,
                // with no columns removed.
                if (line.StartsWith(StringTable.GetString7()))
                {
                    // 头部样式的行，直接保留
                    writer.WriteLine(line);
                    continue;
                }

                // 处理数据行
                ProcessDataLine(line, removalSb);
                lineCount++;

                // 进度更新
                if (lineCount % PROGRESS_UPDATE_INTERVAL == 0)
                {
                    var handler = progressHandler;
                    if (handler != null)
                    {
                        // Example: with inputLength 1,000,000 and bytesProcessed 250,000, the
                        // handler gets 25. bytesProcessed adds each data line's character count
                        // without line endings. A length of 0 or -1 gives -1.
                        int progress = (inputLength > 0) ? (int)((bytesProcessed * 100) / inputLength) : -1;
                        handler(progress, 100, string.Format(Culture.Formatting, StringTable.qw(), lineCount));
                    }
                }
            }

            // 最终进度
            var finalHandler = progressHandler;
            finalHandler?.Invoke(100, 100, string.Format(Culture.Formatting, StringTable.qX(), lineCount));
        }

        /// <summary>
        /// 从行中删除指定索引的字段，直接输出到输出流。
        /// </summary>
        private void ProcessDataLine(string line, StringBuilder buffer)
        {
            bytesProcessed += line.Length;
            
            ReadOnlySpan<char> lineSpan = line.AsSpan();
            
            // 第一步：快速计数 tab，以便预分配
            int tabCount = 0;
            // Counting first lets tabPositions be sized exactly, so the second pass never needs to
            // grow it.
            for (int i = 0; i < lineSpan.Length; i++)
            {
                if (lineSpan[i] == '\t') tabCount++;
            }
            
            // Lines with fewer than nine fields are left out of the output silently, not copied.
            if (tabCount + 1 < 9)  // 至少需要 9 个字段（头 9 列）
                return;
            
            // 第二步：记录所有 tab 的位置
            buffer.Clear();
            int[] tabPositions = new int[tabCount];
            int tabPosCount = 0;
            
            for (int i = 0; i < lineSpan.Length && tabPosCount < tabPositions.Length; i++)
            {
                if (lineSpan[i] == '\t')
                {
                    tabPositions[tabPosCount++] = i;
                }
            }
            
            // 写入头 9 列（保持不变）
            if (tabPosCount >= 8)  // 至少有 9 个字段（8 个 tab）
            {
                int headEnd = tabPosCount > 8 ? tabPositions[8] : line.Length;  // 第 9 个字段结束的位置
                // Copies the nine fixed fields with their separating tabs and stops before the tab
                // that opens the tenth field, so each kept field below adds its own leading tab.
                buffer.Append(line, 0, headEnd);  // 复制头 9 列
            }
            else
            {
                return;  // 少于 9 个字段，无法处理
            }
            
            // 第三步：根据保留索引，写入后续字段
            for (int i = 0; i < keptIndices.Length; i++)
            {
                // Field k starts after tab k-1. Example: for "…\tFMT\tS1\tS2\tS3" (11 tabs) with
                // keptIndices {9, 11}, index 9 gives oldKeptIdx 8 and slices S1 up to
                // tabPositions[9]. Index 11 gives oldKeptIdx 10, which is the last tab, so that
                // field runs to the end of the line and yields S3. The result is "…\tFMT\tS1\tS3".
                int oldKeptIdx = keptIndices[i] - 1;  // tabPositions 中的索引（基于 0）
                
                // A data line shorter than the header has no field at this index, so the column is
                // skipped and no tab is written.
                if (oldKeptIdx < tabPosCount)
                {
                    buffer.Append('\t');
                    
                    int start = tabPositions[oldKeptIdx] + 1;
                    int end = (oldKeptIdx + 1 < tabPosCount) 
                        ? tabPositions[oldKeptIdx + 1]
                        : lineSpan.Length;
                    
                    // A trailing tab leaves start at the end of the line; the tab is still
                    // written, which gives an empty field.
                    if (start < line.Length)
                    {
                        buffer.Append(line, start, end - start);
                    }
                }
            }
            
            // 第四步：输出
            writer.WriteLine(buffer.ToString());
        }

        /// <summary>
        /// 打开输入文件，按压缩标志选择解压方式。
        /// </summary>
        private StreamReader OpenReader(string path, bool compressed)
        {
            StreamReader result;
            if (compressed)
            {
                try
                {
                    // Gzip input is decoded through GZipInputStream over the file stream. Any
                    // failure while building this chain is rethrown with the path in the message.
                    result = new StreamReader(
                        new GZipInputStream(
                            new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, DEFAULT_BUFFER_SIZE)),
                        Encoding.UTF8,
                        detectEncodingFromByteOrderMarks: true,
                        bufferSize: DEFAULT_BUFFER_SIZE);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(StringTable.GetString305() + path + StringTable.GetString306() + ex.Message, ex);
                }
            }
            else
            {
                return new StreamReader(
                    new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, DEFAULT_BUFFER_SIZE),
                    Encoding.UTF8,
                    detectEncodingFromByteOrderMarks: true,
                    bufferSize: DEFAULT_BUFFER_SIZE);
            }

            return result;
        }

        /// <summary>
        /// 获取保留的列名列表。
        /// </summary>
        public List<string> GetKeptColumns()
        {
            // Returns a copy, so callers cannot change the internal list. It stays empty until Run
            // has processed the header.
            return new List<string>(keptColumns);
        }

        /// <summary>
        /// 获取指定要删除的字段列表。
        /// </summary>
        public List<string> GetExcludedColumns()
        {
            // Names come back upper-cased, as the constructor stored them.
            return excludedColumns.ToList();
        }

        /// <summary>
        /// 获取输出统计信息。
        /// </summary>
        public (int totalFields, int keptFields, int removedFields) GetCounts()
        {
            // total is the kept count plus the requested exclusions. It can therefore differ from
            // the header's real column count when an excluded name was absent or blank columns
            // were dropped.
            int total = keptColumns.Count + excludedColumns.Count;
            return (total, keptColumns.Count, excludedColumns.Count);
        }

        public void Dispose()
        {
            // Guarded so that a second call does nothing. Disposing the writer flushes and closes
            // the output file that Run leaves open.
            if (!disposed)
            {
                reader?.Dispose();
                writer?.Dispose();
                disposed = true;
            }
        }

        private StreamReader reader;
        private StreamWriter writer;
        private bool disposed = false;
        private string inputFilePath;
        private string outputFilePath;
        private HashSet<string> excludedColumns;
        private List<string> keptColumns;
        private int[] keptIndices = null;  // 保留字段的索引（原始列号）
        private bool isCompressed;
        private long inputLength;
        /// <summary>
        /// Running character total of processed data lines, compared against inputLength to compute
        /// progress.
        /// </summary>
        private long bytesProcessed = 0;
        private const int DEFAULT_BUFFER_SIZE = 65536;
        private const int PROGRESS_UPDATE_INTERVAL = 10000;
        private Action<int, int, string> progressHandler;
    }
}
