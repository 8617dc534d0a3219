/*
 * Reads raw genotype text files line by line into Record objects, and writes Record objects back
 * out as text in a chosen column layout. LineReader opens the file handle that
 * CompressionUtils.ResolveToTempCopy returns. When asked to, it detects the layout from up to 100
 * leading lines. It then parses each line by layout, filling in a missing chromosome or position
 * from rsid patterns and, failing those, from a record index opened only when first needed.
 * ReadEntries and ReadNext share one reader and one record counter, so records come out in file
 * order whichever is called. RecordWriter maps each record's chromosome and genotype to the target
 * layout and writes one line per record, with an optional header written through WriteHeader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Strings;

namespace Analysis;

/// <summary>
/// Owns the chain fileStream → bufferedStream → reader plus the resolved file handle. Dispose
/// releases all four.
/// </summary>
public class LineReader : IDisposable
{
    private FileStream fileStream;
    private BufferedStream bufferedStream;
    private StreamReader reader;
    private RawDataFormat format;
    private bool enableProgress;
    /// <summary>
    /// The streams read this handle's path, and Dispose releases it last.
    /// </summary>
    private CompressionUtils.TempFileHandle tempFile;
    /// <summary>
    /// Byte length captured at open, used as the denominator of the progress percentage. A length
    /// of 0 reports 0 instead of dividing.
    /// </summary>
    private long fileLength;
    private long position;
    /// <summary>
    /// Progress is reported each time recordCount is a multiple of this value. The constructor sets
    /// it to 5000.
    /// </summary>
    private int progressStep;
    /// <summary>
    /// Counts only lines that parsed to a Record, across both ReadEntries and ReadNext. Skipped
    /// lines leave it unchanged. So while it sits on a multiple of progressStep, including 0 at the
    /// start, every skipped line reports progress again.
    /// </summary>
    private int recordCount;
    /// <summary>
    /// Created on first use in ResolveFromCache, so reads that never need a lookup never open
    /// cachePath.
    /// </summary>
    private RecordIndex cache;
    private string cachePath;

    /// <summary>
    /// Raised with (percent, 100, text) while reading. Exceptions from handlers are swallowed
    /// inside the read loops but not from the final 100% call.
    /// </summary>
    public event Action<int, int, string> Progress;

    public RawDataFormat Format => format;

    /// <summary>
    /// Opens the file at once, so construction throws on an unusable path. Passing any format other
    /// than Autodetect skips detection.
    /// </summary>
    public LineReader(string fileName, RawDataFormat format = RawDataFormat.Autodetect, bool enableProgress = true)
    {
        this.format = format;
        this.enableProgress = enableProgress;
        progressStep = 5000;
        // Only the path is built here. The index file itself is opened by ResolveFromCache.
        cachePath = Path.Combine(AppPaths.GetAppDirectory(), StringTable.GetCacheFileName());
        Open(fileName);
    }

    private void Open(string fileName)
    {
        try
        {
            tempFile = CompressionUtils.ResolveToTempCopy(fileName);
            string path = tempFile.GetPath();
            fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            bufferedStream = new BufferedStream(fileStream);
            reader = new StreamReader(bufferedStream);
            fileLength = fileStream.Length;
            // Detection replaces Autodetect with the detected value, so Format reports the result
            // afterwards.
            if (format == RawDataFormat.Autodetect)
            {
                format = DetectFormat();
            }
            // Both streams are rewound so the first read starts at the beginning of the file,
            // including the lines detection consumed.
            fileStream.Position = 0L;
            bufferedStream.Position = 0L;
        }
        catch
        {
            // Releases whatever opened before the failure. The bare throw keeps the original
            // exception and stack.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Hands up to 100 lines to FormatDetector.Detect. The finally restores the saved position and
    /// drops the reader's buffered text whether detection returns or throws.
    /// </summary>
    private RawDataFormat DetectFormat()
    {
        long startPosition = fileStream.Position;
        fileStream.Position = 0L;
        // Discarding the buffer makes the reader fetch from the new position instead of returning
        // text it already holds.
        reader.DiscardBufferedData();
        try
        {
            return FormatDetector.Detect(ReadHeaderLines());
        }
        finally
        {
            fileStream.Position = startPosition;
            reader.DiscardBufferedData();
        }
    }

    /// <summary>
    /// Lazy: lines are pulled only as Detect enumerates them, and enumeration stops at end of file
    /// or after 100 lines have been yielded.
    /// </summary>
    private IEnumerable<string> ReadHeaderLines()
    {
        int count = 0;
        string readLine;
        while ((readLine = reader.ReadLine()) != null && count < 100)
        {
            yield return readLine;
            count++;
        }
    }

    /// <summary>
    /// Iterates from the reader's current position to the end of the file, and reads nothing until
    /// enumerated. Blank, header or malformed lines yield nothing. If a handler was attached when
    /// enumeration began, it ends with a 100% progress call.
    /// </summary>
    public IEnumerable<Record> ReadEntries()
    {
        char[] separators = new char[3] { ',', '\t', ' ' };
        char[] valueSeparators = new char[2] { '\t', ' ' };
        int progressInterval = progressStep;
        // Handler presence is checked once when enumeration begins, so a handler attached later
        // gets no calls from this enumeration.
        bool report = Progress != null;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            if (report && recordCount % progressInterval == 0)
            {
                try
                {
                    position = fileStream.Position;
                    // The percentage comes from the stream position, which runs ahead of parsing
                    // by whatever the buffers hold. Example: position 2,500,000 of 10,000,000
                    // bytes gives 25. Min caps the result at 100.
                    int percent = ((fileLength > 0) ? ((int)Math.Min(100L, position * 100 / fileLength)) : 0);
                    Progress(percent, 100, StringTable.GetReadingProgressText());
                }
                catch
                {
                }
            }
            // The separator arrays are built once per call and reused for every line.
            Record record = ParseLine(line, format, separators, valueSeparators);
            if (record != null)
            {
                recordCount++;
                yield return record;
            }
        }
        if (report)
        {
            Progress(100, 100, StringTable.GetReadingProgressText());
        }
    }

    /// <summary>
    /// Returns the next line that parses, skipping those that do not. At end of file it returns
    /// null and reports 100%, once for each call that reaches the end. It shares the reader and
    /// recordCount with ReadEntries, so the two can be alternated.
    /// </summary>
    public Record ReadNext()
    {
        string line;
        char[] separators = new char[3] { ',', '\t', ' ' };
        char[] valueSeparators = new char[2] { '\t', ' ' };
        int interval = progressStep;
        bool report = Progress != null;
        while ((line = reader.ReadLine()) != null)
        {
            if (report && recordCount % interval == 0)
            {
                try
                {
                    position = fileStream.Position;
                    int percent = ((fileLength > 0) ? ((int)Math.Min(100L, position * 100 / fileLength)) : 0);
                    Progress(percent, 100, StringTable.GetReadingProgressText());
                }
                catch
                {
                }
            }
            if (ParseLine(line, format, separators, valueSeparators) is { } result)
            {
                recordCount++;
                return result;
            }
        }
        if (report)
        {
            Progress(100, 100, StringTable.GetReadingProgressText());
        }
        return null;
    }

    /// <summary>
    /// Splits one line by lineFormat into rsid, chromosome, position and genotype, then builds a
    /// new Record from them. Returns null for blank lines, header lines, lines with too few fields,
    /// and formats with no case here. It also returns null for any exception thrown while parsing,
    /// which the outer catch swallows.
    /// </summary>
    private Record ParseLine(string line, RawDataFormat lineFormat, char[] separators, char[] valueSeparators)
    {
        if (string.IsNullOrWhiteSpace(line))
        {
            return null;
        }
        string[] parts = null;
        string rsid = null;
        string chromosome = null;
        string location = null;
        string genotype = null;
        try
        {
            switch (lineFormat)
            {
                // These four layouts share the LineFilter path: header lines are dropped, and
                // field extraction is left to TryParseFields.
                case RawDataFormat.Ftdna10:
                case RawDataFormat.Ftdna20:
                case RawDataFormat.Ftdna30:
                case RawDataFormat.MyHeritage20:
                    if (LineFilter.IsHeaderLine(line, lineFormat))
                    {
                        return null;
                    }
                    if (!LineFilter.TryParseFields(line, out rsid, out chromosome, out location, out genotype))
                    {
                        return null;
                    }
                    break;
                case RawDataFormat.Ftdna11:
                    {
                        if (string.IsNullOrWhiteSpace(line.Trim()) || line.StartsWith(StringTable.GetString7()))
                        {
                            return null;
                        }
                        // The StringTable value that WriteQuoted wraps its lines in is replaced by
                        // another StringTable value before splitting on comma, tab or space.
                        parts = line.Replace(StringTable.GetString217(), StringTable.GetString45()).Split(separators);
                        if (parts.Length < 3)
                        {
                            return null;
                        }
                        rsid = parts[0];
                        chromosome = parts[1];
                        location = parts[2];
                        if (parts.Length > 3)
                        {
                            // Five or more columns join the two allele columns; with exactly four,
                            // the single genotype column is used as is.
                            genotype = parts.Length > 4 ? parts[3] + parts[4] : parts[3];
                        }
                        break;
                    }
                // Splits on tab or space only, so commas stay inside fields. The chromosome and
                // the genotype each have a StringTable value stripped.
                case RawDataFormat.TwentyThreeAndMe:
                    {
                        if (line.StartsWith(StringTable.GetString7()) || line.Trim() == StringTable.GetString45())
                        {
                            return null;
                        }
                        parts = line.Split(valueSeparators);
                        if (parts.Length < 3)
                        {
                            return null;
                        }
                        rsid = parts[0];
                        chromosome = parts[1]?.Replace(StringTable.GetString281(), string.Empty);
                        location = parts[2];
                        genotype = ((parts.Length > 3) ? parts[3]?.Replace(StringTable.GetString117(), string.Empty) : string.Empty);
                        break;
                    }
                // Reads rsid, chromosome, position, then one or two allele columns. Three
                // chromosome values are renamed, the reverse of the renaming WriteAncestry does on
                // output.
                case RawDataFormat.Ancestry:
                    {
                        if (line.StartsWith(StringTable.GetString7()) || line.StartsWith(StringTable.GetAncestryHeaderPrefix()) || line.Trim() == StringTable.GetString45())
                        {
                            return null;
                        }
                        parts = line.Split(separators);
                        if (parts.Length < 3)
                        {
                            return null;
                        }
                        rsid = parts[0];
                        chromosome = parts[1];
                        if (chromosome == StringTable.GetString286())
                        {
                            chromosome = StringTable.GetString285();
                        }
                        else if (chromosome == StringTable.GetString290())
                        {
                            chromosome = StringTable.GetString289();
                        }
                        else if (chromosome == StringTable.GetString284())
                        {
                            chromosome = StringTable.GetString282();
                        }
                        location = parts[2];
                        if (parts.Length > 3)
                        {
                            genotype = parts.Length > 4 ? parts[3] + parts[4] : parts[3];
                        }
                        break;
                    }
                // Needs only rsid and chromosome. The position is always the GetDefaultPosition
                // value, which the location check after the switch matches, so every such record
                // goes to ResolvePosition. Alleles are taken from columns 2 and 3 only when both
                // exist.
                case RawDataFormat.Geno20:
                    if (line.StartsWith(StringTable.GetGeno20HeaderPrefix()) || line.Trim() == StringTable.GetString45())
                    {
                        return null;
                    }
                    parts = line.Split(separators);
                    if (parts.Length < 2)
                    {
                        return null;
                    }
                    rsid = parts[0];
                    chromosome = parts[1];
                    location = GetDefaultPosition(rsid);
                    if (parts.Length > 3)
                    {
                        genotype = parts[2] + parts[3];
                    }
                    break;
                // Chromosome is column 2, position column 3, and genotype column 5 when present. A
                // line with fewer than three fields throws on parts[2], and the catch turns that
                // into null.
                case RawDataFormat.DecodeMe:
                    if (line.StartsWith(StringTable.GetDecodeMeHeaderPrefix()) || line.Trim() == StringTable.GetString45())
                    {
                        return null;
                    }
                    parts = line.Split(separators);
                    rsid = parts[0];
                    chromosome = parts[2];
                    if (parts.Length > 3)
                    {
                        location = parts[3];
                        genotype = parts.Length > 5 ? parts[5] : null;
                    }
                    break;
                // Column 2 holds the genotype, column 3 the chromosome and column 4 the position.
                // A line with fewer than four fields throws on parts[3] and yields null.
                case RawDataFormat.SelfDecode:
                    {
                        if (string.IsNullOrWhiteSpace(line))
                        {
                            return null;
                        }
                        parts = line.Split(separators);
                        rsid = parts[0];
                        chromosome = parts[3];
                        if (parts.Length > 4)
                        {
                            location = parts[4];
                            genotype = parts[2].Replace(StringTable.GetString117(), string.Empty);
                        }
                        break;
                    }
                default:
                    return null;
            }
            // The chromosome is normalized before the checks below, so they compare against
            // NameRules' form.
            chromosome = NameRules.NormalizeChromosome(chromosome);
            Record created = new Record();
            created.Rsid = rsid;
            created.Chromosome = chromosome;
            created.Position = location;
            // A missing genotype becomes empty. Otherwise it is upper-cased and one StringTable
            // value is swapped for another, the same swap WriteQuoted applies on output.
            created.Genotype = string.IsNullOrWhiteSpace(genotype) ? string.Empty : genotype.ToUpperInvariant().Replace(StringTable.GetString41(), StringTable.GetString96());
            Record record = created;
            // A lookup runs when the chromosome equals one StringTable value, the position equals
            // another, or the rsid contains a third. A null location throws here, and the catch
            // drops the line.
            if (chromosome.Equals(StringTable.GetString289(), StringComparison.OrdinalIgnoreCase) || location.Equals(StringTable.GetString41(), StringComparison.Ordinal) || (rsid != null && rsid.IndexOf(StringTable.GetString78(), StringComparison.Ordinal) >= 0))
            {
                ResolvePosition(record);
            }
            return record;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Matches the rsid against, in order, a position pattern, a Y lookup pattern, an X lookup
    /// pattern and a pattern that yields both chromosome and position. The first non-empty match
    /// wins and returns. Records that LineFilter.IsComplete accepts are left unchanged.
    /// </summary>
    private void ResolvePosition(Record record)
    {
        if (record == null)
        {
            return;
        }
        if (LineFilter.IsComplete(record))
        {
            return;
        }
        // The integer argument is the pattern's group to take: 2 here, 1 for the X and Y lookups.
        string value = RegexHelper.MatchGroup(StringTable.GetPositionLookupKey(), record.Rsid, 2, true);
        if (!string.IsNullOrWhiteSpace(value))
        {
            record.Position = value.Trim();
            return;
        }
        value = RegexHelper.MatchGroup(StringTable.GetYPositionLookupKey(), record.Rsid, 1, true);
        if (!string.IsNullOrWhiteSpace(value))
        {
            // A Y-key match sets the chromosome as well as the position. The X-key match below
            // does the same with its own chromosome value.
            record.Chromosome = StringTable.GetString287();
            record.Position = value.Trim();
            return;
        }
        value = RegexHelper.MatchGroup(StringTable.GetXPositionLookupKey(), record.Rsid, 1, true);
        if (!string.IsNullOrWhiteSpace(value))
        {
            record.Position = value.Trim();
            record.Chromosome = StringTable.GetString285();
            return;
        }
        // The groups come chromosome first and position second. Fewer than two groups fall through
        // to the index check.
        List<string> list = RegexHelper.CollectGroups(StringTable.GetChromosomeLookupKey(), record.Rsid);
        if (list != null && list.Count >= 2)
        {
            record.Position = list[1];
            record.Chromosome = list[0];
            return;
        }
        // The index is consulted only when every pattern failed and one of the two values tested
        // in ParseLine is still present.
        if (record.Chromosome.Equals(StringTable.GetString289(), StringComparison.OrdinalIgnoreCase) || record.Position.Equals(StringTable.GetString41(), StringComparison.OrdinalIgnoreCase))
        {
            ResolveFromCache(record);
        }
    }

    /// <summary>
    /// Looks the rsid up in the RecordIndex at cachePath, creating the index on the first call. A
    /// hit overwrites chromosome, rsid and position but leaves the genotype untouched. A miss
    /// changes nothing.
    /// </summary>
    private void ResolveFromCache(Record record)
    {
        if (cache == null)
        {
            cache = new RecordIndex(cachePath);
        }
        if (cache != null)
        {
            Record cached = cache.Find(record.Rsid);
            if (cached != null)
            {
                record.Chromosome = cached.Chromosome;
                record.Rsid = cached.Rsid;
                record.Position = cached.Position;
            }
        }
    }

    /// <summary>
    /// Every rsid gets the same StringTable value, and that value matches the location check in
    /// ParseLine.
    /// </summary>
    private string GetDefaultPosition(string rsid)
    {
        return StringTable.GetString41();
    }

    /// <summary>
    /// Disposes the reader first, then the streams under it, then the file handle, so the handle
    /// outlives every stream reading its path.
    /// </summary>
    public void Dispose()
    {
        reader?.Dispose();
        bufferedStream?.Dispose();
        fileStream?.Dispose();
        tempFile?.Dispose();
    }
}

/// <summary>
/// Writes Records as text lines in the layout ColumnMap.ForFormat picks for the import format.
/// Output goes only through the writer that CompressionUtils.CreateTextWriter returns.
/// </summary>
public class RecordWriter : IDisposable
{
    private FileStream fileStream;

    private BufferedStream bufferedStream;

    private StreamWriter writer;

    private RawDataFormat format;

    private bool includeHeader;

    private bool oligoMode;

    private bool includeUndefined;

    private StringBuilder builder;

    public RecordWriter(string fileName, ImportFormat format, bool includeHeader = true, bool oligoMode = true, bool includeUndefined = true)
    {
        this.format = ColumnMap.ForFormat(format);
        this.includeHeader = includeHeader;
        this.oligoMode = oligoMode;
        this.includeUndefined = includeUndefined;
        builder = new StringBuilder(128);
        Open(fileName);
    }

    private void Open(string fileName)
    {
        // The writer is created with UTF-8 and a size argument of 65536.
        writer = CompressionUtils.CreateTextWriter(fileName, Encoding.UTF8, 65536);
    }

    /// <summary>
    /// Passes a line through with only trailing newline characters removed. Blank or
    /// whitespace-only lines are dropped.
    /// </summary>
    public void WriteRaw(string line)
    {
        if (!string.IsNullOrWhiteSpace(line))
        {
            writer.WriteLine(TrimLine(line));
        }
    }

    /// <summary>
    /// Writes the format's header only when includeHeader is set. Lines appear in call order, so
    /// call this before the first Write to put the header on top.
    /// </summary>
    public void WriteHeader()
    {
        if (includeHeader)
        {
            WriteHeader(writer, format);
        }
    }

    /// <summary>
    /// Applies the common filters, then dispatches on format. It changes the passed Record: an
    /// empty genotype becomes NameRules.NoCall, and several writers rename its chromosome in place.
    /// </summary>
    public void Write(Record record)
    {
        if (record == null)
        {
            return;
        }
        if (string.IsNullOrWhiteSpace(record.Genotype))
        {
            record.Genotype = NameRules.NoCall;
        }
        // When includeUndefined is false, no-call records are dropped, including those whose
        // genotype was empty just above.
        if (!includeUndefined && NameRules.IsNoCall(record.Genotype))
        {
            return;
        }
        // Records whose rsid equals this StringTable value, ignoring case, are never written.
        if (string.Equals(record.Rsid, StringTable.GetString351(), StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        // Formats with no writer here return without writing anything. The Geno20 case breaks out
        // of the switch to WriteGeno below.
        switch (format)
        {
            default:
                return;
            case RawDataFormat.Ftdna10:
            case RawDataFormat.Ftdna11:
            case RawDataFormat.Ftdna30:
                WriteQuoted(record);
                return;
            case RawDataFormat.Ftdna20:
            case RawDataFormat.MyHeritage20:
                WriteCommaSeparated(record);
                return;
            case RawDataFormat.TwentyThreeAndMe:
            case RawDataFormat.DiyDodecad:
                WriteTabSeparated(record);
                return;
            case RawDataFormat.Ancestry:
                WriteAncestry(record);
                return;
            case RawDataFormat.Geno20:
                break;
            case RawDataFormat.DecodeMe:
            case RawDataFormat.Autodetect:
            case RawDataFormat.Unknown:
            case RawDataFormat.SelfDecode:
            case RawDataFormat.GenomeStudio:
            case RawDataFormat.Vcf:
                return;
        }
        WriteGeno(record);
    }

    /// <summary>
    /// Skips the record entirely if its chromosome equals any of the five listed StringTable
    /// values. Otherwise one chromosome value is renamed on the record. The line wraps rsid,
    /// chromosome, position and genotype, separated by GetQuotedSeparator.
    /// </summary>
    private void WriteQuoted(Record record)
    {
        if (!(record.Chromosome == StringTable.GetString287()) && !(record.Chromosome == StringTable.GetString283()) && !(record.Chromosome == StringTable.GetString282()) && !(record.Chromosome == StringTable.GetString288()) && !(record.Chromosome == StringTable.GetString290()))
        {
            if (record.Chromosome == StringTable.GetString286())
            {
                record.Chromosome = StringTable.GetString285();
            }
            else if (record.Chromosome == StringTable.GetString288())
            {
                record.Chromosome = StringTable.GetString287();
            }
            writer.WriteLine(StringTable.GetString217() + record.Rsid + StringTable.GetQuotedSeparator() + record.Chromosome + StringTable.GetQuotedSeparator() + record.Position + StringTable.GetQuotedSeparator() + record.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()) + StringTable.GetString217());
        }
    }

    /// <summary>
    /// Joins rsid, normalized chromosome, position and genotype with commas. Every '0' in the
    /// genotype becomes '-', so "A0" is written as "A-".
    /// </summary>
    private void WriteCommaSeparated(Record record)
    {
        string chromosome = NameRules.NormalizeChromosome(record.Chromosome);
        string genotype = record.Genotype;
        if (genotype.IndexOf('0') >= 0)
        {
            genotype = genotype.Replace('0', '-');
        }
        // The builder is shared across calls, so it is cleared before each line.
        builder.Clear();
        builder.Append(record.Rsid);
        builder.Append(',');
        builder.Append(chromosome);
        builder.Append(',');
        builder.Append(record.Position);
        builder.Append(',');
        builder.Append(genotype);
        writer.WriteLine(builder.ToString());
    }

    /// <summary>
    /// With oligoMode on, a genotype longer than two characters is replaced by one of two fixed
    /// StringTable values, chosen by even or odd length. On the two chromosome values marked
    /// haploid, a genotype is cut to its first character ("AG" → "A"). Elsewhere a single character
    /// is doubled ("A" → "AA"). Finally every '0' becomes '-'.
    /// </summary>
    private void WriteTabSeparated(Record record)
    {
        string chromosome = NameRules.NormalizeChromosome(record.Chromosome);
        string genotype = record.Genotype;
        if (genotype.Length > 2 && oligoMode)
        {
            genotype = ((genotype.Length % 2 == 0) ? StringTable.GetEvenLengthGenotype() : StringTable.GetOddLengthGenotype());
        }
        bool haploid = chromosome == StringTable.GetString287() || chromosome == StringTable.GetString282();
        if (genotype.Length >= 2 & haploid)
        {
            genotype = genotype.Substring(0, 1);
        }
        else if (genotype.Length == 1 && !haploid)
        {
            genotype = new string(genotype[0], 2);
        }
        if (genotype.IndexOf('0') >= 0)
        {
            genotype = genotype.Replace('0', '-');
        }
        builder.Clear();
        builder.Append(record.Rsid);
        builder.Append('\t');
        builder.Append(chromosome);
        builder.Append('\t');
        builder.Append(record.Position);
        builder.Append('\t');
        builder.Append(genotype);
        writer.WriteLine(builder.ToString());
    }

    /// <summary>
    /// Renames chromosome values to the forms the matching case in ParseLine renames back. The two
    /// alleles go in separate tab columns with '-' turned into '0', so "A-" gives "A", tab, "0". A
    /// one-character genotype leaves the last column empty.
    /// </summary>
    private void WriteAncestry(Record record)
    {
        string chromosome = NameRules.NormalizeChromosome(record.Chromosome);
        if (chromosome == StringTable.GetString285())
        {
            chromosome = StringTable.GetString286();
        }
        else if (chromosome == StringTable.GetString287())
        {
            chromosome = StringTable.GetString288();
        }
        else if (chromosome == StringTable.GetString289())
        {
            chromosome = StringTable.GetString290();
        }
        else if (chromosome == StringTable.GetString282() || chromosome == StringTable.GetString283())
        {
            chromosome = StringTable.GetString284();
        }
        char allele1 = record.Genotype[0];
        // '\0' marks a missing second allele, which the check below uses to leave the last column
        // empty.
        char allele2 = ((record.Genotype.Length > 1) ? record.Genotype[1] : '\0');
        if (allele1 == '-')
        {
            allele1 = '0';
        }
        if (allele2 == '-')
        {
            allele2 = '0';
        }
        builder.Clear();
        builder.Append(record.Rsid);
        builder.Append('\t');
        builder.Append(chromosome);
        builder.Append('\t');
        builder.Append(record.Position);
        builder.Append('\t');
        builder.Append(allele1);
        builder.Append('\t');
        if (allele2 != 0)
        {
            builder.Append(allele2);
        }
        writer.WriteLine(builder.ToString());
    }

    /// <summary>
    /// Renames some chromosome values in place and merges two of them into GetMergedChromosomeName.
    /// Each allele has a StringTable value swapped back, reversing ParseLine's genotype swap. The
    /// line joins rsid, chromosome and the two alleles with GetString49 and carries no position.
    /// </summary>
    private void WriteGeno(Record record)
    {
        if (record.Chromosome == StringTable.GetString286())
        {
            record.Chromosome = StringTable.GetString285();
        }
        else if (record.Chromosome == StringTable.GetString288())
        {
            record.Chromosome = StringTable.GetString287();
        }
        else if (record.Chromosome == StringTable.GetString284() || record.Chromosome == StringTable.GetString283())
        {
            record.Chromosome = StringTable.GetMergedChromosomeName();
        }
        string first = record.Genotype[0].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
        string second = string.Empty;
        if (record.Genotype.Length > 1)
        {
            second = record.Genotype[1].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
        }
        writer.WriteLine(string.Concat(record.Rsid, StringTable.GetString49(), record.Chromosome, StringTable.GetString49(), first, StringTable.GetString49(), second));
    }

    /// <summary>
    /// Writes at most one header line. Formats without a header, and any value outside the listed
    /// cases, write nothing.
    /// </summary>
    private static void WriteHeader(StreamWriter output, RawDataFormat outputFormat)
    {
        switch (outputFormat)
        {
            default:
                return;
            case RawDataFormat.Ftdna10:
            case RawDataFormat.Ftdna20:
            case RawDataFormat.MyHeritage20:
                output.WriteLine(StringTable.GetFtdnaHeader());
                return;
            case RawDataFormat.Ftdna30:
                output.WriteLine(StringTable.GetFtdna30Header());
                return;
            case RawDataFormat.TwentyThreeAndMe:
                output.WriteLine(StringTable.GetTwentyThreeAndMeHeader());
                return;
            case RawDataFormat.Ancestry:
                output.WriteLine(StringTable.GetAncestryHeader());
                return;
            case RawDataFormat.Geno20:
                break;
            case RawDataFormat.Ftdna11:
            case RawDataFormat.DecodeMe:
            case RawDataFormat.Autodetect:
            case RawDataFormat.Unknown:
            case RawDataFormat.DiyDodecad:
            case RawDataFormat.SelfDecode:
            case RawDataFormat.GenomeStudio:
            case RawDataFormat.Vcf:
                return;
        }
        output.WriteLine(StringTable.GetGeno20Header());
    }

    /// <summary>
    /// Trims only trailing characters of Environment.NewLine ("\r\n" on Windows, "\n" elsewhere),
    /// so WriteLine does not double the line break. Other whitespace is kept.
    /// </summary>
    private static string TrimLine(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
        {
            return string.Empty;
        }
        return line.TrimEnd(Environment.NewLine.ToCharArray());
    }

    /// <summary>
    /// Pushes buffered text to the output without closing it.
    /// </summary>
    public void Flush()
    {
        writer?.Flush();
    }

    public void Dispose()
    {
        // Disposing the StreamWriter flushes and closes the output.
        writer?.Dispose();
        bufferedStream?.Dispose();
        fileStream?.Dispose();
    }
}
