/*
 * Compares two whitespace-separated files by key and writes the keys found in both to a
 * tab-separated output file. Export checks its inputs, builds an EntryIndex from each file with
 * LoadIndex, passes both indexes to WriteComparison, then fills a ComparisonTally from the index
 * counts and the number of rows written. Along the way it sends messages through OnStatus and
 * fixed progress steps through OnProgress, and either handler may be left null. The first file
 * sets the output order, while the second is used only for lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Strings;

namespace Analysis
{
    /// <summary>
    /// Export keeps its working data in locals, so the only state between calls is the two handler
    /// fields and one instance can run Export more than once.
    /// </summary>
    public sealed class Exporter
    {
        public ComparisonTally Export(string firstPath, string secondPath, string outputPath)
        {
            // Both inputs are checked before the output path and before any message is sent, so a
            // missing file ends the call with nothing reported and nothing written.
            if (File.Exists(firstPath) == false)
            {
                throw new FileNotFoundException(StringTable.Qv(), firstPath);
            }

            if (File.Exists(secondPath) == false)
            {
                throw new FileNotFoundException(StringTable.QW(), secondPath);
            }

            if (string.IsNullOrWhiteSpace(outputPath))
            {
                throw new ArgumentException(StringTable.Qw(), StringTable.QX());
            }

            ReportStatus(string.Empty);
            ReportStatus(StringTable.Qx());
            ReportStatus(string.Format(global::App.Utilities.Culture.Formatting, StringTable.pT(), Path.GetFileName(firstPath)));
            ReportStatus(string.Format(global::App.Utilities.Culture.Formatting, StringTable.pt(), Path.GetFileName(secondPath)));
            ReportStatus(StringTable.QY());
            // Progress values are fixed stage marks, not measured from file size: 0 before the
            // first load, 35 before the second, 70 before writing and 100 at the end.
            ReportProgress(0, StringTable.Qy());
            EntryIndex firstIndex = LoadIndex(firstPath);
            ReportStatus(string.Format(global::App.Utilities.Culture.Formatting, StringTable.QZ(), firstIndex.EntryCount));
            ReportStatus(StringTable.Qz());
            ReportProgress(35, StringTable.qA());
            EntryIndex secondIndex = LoadIndex(secondPath);
            ReportStatus(string.Format(global::App.Utilities.Culture.Formatting, StringTable.qa(), secondIndex.EntryCount));
            ReportStatus(StringTable.qB());
            ReportProgress(70, StringTable.qb());
            int matchedCount = WriteComparison(firstIndex, secondIndex, outputPath);

            ComparisonTally tally = new ComparisonTally();
            // FirstRowCount and SecondRowCount hold the accepted row counts of the two files.
            // Duplicate keys are counted each time, so these can exceed the number of distinct
            // keys.
            tally.FirstRowCount(firstIndex.EntryCount);
            tally.SecondRowCount(secondIndex.EntryCount);
            tally.MatchedCount(matchedCount);
            // Unmatched is taken from the distinct keys of the first file, not from FirstRowCount.
            // For example, lines for keys a, b, a and c give 3 distinct keys; if 2 rows are
            // written, UnmatchedCount is 1 even though FirstRowCount is 4.
            tally.UnmatchedCount(firstIndex.OrderedKeys.Count - matchedCount);
            ReportStatus(string.Format(global::App.Utilities.Culture.Formatting, StringTable.qC(), tally.MatchedCount()));
            ReportStatus(string.Format(global::App.Utilities.Culture.Formatting, StringTable.qc(), tally.UnmatchedCount()));
            ReportStatus(StringTable.qD());
            ReportProgress(100, StringTable.qd());
            return tally;
        }

        /// <summary>
        /// Lines that start with the StringTable prefix are dropped, and so is any line that does
        /// not split into exactly four columns. A repeated key keeps its first place in
        /// OrderedKeys, but its row is replaced by the later line, and EntryCount counts every
        /// accepted line. For keys a, b, a, OrderedKeys is [a, b], a maps to the third line and
        /// EntryCount is 3.
        /// </summary>
        private static EntryIndex LoadIndex(string path)
        {
            EntryIndex index = new EntryIndex();
            foreach (string line in CompressionUtils.ReadLinesFromFile(path))
            {
                // The prefix test is ordinal and runs on the untrimmed line, so a line with spaces
                // before the prefix is not dropped here and falls through to the column check.
                if (line.StartsWith(StringTable.GetString7(), StringComparison.Ordinal))
                {
                    continue;
                }

                // A null separator array splits on whitespace, and RemoveEmptyEntries merges runs
                // of spaces and tabs, so "k  1\t2 AG" gives the four columns k, 1, 2 and AG.
                var columns = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length != 4)
                {
                    continue;
                }

                string key = columns[0];
                if (index.EntriesByKey.ContainsKey(key) == false)
                {
                    index.OrderedKeys.Add(key);
                }

                index.EntriesByKey[key] = new LookupRow
                {
                    Rsid = key,
                    Chromosome = columns[1],
                    Position = columns[2],
                    Allele = GetInitial(columns[3])
                };
                index.EntryCount = index.EntryCount + 1;
            }

            return index;
        }

        /// <summary>
        /// Writes one row per key that appears in both files with a non-empty allele on each side,
        /// in the first file's order. Returns the number of rows written, not counting the header.
        /// </summary>
        private static int WriteComparison(EntryIndex firstIndex, EntryIndex secondIndex, string outputPath)
        {
            // For a bare file name GetDirectoryName gives no directory, so creation is skipped and
            // the path is used as given. CreateDirectory does nothing when the directory already
            // exists.
            string directory = Path.GetDirectoryName(outputPath);
            if (string.IsNullOrWhiteSpace(directory) == false)
            {
                Directory.CreateDirectory(directory);
            }

            int matchedCount = 0;
            // The encoding is UTF-8 without a byte order mark, and the using block disposes the
            // writer even when a write throws.
            using (StreamWriter writer = CompressionUtils.CreateTextWriter(outputPath, new UTF8Encoding(false), 65536))
            {
                writer.WriteLine(StringTable.PR());
                // Walking OrderedKeys puts the rows in first-seen order of the first file, and
                // keys present only in the second file never appear.
                foreach (string key in firstIndex.OrderedKeys)
                {
                    if (firstIndex.EntriesByKey.TryGetValue(key, out LookupRow first) && secondIndex.EntriesByKey.TryGetValue(key, out LookupRow second) && !string.IsNullOrEmpty(first.Allele) && !string.IsNullOrEmpty(second.Allele))
                    {
                        writer.Write(first.Rsid);
                        writer.Write('\t');
                        writer.Write(first.Chromosome);
                        writer.Write('\t');
                        writer.Write(first.Position);
                        writer.Write('\t');
                        // The two alleles are written back to back with no tab between them. For
                        // example, "A" and "G" give a last column of "AG".
                        writer.Write(first.Allele);
                        writer.WriteLine(second.Allele);
                        matchedCount++;
                    }
                }
            }

            return matchedCount;
        }

        /// <summary>
        /// Returns the first character as a one-character string, or an empty string for null or
        /// empty input.
        /// </summary>
        private static string GetInitial(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value[0].ToString();
        }

        /// <summary>
        /// Sends the message only when a handler is attached; while OnStatus is null, this and
        /// ReportProgress do nothing.
        /// </summary>
        private void ReportStatus(string message)
        {
            if (OnStatus != null)
            {
                OnStatus(message);
            }
        }

        private void ReportProgress(int percent, string stage)
        {
            if (OnProgress != null)
            {
                OnProgress(percent, stage);
            }
        }

        public delegate void MessageHandler(string message);

        public delegate void ProgressHandler(int percent, string stage);

        public MessageHandler OnStatus;

        public ProgressHandler OnProgress;

        /// <summary>
        /// EntriesByKey compares keys ordinally, so keys that differ only in case are separate
        /// entries. OrderedKeys holds each key once in first-seen order, and its Count is the
        /// distinct-key count used for UnmatchedCount.
        /// </summary>
        private sealed class EntryIndex
        {
            private Dictionary<string, LookupRow> entriesByKey;

            private List<string> orderedKeys;

            private int entryCount;

            public EntryIndex()
            {
                EntriesByKey = new Dictionary<string, LookupRow>(StringComparer.Ordinal);
                OrderedKeys = new List<string>();
            }

            public Dictionary<string, LookupRow> EntriesByKey
            {
                get
                {
                    return entriesByKey;
                }
                private set
                {
                    entriesByKey = value;
                }
            }

            public List<string> OrderedKeys
            {
                get
                {
                    return orderedKeys;
                }
                private set
                {
                    orderedKeys = value;
                }
            }

            public int EntryCount
            {
                get
                {
                    return entryCount;
                }
                set
                {
                    entryCount = value;
                }
            }
        }

        /// <summary>
        /// Holds one accepted line of a file. Every value stays the string that was read, and
        /// Position is not parsed into a number.
        /// </summary>
        private sealed class LookupRow
        {
            private string rsid;

            private string chromosome;

            private string position;

            private string allele;

            public string Rsid
            {
                get
                {
                    return rsid;
                }
                set
                {
                    rsid = value;
                }
            }

            public string Chromosome
            {
                get
                {
                    return chromosome;
                }
                set
                {
                    chromosome = value;
                }
            }

            public string Position
            {
                get
                {
                    return position;
                }
                set
                {
                    position = value;
                }
            }

            public string Allele
            {
                get
                {
                    return allele;
                }
                set
                {
                    allele = value;
                }
            }
        }
    }
}
