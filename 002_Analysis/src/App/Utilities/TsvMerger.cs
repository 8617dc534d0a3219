/*
 * Sorts a tab-separated, VCF-style file by its first column and then by the integer in its second
 * column, without holding the whole input in memory. Merge reads plain or gzip input once and
 * keeps '#' lines in memory. Every other line goes through a WriterCache into one temporary file
 * per first-column value, and each file path is recorded in a shared dictionary. After the cache
 * is disposed, WriteSortedChromosome sorts each file in chunks of up to a million lines, merges
 * the chunks into the output and deletes its files. Names in the fixed standard list come first in
 * list order, then the rest alphabetically ignoring case.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Analysis;
using App.Strings;
using ICSharpCode.SharpZipLib.GZip;// 提供 GZipInputStream 的命名空间（用于处理 GZIP 解压）

namespace App.Utilities
{
    internal sealed class EntryDescriptor
    {
        private readonly int firstValue;
        private readonly int secondValue;
        private readonly string text;
        private readonly Phase source;
        private readonly string label;
        private readonly int rank;
        private readonly int limit;
        private readonly int offset;

        /// <summary>
        /// Only stores the arguments and validates nothing. label defaults to null, and rank, limit
        /// and offset default to -1 when not given.
        /// </summary>
        public EntryDescriptor(int firstValue, int secondValue, string text, Phase source, string label = null,
                 int rank = -1, int limit = -1, int offset = -1)
        {
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.text = text;
            this.source = source;
            this.label = label;
            this.rank = rank;
            this.limit = limit;
            this.offset = offset;
        }

        public int GetFirstValue()
        {
            return firstValue;
        }

        public int GetSecondValue()
        {
            return secondValue;
        }

        public string GetText()
        {
            return text;
        }

        public Phase GetSource()
        {
            return source;
        }

        public string GetLabel()
        {
            return label;
        }

        public int GetRank()
        {
            return rank;
        }

        public int GetLimit()
        {
            return limit;
        }

        public int GetOffset()
        {
            return offset;
        }
    }

    /// <summary>
    /// 按染色体拆分 VCF 文件，按位置排序后合并输出。
    /// 设计思路：
    /// 1. 单次顺序扫描输入，按染色体流式写入各自的临时文件（限制同时打开的文件数），
    ///    避免一次性将整个输入载入内存。
    /// 2. 对每个染色体文件分段排序并写出临时文件，再多路归并输出。
    /// 3. 按标准染色体顺序输出，其余染色体按名称排序输出为单个 VCF。
    /// 
    /// 期望输入格式：普通 VCF 或 GZIP 压缩 VCF（自动检测）。
    /// </summary>
    public sealed class TsvMerger
    {
        /// <summary>
        /// 标准染色体顺序，用于排序。
        /// </summary>
        private static readonly string[] chromosomeOrder = GetStandardChromosomeOrder();

        /// <summary>
        /// 按染色体排序 VCF 文件。
        /// 
        /// 处理流程：
        /// 1. 校验参数
        /// 2. 流式扫描输入文件（支持 VCF/GZIP），按染色体写入临时文件
        /// 3. 写入元信息行
        /// 4. 按标准染色体顺序排序并输出各染色体数据，其余染色体按名称排序输出
        /// </summary>
        /// <param name="inputPath">输入 VCF 文件路径（可以是 VCF 或 .gz）</param>
        /// <param name="outputPath">输出 VCF 文件路径</param>
        public void Merge(string inputPath, string outputPath)
        {
            // Validation runs before the temporary directory exists, so a bad argument leaves
            // nothing to clean up.
            if (string.IsNullOrWhiteSpace(inputPath))
                throw new ArgumentException(StringTable.qK(), StringTable.qk());
            if (string.IsNullOrWhiteSpace(outputPath))
                throw new ArgumentException(StringTable.qL(), StringTable.QX());
            if (!File.Exists(inputPath))
                throw new FileNotFoundException(StringTable.ql(), inputPath);

            // The finally block removes this directory and anything left in it, even after a
            // failure.
            string tempDir = CreateTempDirectory();  // 创建临时目录

            try
            {
                // 第一步：流式扫描输入文件，按染色体输出到临时文件
                List<string> comments = new List<string>(32);
                // Case-insensitive, so "chr1" and "CHR1" land in the same file and sort together.
                // WriterCache adds entries as it creates files, and step two reads the finished
                // map.
                var chromosomeFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                // 第一轮：流式输出到染色体文件
                using (var reader = OpenInput(inputPath))
                {
                    // The cache must be disposed, which flushes every open writer, before step two
                    // reads the files back; the nested using blocks end it first. At most 128
                    // per-name files are open at any moment.
                    using (var outputManager = new WriterCache(tempDir, chromosomeFiles, 128))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (string.IsNullOrEmpty(line))
                                continue;

                            // 保存元信息行
                            if (line[0] == '#')
                            {
                                // Every '#' line is collected wherever it appears, even between
                                // data lines. All of them are written ahead of the sorted data, in
                                // their original order.
                                comments.Add(line);
                                continue;
                            }

                            // 提取 CHROM 字段（第一列）用于写入对应文件
                            string chrom = ExtractChrom(line);
                            // A line with no tab, or one that starts with a tab, yields no name
                            // and is dropped from the output.
                            if (chrom != null)
                            {
                                var writer = outputManager.GetWriter(chrom);
                                writer.WriteLine(line);
                            }
                        }
                    }
                }

                // 第二步：合并所有染色体文件，按标准顺序排序并输出
                using (var writer = new StreamWriter(CreateOutputStream(outputPath), new UTF8Encoding(false)))
                {
                    // 先写入元信息行
                    foreach (var comment in comments)
                        writer.WriteLine(comment);

                    // Records names already written, so the alphabetical pass below skips them.
                    var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    // 按标准染色体顺序输出
                    foreach (var chrom in chromosomeOrder)
                    {
                        // The lookup ignores case, so each list entry finds its file whatever case
                        // the input used.
                        if (chromosomeFiles.TryGetValue(chrom, out string path))
                        {
                            WriteSortedChromosome(path, writer);
                            written.Add(chrom);
                        }
                    }

                    // 输出未输出的染色体（按字母序）
                    foreach (var kvp in chromosomeFiles.OrderBy(k => k.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        // Example: given files for 2, 1 and one name outside the list, the list
                        // pass writes 1 and then 2, and this pass writes only the remaining name.
                        if (!written.Contains(kvp.Key))
                            WriteSortedChromosome(kvp.Value, writer);
                    }
                }
            }
            finally
            {
                // 清理临时目录
                DeleteDirectory(tempDir);
            }
        }

        /// <summary>
        /// 创建临时目录用于分片和中间文件。
        /// </summary>
        private static string CreateTempDirectory()
        {
            // The GUID makes the directory unique for each call, so concurrent merges do not share
            // temporary files.
            string tempDir = Path.Combine(Path.GetTempPath(), StringTable.qM() + Guid.NewGuid().ToString(StringTable.GetString93()));
            Directory.CreateDirectory(tempDir);
            return tempDir;
        }

        /// <summary>
        /// 打开输入文件进行读取（自动处理 GZIP）。
        /// </summary>
        private static TextReader OpenInput(string path)
        {
            // Only gzip is detected here; any other input, including a zip archive, is read as
            // plain text.
            if (CompressionUtils.IsGzipFile(path))
            {
                return new StreamReader(
                    new GZipInputStream(
                        new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)),
                    Encoding.UTF8,
                detectEncodingFromByteOrderMarks: true,
                    bufferSize: 1024 * 1024);
            }
            else
            {
                return new StreamReader(
                    new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read),
                    Encoding.UTF8,
                    detectEncodingFromByteOrderMarks: true,
                    bufferSize: 1024 * 1024);
            }
        }

        /// <summary>
        /// 创建输出文件流（无压缩），必要时创建所在目录。
        /// </summary>
        private static FileStream CreateOutputStream(string path)
        {
            // A bare file name has no directory part, so nothing is created and the file goes to
            // the current directory.
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);

            // FileMode.Create truncates an existing output file.
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 1024 * 1024);
        }

        /// <summary>
        /// 提取 VCF 行的 CHROM 字段（第一列）。
        /// 
        /// 【性能优化】
        /// 使用 IndexOf 而不是 Split，避免创建中间数组，
        /// 这对于大文件（百万行）处理非常重要。
        /// </summary>
        private static string ExtractChrom(string line)
        {
            // Example: "chr7\t1234\t…" gives "chr7". Because the test is tab > 0, a line starting
            // with a tab returns null.
            int tab = line.IndexOf('\t');
            return tab > 0 ? line.Substring(0, tab) : null;
        }

        /// <summary>
        /// 获取染色体对应的输出文件路径（如果不存在则创建）。
        /// 
        /// 【性能优化】
        /// 使用缓存字典，避免重复执行 Path.Combine 和文件名清理。
        /// </summary>
        private static string GetChromosomeFilePath(string tempDir, string chrom, Dictionary<string, string> chromosomeFiles)
        {
            // The first request for a name fixes its path. Later calls reuse the same file,
            // including a reopen after WriterCache evicted the writer.
            if (!chromosomeFiles.TryGetValue(chrom, out string path))
            {
                // 染色体名称作为文件名的一部分
                string safeName = SanitizeFileName(chrom);  // 清理染色体名中的非法文件名字符
                // Two different names can sanitize to the same file name, for example two names
                // differing only in an invalid character, so the name's number in the map leads it.
                path = Path.Combine(tempDir, chromosomeFiles.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_" + safeName + StringTable.qm());
                // The count is read before this entry is added. Example: the first name "1" gets a
                // file starting "0_1" and the next name "X" one starting "1_X", each followed by
                // the same suffix.
                chromosomeFiles[chrom] = path;
            }

            return path;
        }

        /// <summary>
        /// 将染色体文件按位置排序后写入输出流，完成后删除该文件。
        /// 
        /// 【性能优化】
        /// 分段排序后使用多路归并：
        /// - 只有一个分段: 直接流复制
        /// - 多个分段: 每次取位置最小的行输出，内存只保留每个分段的当前行
        /// </summary>
        private static void WriteSortedChromosome(string chromosomeFile, StreamWriter output)
        {
            // 第一步：对当前染色体文件按位置排序
            var sortedTempFiles = new List<string>();

            try
            {
                // Merge has disposed the cache before this runs, so the per-name file is complete
                // when it is read back.
                using (var reader = new StreamReader(
                    new FileStream(chromosomeFile, FileMode.Open, FileAccess.Read, FileShare.Read),
                    Encoding.UTF8,
                    detectEncodingFromByteOrderMarks: true,
                    bufferSize: 1024 * 1024))
                {
                    int fileSplitCount = 0;
                    // Bounds memory to one chunk of lines; each full chunk becomes its own sorted
                    // temporary file.
                    const int LINES_PER_SPLIT = 1_000_000;  // 每个子文件最多 100 万行

                    // 将大文件分段读入、排序、写出到临时文件
                    while (true)
                    {
                        var lines = new List<string>(LINES_PER_SPLIT);

                        // 读取一段
                        string line;
                        int read = 0;
                        // read counts blank lines too, so a chunk may hold fewer than a million
                        // lines; blank lines are dropped.
                        while (read < LINES_PER_SPLIT && (line = reader.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(line))
                                lines.Add(line);
                            read++;
                        }

                        // Ends once a read finds no non-blank line, which also covers an empty
                        // file. Each chunk is then sorted by ComparePositions: unparseable
                        // positions go last, and List.Sort keeps no fixed order among equal
                        // positions.
                        if (lines.Count == 0)
                            break;  // 没有更多数据

                        // 对这一段排序
                        lines.Sort(ComparePositions);

                        // 写出排序后的临时文件
                        string tempFile = chromosomeFile + StringTable.qN() + fileSplitCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        // Each chunk file name is the per-name file's path plus a separator and
                        // the chunk number, so it sits in the same temporary directory.
                        using (var tempWriter = new StreamWriter(
                            new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 1024 * 1024),
                            new UTF8Encoding(false)))
                        {
                            foreach (string sortedLine in lines)
                                tempWriter.WriteLine(sortedLine);
                        }

                        sortedTempFiles.Add(tempFile);
                        fileSplitCount++;
                    }
                }

                // 第二步：合并所有已排序的临时文件
                if (sortedTempFiles.Count == 0)
                    return;

                // With one chunk, the sorted file is already in final order, so it is copied line
                // by line without a merge.
                if (sortedTempFiles.Count == 1)
                {
                    // 单个文件：直接复制
                    using (var source = new FileStream(sortedTempFiles[0], FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 1024 * 1024))
                    using (var reader = new StreamReader(source, Encoding.UTF8, detectEncodingFromByteOrderMarks: true, bufferSize: 1024 * 1024))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            output.WriteLine(line);
                    }
                    return;
                }

                // 多个文件：执行 k-way merge（多路归并）
                var readers = sortedTempFiles.Select(f => new StreamReader(
                    new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 1024 * 1024),
                    Encoding.UTF8,
                    detectEncodingFromByteOrderMarks: true,
                    bufferSize: 1024 * 1024)).ToList();

                try
                {
                    // A list kept fully sorted by position and re-sorted after every output line.
                    // Memory holds one line per chunk.
                    var heap = new List<MergeEntry>(readers.Count);

                    // 初始化：从每个文件读入第一行
                    for (int i = 0; i < readers.Count; i++)
                    {
                        string line = readers[i].ReadLine();
                        if (line != null)
                            heap.Add(new MergeEntry { Line = line, sourceIndex = i, sortKey = ExtractPos(line) });
                    }

                    // 按位置排序
                    heap.Sort((a, b) => a.sortKey.CompareTo(b.sortKey));

                    // 每次取位置最小的，输出后补充对应文件的下一行
                    while (heap.Count > 0)
                    {
                        var min = heap[0];
                        output.WriteLine(min.Line);

                        // 从文件 min.sourceIndex 读取下一行
                        string nextLine = readers[min.sourceIndex].ReadLine();
                        if (nextLine != null)
                        {
                            // The key is parsed once here and stored, so re-sorting does not parse
                            // lines again.
                            int nextPos = ExtractPos(nextLine);
                            heap[0] = new MergeEntry { Line = nextLine, sourceIndex = min.sourceIndex, sortKey = nextPos };
                        }
                        else
                        {
                            // 一个文件读完了，从列表中移除
                            heap.RemoveAt(0);
                        }

                        // 重新排序
                        heap.Sort((a, b) => a.sortKey.CompareTo(b.sortKey));
                    }
                }
                finally
                {
                    // 释放所有文件句柄
                    foreach (var r in readers)
                        r.Dispose();
                }
            }
            finally
            {
                // 清理临时文件
                foreach (string tempFile in sortedTempFiles)
                    DeleteFile(tempFile);

                // Runs even when sorting or merging throws and after the early returns above, so
                // no chunk or per-name file outlives this call.
                DeleteFile(chromosomeFile);  // 清理染色体文件
            }
        }

        /// <summary>
        /// 按位置（POS 字段）比较两行。
        /// </summary>
        private static int ComparePositions(string left, string right)
        {
            // Used by List.Sort for every chunk, so each comparison parses both positions again.
            int leftPos = ExtractPos(left);
            int rightPos = ExtractPos(right);
            return leftPos.CompareTo(rightPos);
        }

        /// <summary>
        /// 从 VCF 行中提取 POS 字段。
        /// 格式：CHROM\tPOS\t...
        /// 
        /// 【性能优化】
        /// 使用 IndexOf 而不是 Split，避免创建中间数组，
        /// 这对于大文件排序时非常重要。
        /// </summary>
        private static int ExtractPos(string line)
        {
            // Example: "1\t12345\tA" has tabs at 1 and 7, so the substring from 2 with length 5 is
            // "12345".
            int firstTab = line.IndexOf('\t');
            // A line with no tab sorts after every valid position.
            if (firstTab < 0)
                return int.MaxValue;
            
            int secondTab = line.IndexOf('\t', firstTab + 1);
            // Without a second tab, the whole rest of the line is taken as the position.
            string posStr = secondTab > firstTab 
                ? line.Substring(firstTab + 1, secondTab - firstTab - 1)
                : line.Substring(firstTab + 1);

            // Invariant culture with NumberStyles.Integer accepts surrounding whitespace and a
            // sign. Text that is not an integer or exceeds int range falls through to
            // int.MaxValue, so such lines sort last.
            if (int.TryParse(posStr, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int pos))
                return pos;

            return int.MaxValue;
        }

        /// <summary>
        /// 获取标准染色体排序顺序：数字染色体 1 ... 22 及其他染色体，
        /// 随后是带前缀的变体。
        /// </summary>
        private static string[] GetStandardChromosomeOrder()
        {
            // Builds 52 names: 1 to 22 and four table strings, then the same 22 numbers with a
            // table prefix and four more table strings. The capacity of 28 is only a starting
            // size.
            var order = new List<string>(28);

            // 不带前缀的版本
            for (int i = 1; i <= 22; i++)
                order.Add(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
            order.Add(StringTable.GetString285());
            order.Add(StringTable.GetString287());
            order.Add(StringTable.GetString282());
            order.Add(StringTable.GetString283());

            // 带前缀的版本
            for (int i = 1; i <= 22; i++)
                order.Add(StringTable.GetString281() + i.ToString(System.Globalization.CultureInfo.InvariantCulture));
            order.Add(StringTable.qn());
            order.Add(StringTable.qO());
            order.Add(StringTable.qo());
            order.Add(StringTable.qP());

            return order.ToArray();
        }

        /// <summary>
        /// 清理文件名中的非法字符。
        /// </summary>
        private static string SanitizeFileName(string name)
        {
            // Each character listed by Path.GetInvalidFileNameChars becomes '_', so the name keeps
            // its length.
            char[] invalid = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder(name.Length);
            foreach (char ch in name)
            {
                if (Array.IndexOf(invalid, ch) >= 0)
                    sb.Append('_');
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 清理临时目录及其所有内容。
        /// </summary>
        private static void DeleteDirectory(string path)
        {
            try
            {
                // The recursive delete removes any chunk or per-name files left after a failure.
                // Errors are ignored so that cleanup never hides the merge's own exception.
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    Directory.Delete(path, recursive: true);
            }
            catch { /* 忽略清理错误 */ }
        }

        /// <summary>
        /// 删除文件（忽略错误）。
        /// </summary>
        private static void DeleteFile(string path)
        {
            try
            {
                // Errors are ignored here as well, and the whole temporary directory is removed at
                // the end of Merge.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    File.Delete(path);
            }
            catch { /* 忽略清理错误 */ }
        }

        /// <summary>
        /// 管理染色体输出文件的对象，采用 LRU 缓存：
        /// - 保留最近访问的文件流
        /// - 当超过最大数量时关闭最久未使用的流（缓冲的数据会被 flush）
        /// - 这样避免了操作系统文件描述符限制导致的 "Too many open files"
        /// </summary>
        private sealed class WriterCache : IDisposable
        {
            private readonly string _tempDir;
            /// <summary>
            /// Shared with Merge; GetChromosomeFilePath adds each new name's path here.
            /// </summary>
            private readonly Dictionary<string, string> _chromosomeFiles;
            private readonly int _maxOpenFiles;
            
            // LRU 缓存：保存最近访问的文件流
            private readonly Dictionary<string, StreamWriter> _recentWriters;

            // LRU 链表（最近访问的在链表头）
            private readonly LinkedList<string> _lruList;

            /// <summary>
            /// 初始化输出管理器。
            /// </summary>
            /// <param name="tempDir">临时目录，用于存储分片文件</param>
            /// <param name="chromosomeFiles">染色体到文件路径的映射（共享）</param>
            /// <param name="maxOpenFiles">最大同时保持打开的文件数（至少 8）</param>
            public WriterCache(string tempDir, 
                                          Dictionary<string, string> chromosomeFiles, 
                                          int maxOpenFiles)
            {
                _tempDir = tempDir;
                _chromosomeFiles = chromosomeFiles;
                // Values below 8 are raised to 8; Merge passes 128.
                _maxOpenFiles = Math.Max(8, maxOpenFiles);  // 至少 8 个
                // Keyed ignoring case, like the shared path map, so both agree on which names are
                // the same.
                _recentWriters = new Dictionary<string, StreamWriter>(StringComparer.OrdinalIgnoreCase);
                _lruList = new LinkedList<string>();
            }

            /// <summary>
            /// 获取染色体的输出文件流（如果不存在则创建，必要时关闭旧流）。
            /// </summary>
            public StreamWriter GetWriter(string chrom)
            {
                // A hit moves the name to the head of the LRU order. MoveToFront uses Find, which
                // walks the list, so its cost grows with the number of open writers.
                if (_recentWriters.TryGetValue(chrom, out StreamWriter existing))
                {
                    // 已经打开，移到 LRU 链表头
                    MoveToFront(chrom);
                    return existing;
                }

                // 第一次打开这个染色体文件，检查容量
                EvictIfNeeded();  // 如果超过限制，关闭最久未使用的

                // 创建输出流（追加模式）
                var stream = new FileStream(
                    GetChromosomeFilePath(_tempDir, chrom, _chromosomeFiles),
                    FileMode.Append,
                    FileAccess.Write,
                    FileShare.Read,
                    1024 * 1024);

                // The stream was opened in append mode, so a name that was evicted and seen again
                // adds to its existing file instead of overwriting earlier lines. The output has
                // no byte-order mark.
                var writer = new StreamWriter(stream, new UTF8Encoding(false), bufferSize: 1024 * 1024);
                // Eviction ran before this file was opened, so the number of open writers never
                // exceeds the limit.
                _recentWriters[chrom] = writer;
                _lruList.AddFirst(chrom);  // 添加到链表头（最近访问）

                return writer;
            }

            /// <summary>
            /// 将染色体标记为最近访问，移到 LRU 链表头。
            /// </summary>
            private void MoveToFront(string chrom)
            {
                var node = _lruList.Find(chrom);
                if (node != null)
                {
                    _lruList.Remove(node);
                    // Re-adding the same node moves it to the head without allocating a new node.
                    _lruList.AddFirst(node);
                }
            }

            /// <summary>
            /// 如果当前打开的文件达到限制，关闭链表尾部（最久未使用的）那个。
            /// </summary>
            private void EvictIfNeeded()
            {
                // Eviction starts only when the open count reaches the limit and closes one writer
                // at a time. Example with limit 8: opening a ninth name first closes the writer at
                // the tail.
                if (_recentWriters.Count < _maxOpenFiles)
                    return;  // 还没达到限制，无需处理

                // 链表尾是最久未使用的
                var lruNode = _lruList.Last;
                if (lruNode == null)
                    return;

                string chrom = lruNode.Value;
                _lruList.RemoveLast();

                if (_recentWriters.TryGetValue(chrom, out StreamWriter writer))
                {
                    // 关闭流（这会 flush 缓冲的数据）
                    // Flushing before Dispose pushes buffered lines to disk, because the file is
                    // later reopened in append mode or read back for sorting. A failed flush would
                    // lose lines, so it reaches the caller; the cache's Dispose still closes this
                    // writer.
                    writer.Flush();

                    try
                    {
                        // The flush above has already succeeded, so an error during Dispose is
                        // ignored.
                        writer.Dispose();
                    }
                    catch { /* 忽略 dispose 错误 */ }

                    // 从缓存中移除
                    _recentWriters.Remove(chrom);
                }
            }

            /// <summary>
            /// 关闭所有打开的文件流并释放资源。
            /// </summary>
            public void Dispose()
            {
                // 关闭所有剩余的流
                // Every writer is closed; the first failed flush is thrown after, as lines are lost.
                Exception failure = null;
                foreach (var kvp in _recentWriters)
                {
                    try
                    {
                        kvp.Value.Flush();
                    }
                    catch (Exception ex) { failure = failure ?? ex; }

                    try
                    {
                        kvp.Value.Dispose();
                    }
                    catch { /* 忽略错误 */ }
                }

                // Clearing both collections turns a second Dispose into a no-op.
                _recentWriters.Clear();
                _lruList.Clear();
                // ExceptionDispatchInfo rethrows the first flush failure with its original stack
                // trace.
                if (failure != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// 多路归并中的一行及其来源文件和排序位置。
        /// </summary>
        private struct MergeEntry
        {
            public string Line;
            /// <summary>
            /// sourceIndex picks the reader that supplies the replacement line. sortKey caches the
            /// parsed position of Line.
            /// </summary>
            public int sourceIndex;
            public int sortKey;
        }
    }
}
