/*
 * Merges two genotype files into one output in a chosen import format. Reference records are kept,
 * their no-call genotypes are filled from the other file, and records found only in the other file
 * can be added. The streaming path loads only the reference into a dictionary, reads the other
 * file record by record, sorts the merged list by chromosome then position, and writes it through
 * RecordWriter. The in-memory path loads both files as RecordSets, combines them with
 * CombineRecords and writes through ExportWriter. CompareLargeFiles picks a path by combined file
 * size, while CompareFiles always streams; progress and status go to the two public delegate
 * fields and are dropped when those are null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Strings;
using App.Utilities;

namespace Analysis
{
    public class FileComparer
    {
        /// <summary>
        /// Holds chromosome sort ranks by exact label for the life of the instance, so each label
        /// is ranked once across all records and calls. 30 is only the initial capacity.
        /// </summary>
        private Dictionary<string, int> chromosomeOrderCache = new Dictionary<string, int>(30);
        /// <summary>
        /// If either file is missing, only a status message is produced and no output is written.
        /// Otherwise the file names and the format are reported before streaming starts.
        /// </summary>
        public void CompareFiles(string referencePath, string otherPath, string outputPath, bool addMissing, ImportFormat format, bool matchByName = true)
        {
            if (File.Exists(referencePath) && File.Exists(otherPath))
            {
                ReportStatus(string.Empty);
                ReportStatus(StringTable.GetString1648());
                if (addMissing)
                {
                    ReportStatus(StringTable.GetString1649());
                }

                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1650(), Path.GetFileName(referencePath)));
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1651(), Path.GetFileName(otherPath)));
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1652(), NameRules.ToText(format)));
                CompareStreaming(referencePath, otherPath, outputPath, addMissing, format, matchByName);
            }
            else
            {
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1653(), referencePath, otherPath));
            }
        }

        /// <summary>
        /// Progress runs in fixed bands: loading the reference reports 0 to 35, merging 40 to 70,
        /// sorting 70 to 75 and writing 75 to 100.
        /// </summary>
        private void CompareStreaming(string referencePath, string otherPath, string outputPath, bool addMissing, ImportFormat format, bool matchByName)
        {
            ReportStatus(StringTable.GetString1654());
            ReportProgress(0, StringTable.GetString1655());
            Dictionary<string, Record> reference = LoadReference(referencePath, matchByName);
            ReportStatus(StringTable.GetString1656());
            ReportProgress(40, StringTable.GetString1657());
            MergeAndWriteStreaming(reference, otherPath, outputPath, addMissing, format, matchByName);
            ReportStatus(StringTable.GetString1658());
            ReportProgress(100, StringTable.GetString1659());
        }

        /// <summary>
        /// Keys are upper-invariant rsids, or chromosome, a table separator and position when
        /// matchByName is false. A later record with the same key overwrites the earlier one,
        /// though recordCount counts both.
        /// </summary>
        private Dictionary<string, Record> LoadReference(string path, bool matchByName)
        {
            int callCount = 0;
            Dictionary<string, Record> records = new Dictionary<string, Record>(700000);
            long recordCount = 0;
            using (LineReader reader = new LineReader(path, RawDataFormat.Autodetect, matchByName))
            {
                reader.Progress += (percent, count, inputLine) =>
                {
                    // Only every tenth callback is forwarded, starting with the first. Percent is
                    // scaled into the 0 to 35 band, e.g. 50 becomes 17; recordCount is captured,
                    // so the message shows the running count.
                    if (callCount++ % 10 == 0)
                    {
                        int progress = (int)(percent * 0.35);
                        ReportProgress(progress, string.Format(Culture.Formatting, StringTable.GetString2110(), recordCount));
                        ReportStatus(string.Format(Culture.Formatting, StringTable.GetString2111(), percent, recordCount));
                    }
                };

                foreach (Record record in reader.ReadEntries())
                {
                    string key;
                    if (matchByName)
                    {
                        key = record.Rsid.ToUpperInvariant();
                    }
                    else
                    {
                        key = record.Chromosome + StringTable.GetString352() + record.Position;
                    }

                    records[key] = record;
                    recordCount++;
                }
            }

            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1660(), recordCount));
            ReportProgress(35, string.Format(Culture.Formatting, StringTable.GetString1661(), recordCount));
            return records;
        }

        /// <summary>
        /// Reference records are updated in place. A match replaces the reference genotype only
        /// when that genotype is a no-call, so called reference genotypes are never overwritten.
        /// Records with no match are collected only when addMissing is set.
        /// </summary>
        private void MergeAndWriteStreaming(Dictionary<string, Record> reference, string otherPath, string outputPath, bool addMissing, ImportFormat format, bool matchByName)
        {
            ReportStatus(StringTable.GetString1662());
            ReportProgress(40, StringTable.GetString1663());
            int callCount = 0;
            long readCount = 0;
            long newCount = 0;
            long updatedCount = 0;
            Dictionary<string, Record> additions = new Dictionary<string, Record>();
            using (LineReader reader = new LineReader(otherPath, RawDataFormat.Autodetect, matchByName))
            {
                reader.Progress += (percent, count, inputLine) =>
                {
                    if (callCount++ % 10 == 0)
                    {
                        // The reader's percent is mapped into the 40 to 70 band, e.g. 50 becomes
                        // 55.
                        int progress = 40 + (int)(percent * 0.3);
                        ReportProgress(progress, string.Format(Culture.Formatting, StringTable.GetString2112(), readCount, newCount));
                        ReportStatus(string.Format(Culture.Formatting, StringTable.GetString2113(), percent, readCount, newCount, updatedCount));
                    }
                };

                foreach (Record record in reader.ReadEntries())
                {
                    string refKey;
                    if (matchByName)
                    {
                        refKey = record.Rsid.ToUpperInvariant();
                    }
                    else
                    {
                        refKey = record.Chromosome + StringTable.GetString352() + record.Position;
                    }

                    Record existing;
                    readCount++;
                    if (reference.TryGetValue(refKey, out existing))
                    {
                        if (existing != null && NameRules.IsNoCall(existing.Genotype))
                        {
                            existing.Genotype = record.Genotype;
                            updatedCount++;
                        }
                    }
                    else if (addMissing)
                    {
                        // A repeated key in the other file keeps its last record, while newCount
                        // counts every occurrence, so the reported number of additions can exceed
                        // the records actually added.
                        additions[refKey] = record;
                        newCount++;
                    }
                }
            }

            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1664(), readCount));
            if (updatedCount > 0)
            {
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1665(), updatedCount));
            }

            if (addMissing && newCount > 0)
            {
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1666(), newCount));
            }

            ReportStatus(StringTable.GetString1667());
            ReportProgress(70, StringTable.GetString1668());
            List<Record> merged = new List<Record>(reference.Values);
            if (addMissing && additions.Count > 0)
            {
                merged.AddRange(additions.Values);
            }

            ReportStatus(StringTable.GetString1669());

            // Each record's chromosome rank and numeric position are computed once here rather
            // than inside the comparison. A blank or unparsable position stays 0 and sorts first
            // on its chromosome.
            var sortData = new List<(Record item, int chromOrder, long posOrder)>(merged.Count);
            foreach (Record item in merged)
            {
                int order = GetChromosomeOrder(item.Chromosome);
                long posOrder = 0;
                if (!string.IsNullOrEmpty(item.Position))
                {
                    long.TryParse(item.Position, out posOrder);
                }
                sortData.Add((item, order, posOrder));
            }

            ReportStatus(StringTable.GetString1670());
            // List.Sort is not stable, so records with equal chromosome rank and position have no
            // guaranteed relative order.
            sortData.Sort((first, second) => {
                int chromCompare = first.chromOrder.CompareTo(second.chromOrder);
                if (chromCompare != 0)
                    return chromCompare;
                return first.posOrder.CompareTo(second.posOrder);
            });

            // The sorted records are copied back into merged, which the write loop then reuses.
            merged.Clear();
            merged.Capacity = sortData.Count;
            foreach (var sorted in sortData)
            {
                merged.Add(sorted.item);
            }

            ReportProgress(75, StringTable.GetString1671());

            ReportStatus(StringTable.GetString1672());
            ReportProgress(75, StringTable.GetString1673());

            long writtenCount = 0;
            long totalCount = merged.Count;
            int writeCount = 0;

            using (RecordWriter writer = new RecordWriter(outputPath, format, true, true, true))
            {
                // The primary label is written raw before the column header, so it becomes the
                // first line of the output.
                writer.WriteRaw(Schema.GetPrimaryLabel(format));
                writer.WriteHeader();
                foreach (Record record in merged)
                {
                    writer.Write(record);
                    writtenCount++;
                    // writeCount starts at 0, so progress is reported on the first record and then
                    // on every 50000th. totalCount is at least 1 inside the loop, so the division
                    // is defined. For example, 50001 of 100000 written gives 75 + 12 = 87.
                    if (writeCount++ % 50000 == 0)
                    {
                        int progress = 75 + (int)(writtenCount * 25.0 / totalCount);
                        ReportProgress(progress, string.Format(Culture.Formatting, StringTable.GetString1674(), writtenCount));
                        ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1675(), writtenCount));
                    }
                }
            }

            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1676(), writtenCount));
            ReportProgress(100, StringTable.GetString1677());
        }

        /// <summary>
        /// Lookups use the exact string, so "x" and "X" are cached separately even though they
        /// compute the same rank.
        /// </summary>
        private int GetChromosomeOrder(string chromosome)
        {
            int order;
            if (this.chromosomeOrderCache.TryGetValue(chromosome, out order))
            {
                return order;
            }

            order = this.ComputeChromosomeOrder(chromosome);
            this.chromosomeOrderCache[chromosome] = order;
            return order;
        }

        /// <summary>
        /// Blank labels rank int.MaxValue and sort last, and numeric labels rank by their value.
        /// Single letters X, Y and M rank 23, 24 and 26 in either case, and two-character labels
        /// matching two table strings rank 25 and 26. Anything else also ranks int.MaxValue.
        /// </summary>
        private int ComputeChromosomeOrder(string chromosome)
        {
            if (string.IsNullOrWhiteSpace(chromosome))
            {
                return int.MaxValue;
            }

            int number;
            if (int.TryParse(chromosome, out number))
            {
                return number;
            }

            if (chromosome.Length == 1)
            {
                char letter = chromosome[0];
                if (letter == 'X' || letter == 'x')
                {
                    return 23;
                }

                if (letter == 'Y' || letter == 'y')
                {
                    return 24;
                }

                if (letter == 'M' || letter == 'm')
                {
                    return 26;
                }
            }
            else if (chromosome.Length == 2)
            {
                if (chromosome.Equals(StringTable.GetString289(), StringComparison.OrdinalIgnoreCase))
                {
                    return 25;
                }

                if (chromosome.Equals(StringTable.GetString282(), StringComparison.OrdinalIgnoreCase))
                {
                    return 26;
                }
            }

            return int.MaxValue;
        }

        private void ReportStatus(string message)
        {
            if (this.StatusReporter != null)
            {
                this.StatusReporter(message);
            }
        }

        private void ReportProgress(int percent, string message)
        {
            if (this.ProgressReporter != null)
            {
                this.ProgressReporter(percent, message);
            }
        }

        /// <summary>
        /// The combined set holds the same Record objects as reference, so changing a genotype in
        /// combined also changes the reference record. An entry from other is added only with
        /// addMissing and only when its upper-cased key is absent from reference. Otherwise the
        /// other genotype replaces the reference one when that is blank or contains either of two
        /// table strings.
        /// </summary>
        public RecordSet CombineRecords(RecordSet reference, RecordSet other, bool addMissing)
        {
            RecordSet combined = new RecordSet();
            combined.Header = reference.Header;
            combined.Entries = new Dictionary<string, Record>();
            int addedCount = 0;
            foreach (KeyValuePair<string, Record> entry in reference.Entries)
            {
                combined.Entries.Add(entry.Key, entry.Value);
            }

            foreach (KeyValuePair<string, Record> entry in other.Entries)
            {
                if (!reference.Entries.ContainsKey(entry.Key.ToUpper()))
                {
                    if (addMissing)
                    {
                        addedCount++;
                        combined.Entries.Add(entry.Key, entry.Value);
                    }
                }
                else
                {
                    Record existing = reference.Entries[entry.Key];
                    if (existing is not null)
                    {
                        if (string.IsNullOrWhiteSpace(existing.Genotype) || existing.Genotype.Contains(StringTable.GetString303()) || existing.Genotype.Contains(StringTable.GetString41()))
                        {
                            combined.Entries[entry.Key].Genotype = entry.Value.Genotype;
                        }
                    }
                }
            }

            if (addMissing)
            {
                this.ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1678(), addedCount));
            }

            return combined;
        }

        /// <summary>
        /// The two sizes are summed and divided by 1048576 with integer division, e.g. 300 MB plus
        /// 250.5 MB gives 550. Only totals strictly above thresholdMegabytes are streamed, so
        /// exactly 500 with the default stays in memory.
        /// </summary>
        public void CompareLargeFiles(string referencePath, string otherPath, string outputPath, bool addMissing, ImportFormat format, bool matchByName = true, long thresholdMegabytes = 500L)
        {
            if (File.Exists(referencePath) && File.Exists(otherPath))
            {
                long referenceSize = new FileInfo(referencePath).Length;
                long otherSize = new FileInfo(otherPath).Length;
                long totalMegabytes = (referenceSize + otherSize) / 1048576L;
                ReportStatus(string.Empty);
                ReportStatus(StringTable.GetString1648());
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1679(), totalMegabytes));
                if (totalMegabytes > thresholdMegabytes)
                {
                    ReportStatus(StringTable.GetString1680());
                    CompareStreaming(referencePath, otherPath, outputPath, addMissing, format, matchByName);
                }
                else
                {
                    ReportStatus(StringTable.GetString1681());
                    this.CompareInMemory(referencePath, otherPath, outputPath, addMissing, format, matchByName);
                }
            }
            else
            {
                ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1653(), referencePath, otherPath));
            }
        }

        /// <summary>
        /// Loader auto-detects the format of both files. The combined set's header and
        /// RawDataFormat are then replaced with those for the requested import format before
        /// ExportWriter writes it with a column header and long-genotype collapsing.
        /// </summary>
        private void CompareInMemory(string referencePath, string otherPath, string outputPath, bool addMissing, ImportFormat format, bool matchByName)
        {
            Loader loader = new Loader();
            RecordSet reference = loader.Load(referencePath, RawDataFormat.Autodetect, matchByName, null);
            RecordSet other = loader.Load(otherPath, RawDataFormat.Autodetect, matchByName, null);
            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1682(), NameRules.ToText(reference.Format)));
            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1683(), NameRules.ToText(other.Format)));
            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1660(), reference.Entries.Keys.Count));
            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1664(), other.Entries.Keys.Count));
            RecordSet combined = this.CombineRecords(reference, other, addMissing);
            combined.Header = Schema.GetPrimaryLabel(format);
            combined.Format = ColumnMap.ForFormat(format);
            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1684(), outputPath));
            ExportWriter.WriteRecords(combined, outputPath, true, true);
            ReportStatus(string.Format(Culture.Formatting, StringTable.GetString1685(), combined.Entries.Keys.Count));
        }

        /// <summary>
        /// Optional: assign it before calling a compare method to receive status lines;
        /// ReportStatus drops them when it is null.
        /// </summary>
        public FileComparer.StatusCallback StatusReporter;

        /// <summary>
        /// Receives a percentage from 0 to 100 together with a message; ReportProgress drops
        /// updates when it is null.
        /// </summary>
        public FileComparer.ProgressCallback ProgressReporter;

        public delegate void StatusCallback(string message);

        public delegate void ProgressCallback(int percent, string message);
    }
}
