/*
 * Turns a raw data file into key and Record pairs, using either a given format or one found by
 * FormatDetector. ParseRecords is an iterator: no work happens until the result is enumerated, and
 * enumeration starts by replacing Records with a new set whose Header and IsMale it fills as lines
 * go by. Each format has its own rules for header lines, column separators and which columns give
 * symbol, name, position and genotype. After that, every record passes through the same name
 * normalization, male check, NormalizeRecord and key filter. ReadHeaderText applies the same
 * header rules but only returns the leading header lines.
 */
using System;
using System.Collections.Generic;
using App.Strings;

namespace Analysis
{
    public class LineParser
    {
        /// <summary>
        /// The set that ParseRecords fills as it runs: header lines, detected format and male flag.
        /// </summary>
        public RecordSet Records;

        /// <summary>
        /// Collects header lines from the top of the file and stops at the first line that is not
        /// one, so header lines further down are never included. For example, two header lines
        /// followed by a data line return those two lines, each ending in Environment.NewLine.
        /// Unknown, or a file that Autodetect cannot place, gives an empty string.
        /// </summary>
        public string ReadHeaderText(string input, RawDataFormat mode, bool upperKeys = true)
        {
            IEnumerable<string> lines = null;
            string result = string.Empty;

            lines = CompressionUtils.ReadLinesFromFile(input);
            if (mode == RawDataFormat.Autodetect)
            {
                mode = DetectMode(lines);
            }

            if (mode == RawDataFormat.Unknown)
            {
                return string.Empty;
            }

            foreach (string line in lines)
            {
                if (LineFilter.IsFtdnaFamily(mode))
                {
                    if (LineFilter.IsHeaderLine(line, mode))
                    {
                        result = result + line + Environment.NewLine;
                        continue;
                    }
                }
                else if (mode == RawDataFormat.Ftdna11)
                {
                    if (string.IsNullOrWhiteSpace(line.Trim()) || line.StartsWith(StringTable.GetString7()))
                    {
                        result = result + line + Environment.NewLine;
                        continue;
                    }
                }
                else if (mode == RawDataFormat.TwentyThreeAndMe)
                {
                    if (line.StartsWith(StringTable.GetString7()) || line.Trim() == StringTable.GetString45())
                    {
                        result = result + line + Environment.NewLine;
                        continue;
                    }
                }
                else if (mode == RawDataFormat.Ancestry)
                {
                    if (line.StartsWith(StringTable.GetString7()) || line.StartsWith(StringTable.PV()) || line.Trim() == StringTable.GetString45())
                    {
                        result = result + line + Environment.NewLine;
                        continue;
                    }
                }
                else if (mode == RawDataFormat.Geno20)
                {
                    // For Geno20 and DecodeMe, matching lines are skipped rather than collected,
                    // so for those formats the result stays empty.
                    if (line.StartsWith(StringTable.Pv()) == false)
                    {
                        if (line.Trim() == StringTable.GetString45())
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (mode == RawDataFormat.DecodeMe && (line.StartsWith(StringTable.PW()) || line.Trim() == StringTable.GetString45()))
                {
                    continue;
                }

                // The first line that no branch keeps or skips ends the scan.
                return result;
            }

            return result;
        }

        public IEnumerable<KeyValuePair<string, Record>> ParseRecords(string input, RawDataFormat mode, bool upperKeys = true)
        {
            RecordSet recordSet = null;
            IEnumerable<string> lines = null;

            // Records is replaced here, on the first MoveNext, and not when ParseRecords is
            // called, so reading Records before enumerating sees the previous set.
            recordSet = Records = new RecordSet();
            recordSet.IsMale = false;
            recordSet.Entries = new Dictionary<string, Record>();
            lines = CompressionUtils.ReadLinesFromFile(input);
            if (mode == RawDataFormat.Autodetect)
            {
                mode = DetectMode(lines);
                // Format is only set on autodetect; with an explicit mode it keeps the new
                // RecordSet's default.
                recordSet.Format = mode;
            }

            if (mode == RawDataFormat.Unknown)
            {
                // Records stays as the new empty set, with IsMale false and no Header.
                yield break;
            }

            foreach (string line in lines)
            {
                string[] columns = null;
                string symbol = null;
                string name = null;
                string position = null;
                string genotype = null;

                if (LineFilter.IsFtdnaFamily(mode))
                {
                    if (LineFilter.IsHeaderLine(line, mode))
                    {
                        recordSet.Header = recordSet.Header + line + Environment.NewLine;
                        continue;
                    }

                    if (LineFilter.TryParseFields(line, out symbol, out name, out position, out genotype) == false)
                    {
                        continue;
                    }
                }
                else if (mode == RawDataFormat.Ftdna11)
                {
                    if (string.IsNullOrWhiteSpace(line.Trim()) || line.StartsWith(StringTable.GetString7()))
                    {
                        recordSet.Header = recordSet.Header + line + Environment.NewLine;
                        continue;
                    }

                    // One StringTable replacement is applied to the line, and then every character
                    // of another StringTable value acts as a separator. With five or more columns,
                    // columns 3 and 4 are joined, so "A" and "G" give "AG". With exactly four
                    // columns, column 3 is used alone, and with three, genotype stays null.
                    columns = line.Replace(StringTable.GetString217(), StringTable.GetString45()).Split(StringTable.GetString49().ToCharArray());
                    if (columns.Length < 3)
                    {
                        continue;
                    }

                    symbol = columns[0];
                    name = columns[1];
                    position = columns[2];
                    if (columns.Length > 4)
                    {
                        genotype = columns[3] + columns[4];
                    }
                    else if (columns.Length > 3)
                    {
                        genotype = columns[3];
                    }
                }
                else if (mode == RawDataFormat.TwentyThreeAndMe)
                {
                    if (line.StartsWith(StringTable.GetString7()) || line.Trim() == StringTable.GetString45())
                    {
                        recordSet.Header = recordSet.Header + line + Environment.NewLine;
                        continue;
                    }

                    // Only column 3 is taken as genotype; any later columns are ignored.
                    columns = line.Split(StringTable.GetString38().ToCharArray());
                    if (columns.Length < 3)
                    {
                        continue;
                    }

                    symbol = columns[0];
                    name = columns[1];
                    position = columns[2];
                    if (columns.Length > 3)
                    {
                        genotype = columns[3];
                    }
                }
                else if (mode == RawDataFormat.Ancestry)
                {
                    if (line.StartsWith(StringTable.GetString7()) || line.StartsWith(StringTable.PV()) || line.Trim() == StringTable.GetString45())
                    {
                        recordSet.Header = recordSet.Header + line + Environment.NewLine;
                        continue;
                    }

                    columns = line.Split(StringTable.GetString38().ToCharArray());
                    if (columns.Length < 3)
                    {
                        continue;
                    }

                    symbol = columns[0];
                    name = columns[1];
                    // Three specific name values are renamed before the shared NormalizeChromosome
                    // step, so that step receives the renamed values.
                    if (name == StringTable.GetString286())
                    {
                        name = StringTable.GetString285();
                    }
                    else if (name == StringTable.GetString290())
                    {
                        name = StringTable.GetString289();
                    }
                    else if (name == StringTable.GetString284())
                    {
                        name = StringTable.GetString282();
                    }

                    position = columns[2];
                    if (columns.Length > 4)
                    {
                        genotype = columns[3] + columns[4];
                    }
                    else if (columns.Length > 3)
                    {
                        genotype = columns[3];
                    }
                }
                else if (mode == RawDataFormat.Geno20)
                {
                    // Geno20 and DecodeMe header lines are skipped without being added to Header.
                    if (line.StartsWith(StringTable.Pv()) || line.Trim() == StringTable.GetString45())
                    {
                        continue;
                    }

                    columns = line.Split(StringTable.GetString49().ToCharArray());
                    if (columns.Length < 3)
                    {
                        continue;
                    }

                    symbol = columns[0];
                    name = columns[1];
                    // ResolvePosition ignores the symbol and returns one fixed value, so every
                    // Geno20 record starts with the same position, which NormalizeRecord may
                    // replace later. Genotype joins columns 2 and 3.
                    position = ResolvePosition(symbol);
                    if (columns.Length > 3)
                    {
                        genotype = columns[2] + columns[3];
                    }
                }
                else if (mode == RawDataFormat.DecodeMe)
                {
                    if (line.StartsWith(StringTable.PW()) || line.Trim() == StringTable.GetString45())
                    {
                        continue;
                    }

                    columns = line.Split(StringTable.GetString49().ToCharArray());
                    if (columns.Length < 3)
                    {
                        continue;
                    }

                    symbol = columns[0];
                    // DecodeMe reads name from column 2, position from column 3 and genotype from
                    // column 5. A three-column line leaves position and genotype null, and the
                    // null genotype later becomes an empty string.
                    name = columns[2];
                    if (columns.Length > 3)
                    {
                        position = columns[3];
                    }

                    if (columns.Length > 5)
                    {
                        genotype = columns[5];
                    }
                }

                name = NameRules.NormalizeChromosome(name);
                // IsMale only moves from false to true and is never cleared during the parse. The
                // test runs before the key filter, so a record that is later skipped can still set
                // it.
                if (name == StringTable.GetString287() && recordSet.IsMale == false && string.IsNullOrWhiteSpace(genotype) == false && genotype.Contains(StringTable.GetString96()) == false && genotype.Contains(StringTable.GetString41()) == false)
                {
                    recordSet.IsMale = true;
                }

                Record record = new Record();
                record.Chromosome = name;
                // A missing genotype becomes an empty string, so record.Genotype is never null.
                record.Genotype = string.IsNullOrWhiteSpace(genotype) == false ? genotype.Replace(StringTable.GetString41(), StringTable.GetString96()) : string.Empty;
                record.Position = position;
                record.Rsid = symbol;
                NormalizeRecord(record);
                // With upperKeys, the key is the uppercased symbol. Otherwise it is built from
                // chromosome and position, so two records at the same place share a key and the
                // later one can be dropped even when their symbols differ.
                if (upperKeys)
                {
                    // && binds tighter than ||. A record is skipped when its key is already
                    // present, when its symbol is blank, or when its symbol contains the marker
                    // and the mode is not one that LineFilter.HasNoPositionColumn accepts.
                    if (recordSet.Entries.ContainsKey(record.Rsid.ToUpper()) || string.IsNullOrWhiteSpace(record.Rsid) || record.Rsid.Contains(StringTable.GetString78()) && (LineFilter.HasNoPositionColumn(mode)) == false)
                    {
                        continue;
                    }

                    // Duplicate detection relies on Records.Entries, which this method creates
                    // empty and never fills. A repeated key is skipped only when the consumer adds
                    // each yielded pair to Records.Entries before asking for the next one.
                    yield return new KeyValuePair<string, Record>(record.Rsid.ToUpper(), record);
                }
                else
                {
                    string key = string.Format(StringTable.pj(), record.Chromosome, record.Position);
                    if (recordSet.Entries.ContainsKey(key) || string.IsNullOrWhiteSpace(record.Rsid) || record.Rsid.Contains(StringTable.GetString78()) && (LineFilter.HasNoPositionColumn(mode)) == false)
                    {
                        continue;
                    }

                    yield return new KeyValuePair<string, Record>(key, record);
                }
            }
        }

        /// <summary>
        /// Derives position and name from the symbol. Patterns are tried in a fixed order and the
        /// first non-blank match wins. Records that LineFilter.IsComplete accepts, and null records,
        /// are left untouched.
        /// </summary>
        private void NormalizeRecord(Record record)
        {
            if (record != null)
            {
                if (LineFilter.IsComplete(record))
                {
                    return;
                }

                string match;

                // In the first pattern, group 2 sets Position only and the chromosome is left as
                // parsed.
                match = RegexHelper.MatchGroup(StringTable.pK(), record.Rsid, 2, true);
                if (string.IsNullOrWhiteSpace(match) == false)
                {
                    record.Position = match.Trim();
                }
                else
                {
                    // The second and third patterns set Position from group 1 and also force
                    // Chromosome to a fixed StringTable value, one for each pattern.
                    match = RegexHelper.MatchGroup(StringTable.pk(), record.Rsid, 1, true);
                    if (string.IsNullOrWhiteSpace(match) == false)
                    {
                        record.Chromosome = StringTable.GetString287();
                        record.Position = match.Trim();
                    }
                    else
                    {
                        match = RegexHelper.MatchGroup(StringTable.pL(), record.Rsid, 1, true);
                        if (string.IsNullOrWhiteSpace(match) == false)
                        {
                            record.Position = match.Trim();
                            record.Chromosome = StringTable.GetString285();
                        }
                        else
                        {
                            // In the last pattern, the first collected group becomes Chromosome
                            // and the second becomes Position, without trimming; fewer than two
                            // groups leaves the record unchanged.
                            List<string> groups = RegexHelper.CollectGroups(StringTable.pl(), record.Rsid);
                            if (groups != null && groups.Count >= 2)
                            {
                                record.Position = groups[1];
                                record.Chromosome = groups[0];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The symbol parameter is not used, so every call returns the same value.
        /// </summary>
        private string ResolvePosition(string symbol)
        {
            return StringTable.GetString41();
        }

        /// <summary>
        /// Reads the file and hands its lines to DetectMode without parsing any records.
        /// </summary>
        public RawDataFormat DetectModeFromFile(string input)
        {
            return DetectMode(CompressionUtils.ReadLinesFromFile(input));
        }

        /// <summary>
        /// Detection is delegated entirely to FormatDetector.Detect. Callers treat Unknown as an
        /// unreadable format.
        /// </summary>
        public static RawDataFormat DetectMode(IEnumerable<string> lines)
        {
            return FormatDetector.Detect(lines);
        }
    }
}
