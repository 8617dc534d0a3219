/*
 * Writes a RecordSet of genotype records to a text file in the layout of its RawDataFormat, and
 * can first fill target genotypes from a second RecordSet. WriteRecords does the main work. It
 * writes any stored header text, then an optional column header from WriteHeader, then the records
 * in an order taken from SortByPosition or SortByName. Before each line it rewrites the chromosome
 * label and genotype for the format. MergeAndWrite and MergeByName copy genotypes from source into
 * matching target records and then pass the target to WriteRecords. Records are changed in place
 * while being written, so callers see the rewritten chromosome and genotype values afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Strings;
using App.Utilities;

namespace Analysis
{
    public static class ExportWriter
    {

        /// <summary>
        /// Removes every trailing character found in Environment.NewLine, so on Windows both "\r"
        /// and "\n" are stripped in any order. Blank or whitespace-only text becomes empty.
        /// </summary>
        private static string TrimTrailingNewLines(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            return text.TrimEnd(Environment.NewLine.ToCharArray());
        }

        /// <summary>
        /// Orders by chromosome rank, then by numeric position. A record with an unranked
        /// chromosome and one with a non-numeric position both get 0, so each sorts first within
        /// its level.
        /// </summary>
        private static IOrderedEnumerable<KeyValuePair<string, Record>> SortByPosition(RecordSet records)
        {
            return records.Entries.OrderBy(entry => GetChromosomeRank(entry)).ThenBy(entry => GetPositionValue(entry));
        }

        /// <summary>
        /// Orders by rsid alone with the default string comparer; chromosome and position play no
        /// part.
        /// </summary>
        private static IOrderedEnumerable<KeyValuePair<string, Record>> SortByName(RecordSet records)
        {
            return from entry in records.Entries orderby entry.Value.Rsid select entry;
        }

        /// <summary>
        /// A numeric label ranks by its value, e.g. "7" gives 7. Four labels from the string table
        /// are matched case-insensitively and rank 23 to 26, after the numbered ones. Any other
        /// label ranks 0 and sorts ahead of chromosome 1.
        /// </summary>
        private static int GetChromosomeRank(KeyValuePair<string, Record> entry)
        {
            int rank = 0;
            if (int.TryParse(entry.Value.Chromosome, out rank))
            {
                return rank;
            }

            if (entry.Value.Chromosome.Equals(StringTable.GetString285(), StringComparison.OrdinalIgnoreCase))
            {
                return 23;
            }

            if (entry.Value.Chromosome.Equals(StringTable.GetString287(), StringComparison.OrdinalIgnoreCase))
            {
                return 24;
            }

            if (entry.Value.Chromosome.Equals(StringTable.GetString289(), StringComparison.OrdinalIgnoreCase))
            {
                return 25;
            }

            if (entry.Value.Chromosome.Equals(StringTable.GetString282(), StringComparison.OrdinalIgnoreCase))
            {
                return 26;
            }

            return 0;
        }

        /// <summary>
        /// A blank position, or one that StringExtensions.IsNumeric rejects, maps to 0 instead of
        /// reaching Convert, so it sorts before every real position on the same chromosome.
        /// </summary>
        private static ulong GetPositionValue(KeyValuePair<string, Record> entry)
        {
            if (string.IsNullOrWhiteSpace(entry.Value.Position) || !StringExtensions.IsNumeric(entry.Value.Position))
            {
                return 0;
            }

            return Convert.ToUInt64(entry.Value.Position);
        }

        public static void WriteRecords(RecordSet records, string path, bool writeHeader, bool collapseLongGenotypes = true, bool includeNoCalls = true)
        {
            using (StreamWriter writer = CompressionUtils.CreateTextWriter(path, null, 65536))
            {
                // The stored header is written first, ahead of any column header, with trailing
                // line breaks removed so that WriteLine adds exactly one.
                if (!string.IsNullOrWhiteSpace(records.Header))
                {
                    writer.WriteLine(TrimTrailingNewLines(records.Header));
                }

                if (writeHeader)
                {
                    WriteHeader(writer, records.Format);
                }

                IOrderedEnumerable<KeyValuePair<string, Record>> sorted = null;
                // Only one format is ordered by rsid; every other format is ordered by chromosome
                // and then position.
                if (records.Format != RawDataFormat.DiyDodecad)
                {
                    sorted = SortByPosition(records);
                }
                else
                {
                    sorted = SortByName(records);
                }

                // OrderBy computes all sort keys before it yields the first record, so chromosome
                // labels rewritten inside this loop do not change the output order.
                foreach (KeyValuePair<string, Record> entry in sorted)
                {
                    string firstAllele = string.Empty;
                    string secondAllele = string.Empty;
                    // A blank genotype is written back into the record as NoCall before the
                    // no-call filter and the format handling run.
                    if (string.IsNullOrWhiteSpace(entry.Value.Genotype))
                    {
                        entry.Value.Genotype = NameRules.NoCall;
                    }

                    // When includeNoCalls is false, no-call records are skipped before any format
                    // handling, so they are neither written nor rewritten.
                    if (!includeNoCalls && NameRules.IsNoCall(entry.Value.Genotype))
                    {
                        continue;
                    }

                    // A record whose rsid equals this table string, compared case-insensitively,
                    // is never written. Formats that have no case in this switch write no record
                    // lines at all.
                    if (!string.Equals(entry.Value.Rsid, StringTable.GetString351(), StringComparison.OrdinalIgnoreCase))
                    {
                        switch (records.Format)
                        {
                            case RawDataFormat.Ftdna10:
                            case RawDataFormat.Ftdna11:
                            case RawDataFormat.Ftdna30:
                                {
                                    // For these three formats, a record is dropped when its
                                    // chromosome equals any of these five table strings. The
                                    // comparison is ordinal and case-sensitive, unlike the one in
                                    // GetChromosomeRank.
                                    if (entry.Value.Chromosome == StringTable.GetString287() || entry.Value.Chromosome == StringTable.GetString283() || entry.Value.Chromosome == StringTable.GetString282() || entry.Value.Chromosome == StringTable.GetString288() || entry.Value.Chromosome == StringTable.GetString290())
                                    {
                                        continue;
                                    }

                                    if (entry.Value.Chromosome == StringTable.GetString286())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString285();
                                    }
                                    else if (entry.Value.Chromosome == StringTable.GetString288())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString287();
                                    }

                                    // The fields are joined with one separator string, and the
                                    // whole line is wrapped in the same string at both ends. In
                                    // the genotype, one table string is replaced by another before
                                    // writing.
                                    writer.WriteLine(StringTable.GetString217() + entry.Value.Rsid + StringTable.GetString1605() + entry.Value.Chromosome + StringTable.GetString1605() + entry.Value.Position + StringTable.GetString1605() + entry.Value.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()) + StringTable.GetString217());
                                    break;
                                }

                            case RawDataFormat.Ftdna20:
                            case RawDataFormat.MyHeritage20:
                                {
                                    // The chromosome is normalized through NameRules and stored
                                    // back into the record. The line is then written through a
                                    // composite format string that takes rsid, chromosome,
                                    // position and genotype as arguments 0 to 3.
                                    entry.Value.Chromosome = NameRules.NormalizeChromosome(entry.Value.Chromosome);
                                    writer.WriteLine(StringTable.GetString1646(), entry.Value.Rsid, entry.Value.Chromosome, entry.Value.Position, entry.Value.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()));
                                    break;
                                }

                            case RawDataFormat.TwentyThreeAndMe:
                            case RawDataFormat.DiyDodecad:
                                {
                                    entry.Value.Chromosome = NameRules.NormalizeChromosome(entry.Value.Chromosome);
                                    // When collapsing is requested, a genotype longer than two
                                    // characters is replaced by one of two table strings chosen by
                                    // length parity. For example, length 4 gives GetString1567 and
                                    // length 3 gives GetString1568.
                                    if (entry.Value.Genotype.Length > 2 & collapseLongGenotypes)
                                    {
                                        entry.Value.Genotype = entry.Value.Genotype.Length % 2 == 0 ? StringTable.GetString1567() : StringTable.GetString1568();
                                    }

                                    // In columns Slot24, Slot25 and Slot26 only the first genotype
                                    // character is kept, e.g. "AA" becomes "A". This runs after
                                    // the collapse above, so a collapsed value in those columns is
                                    // also cut to one character.
                                    if (entry.Value.Genotype.Length >= 2)
                                    {
                                        if (entry.Value.Column == Column.Slot24 || entry.Value.Column == Column.Slot26 || entry.Value.Column == Column.Slot25)
                                        {
                                            entry.Value.Genotype = entry.Value.Genotype[0] + string.Empty;
                                        }
                                    }

                                    // Outside those three columns, a one-character genotype is
                                    // doubled, e.g. "A" becomes "AA".
                                    if (entry.Value.Genotype.Length == 1 && entry.Value.Column != Column.Slot24 && entry.Value.Column != Column.Slot26 && entry.Value.Column != Column.Slot25)
                                    {
                                        entry.Value.Genotype = entry.Value.Genotype + entry.Value.Genotype;
                                    }

                                    writer.WriteLine(entry.Value.Rsid + StringTable.GetString38() + entry.Value.Chromosome + StringTable.GetString38() + entry.Value.Position + StringTable.GetString38() + entry.Value.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()));
                                    break;
                                }

                            case RawDataFormat.Ancestry:
                                {

                                    // After normalization, four labels are mapped to other table
                                    // strings. Two different labels both map to GetString284.
                                    entry.Value.Chromosome = NameRules.NormalizeChromosome(entry.Value.Chromosome);
                                    if (entry.Value.Chromosome == StringTable.GetString285())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString286();
                                    }
                                    else if (entry.Value.Chromosome == StringTable.GetString287())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString288();
                                    }
                                    else if (entry.Value.Chromosome == StringTable.GetString289())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString290();
                                    }
                                    else if (entry.Value.Chromosome == StringTable.GetString282() || entry.Value.Chromosome == StringTable.GetString283())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString284();
                                    }

                                    // The genotype is split into two allele columns. The
                                    // replacement here runs from GetString96 to GetString41, the
                                    // reverse of the other formats. A one-character genotype
                                    // leaves the second allele column empty.
                                    firstAllele = entry.Value.Genotype[0].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                                    secondAllele = string.Empty;
                                    if (entry.Value.Genotype.Length > 1)
                                    {
                                        secondAllele = entry.Value.Genotype[1].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                                    }

                                    writer.WriteLine(entry.Value.Rsid + StringTable.GetString38() + entry.Value.Chromosome + StringTable.GetString38() + entry.Value.Position + StringTable.GetString38() + firstAllele + StringTable.GetString38() + secondAllele);
                                    break;
                                }

                            // This format skips NameRules normalization and maps three label
                            // groups to other table strings. It writes no position column, only
                            // rsid, chromosome and two alleles joined by GetString49.
                            case RawDataFormat.Geno20:
                                {
                                    if (entry.Value.Chromosome == StringTable.GetString286())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString285();
                                    }
                                    else if (entry.Value.Chromosome == StringTable.GetString288())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString287();
                                    }
                                    else if (entry.Value.Chromosome == StringTable.GetString284() || entry.Value.Chromosome == StringTable.GetString283())
                                    {
                                        entry.Value.Chromosome = StringTable.GetString1606();
                                    }

                                    firstAllele = entry.Value.Genotype[0].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                                    secondAllele = string.Empty;
                                    if (entry.Value.Genotype.Length > 1)
                                    {
                                        secondAllele = entry.Value.Genotype[1].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                                    }

                                    writer.WriteLine(entry.Value.Rsid + StringTable.GetString49() + entry.Value.Chromosome + StringTable.GetString49() + firstAllele + StringTable.GetString49() + secondAllele);
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Target records are matched by upper-cased rsid. When matchByName is false they are
        /// matched by chromosome, a table separator and upper-cased position instead.
        /// source.Entries must be keyed the same way for any lookup to hit. A match copies the
        /// source genotype, or NoCall when the source genotype is blank; unmatched target records
        /// keep their genotype.
        /// </summary>
        public static void MergeAndWrite(RecordSet source, RecordSet target, string path, bool writeHeader, bool matchByName = true, bool collapseLongGenotypes = true)
        {

            foreach (KeyValuePair<string, Record> entry in target.Entries)
            {
                string key = string.Empty;
                if (matchByName)
                {
                    key = entry.Value.Rsid.ToUpper();
                }
                else
                {
                    key = entry.Value.Chromosome + StringTable.GetString352() + entry.Value.Position.ToUpper();
                }

                if (source.Entries.ContainsKey(key))
                {
                    Record match = source.Entries[key];
                    if (!string.IsNullOrWhiteSpace(match.Genotype))
                    {
                        entry.Value.Genotype = match.Genotype;
                    }
                    else
                    {
                        entry.Value.Genotype = NameRules.NoCall;
                    }
                }
            }

            // Entries are rebuilt keyed by upper-invariant rsid, keeping the first record of each
            // group in enumeration order. Records that share an rsid in any letter case are
            // therefore reduced to one before writing.
            target.Entries = target.Entries.Select(pair => pair.Value).GroupBy(record => (record.Rsid.ToUpperInvariant())).ToDictionary(group => group.Key, group => group.FirstOrDefault());
            // includeNoCalls keeps its default, so no-call records are written.
            WriteRecords(target, path, writeHeader, collapseLongGenotypes);
        }

        /// <summary>
        /// Copies genotypes the same way as MergeAndWrite, but always keys by upper-cased rsid and
        /// does not collapse duplicate rsids.
        /// </summary>
        public static void MergeByName(RecordSet source, RecordSet target, string path, bool writeHeader, bool collapseLongGenotypes = true)
        {
            foreach (KeyValuePair<string, Record> entry in target.Entries)
            {
                if (source.Entries.ContainsKey(entry.Value.Rsid.ToUpper()))
                {
                    Record match = source.Entries[entry.Value.Rsid.ToUpper()];
                    if (!string.IsNullOrWhiteSpace(match.Genotype))
                    {
                        entry.Value.Genotype = match.Genotype;
                    }
                    else
                    {
                        entry.Value.Genotype = NameRules.NoCall;
                    }
                }
            }

            WriteRecords(target, path, writeHeader, collapseLongGenotypes);
        }

        /// <summary>
        /// Writes one column-header line per format, and several formats share the same line.
        /// Formats with no case here, including the one ordered by rsid, get no header line.
        /// </summary>
        private static void WriteHeader(StreamWriter writer, RawDataFormat format)
        {
            switch (format)
            {
        
            case RawDataFormat.Ftdna10:
            case RawDataFormat.Ftdna20:
            case RawDataFormat.MyHeritage20:
                {
                    writer.WriteLine(StringTable.GetString1593());
                    break;
                }

            case RawDataFormat.Ftdna30:
                {
                    writer.WriteLine(StringTable.GetString1647());
                    break;
                }

            case RawDataFormat.TwentyThreeAndMe:
                {
                    writer.WriteLine(StringTable.GetString1594());
                    break;
                }

            case RawDataFormat.Ancestry:
                {
                    writer.WriteLine(StringTable.GetString1595());
                    break;
                }

     
                    case RawDataFormat.Geno20:
                {
                    writer.WriteLine(StringTable.GetString1596());
                    break;
                }
            }
        }
    }
}
