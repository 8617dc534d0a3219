/*
 * Writes genotype records as text lines in one of several raw-data layouts, and also holds two
 * small data classes. A caller runs Open first, which creates the writer and writes an optional
 * preamble and the layout's header. The caller then calls WriteEntry once per record and finally
 * Close. The format stored by Open decides, for each record, the separator, any chromosome
 * renaming, whether the genotype is one column or two, and whether a line is written at all.
 * ScanState and ResultRow only carry values, and ResultRow can render itself through a format
 * string from the string table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Strings;

namespace Analysis
{
    /// <summary>
    /// Plain holder of scan counters and flags. The constructor gives Items an empty list, so it is
    /// non-null unless a caller assigns null.
    /// </summary>
    public class ScanState
    {
        private List<Segment> _items;
        private int _position;
        private int _length;
        private int _column;
        private int _row;
        private int _depth;
        private int _level;
        private int _index;
        private int _step;
        private int _phase;
        private int _slot;
        private int _rank;
        private int _tier;
        private bool _isActive;
        private bool _isComplete;

        public List<Segment> Items { get => _items; set => _items = value; }

        public int Position { get => _position; set => _position = value; }

        public int Length { get => _length; set => _length = value; }

        public int Column { get => _column; set => _column = value; }

        public int Row { get => _row; set => _row = value; }

        public int Depth { get => _depth; set => _depth = value; }

        public int Level { get => _level; set => _level = value; }

        public int Index { get => _index; set => _index = value; }

        public int Step { get => _step; set => _step = value; }

        public int Phase { get => _phase; set => _phase = value; }

        public int Slot { get => _slot; set => _slot = value; }

        public int Rank { get => _rank; set => _rank = value; }

        public int Tier { get => _tier; set => _tier = value; }

        public bool IsActive { get => _isActive; set => _isActive = value; }

        public bool IsComplete { get => _isComplete; set => _isComplete = value; }

        public ScanState() => this.Items = new List<Segment>();
    }

    public class ReportWriter
    {
        public string Title;
        private FileStream _fileStream;
        private BufferedStream _bufferedStream;
        private StreamWriter _writer;
        private bool _isOpen;
        /// <summary>
        /// Set by Open and read by WriteEntry for every record, so Open must run before any
        /// WriteEntry call.
        /// </summary>
        private RawDataFormat _format;

        /// <summary>
        /// TrimEnd removes any trailing run of the characters that make up Environment.NewLine, in
        /// any order. On Windows both "text\r\n\r\n" and "text\n\r" become "text". Blank input
        /// gives an empty string.
        /// </summary>
        private string TrimTrailingNewLines(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            return text.TrimEnd(Environment.NewLine.ToCharArray());
        }

        /// <summary>
        /// Nulls both stream fields, creates the writer through CompressionUtils and records the
        /// format. The preamble goes before the header, trimmed of trailing newlines so that
        /// WriteLine ends it with a single line break. The header depends only on format, and
        /// formats without a header case write nothing even when writeHeader is true.
        /// </summary>
        public void Open(string path, RawDataFormat format, bool writeHeader, string preamble)
        {
            _fileStream = null;
            _bufferedStream = null;
            _writer = CompressionUtils.CreateTextWriter(path, null, 65536);
            _isOpen = true;
            _format = format;
            if (!string.IsNullOrWhiteSpace(preamble))
            {
                _writer.WriteLine(this.TrimTrailingNewLines(preamble));
            }
            if (writeHeader)
            {
                ReportWriter.WriteHeader(_writer, format);
            }
        }

        /// <summary>
        /// Closes the writer, the buffered stream and the file stream in that order, skipping any
        /// that is null. After Open only the writer is set, because Open nulls the two stream
        /// fields. Called before Open, it does nothing.
        /// </summary>
        public void Close()
        {
            if (_writer != null)
                _writer.Close();
            if (_bufferedStream != null)
                _bufferedStream.Close();
            if (_fileStream == null)
                return;
            _fileStream.Close();
        }

        /// <summary>
        /// This mutates the record passed in. Empty Genotype is replaced by the default, and Chromosome may
        /// be normalized or remapped, so callers see those changes. Formats in the final case group
        /// write no line at all.
        /// </summary>
        public void WriteEntry(Record entry)
        {
            string firstAllele = string.Empty;
            string secondAllele = string.Empty;
            // Assigning through the Genotype setter also recomputes IsNoCall, the homozygous and
            // indel flags and GenotypeCode on this same record.
            if (string.IsNullOrWhiteSpace(entry.Genotype))
            {
                entry.Genotype = NameRules.NoCall;
            }
            switch (_format)
            {
                case RawDataFormat.Ftdna10:
                case RawDataFormat.Ftdna30:
                    // Records whose Chromosome equals any of these five strings produce no line. Of the
                    // remaining records, one name is renamed before writing.
                    if (entry.Chromosome != StringTable.GetString287() && entry.Chromosome != StringTable.GetString283() && entry.Chromosome != StringTable.GetString282() && entry.Chromosome != StringTable.GetString288() && entry.Chromosome != StringTable.GetString290())
                    {
                        if (entry.Chromosome == StringTable.GetString286())
                        {
                            entry.Chromosome = StringTable.GetString285();
                        }
                        else if (entry.Chromosome == StringTable.GetString288())
                        {
                            entry.Chromosome = StringTable.GetString287();
                        }
                        // Rsid, Chromosome, Position and Genotype are written as fields joined by the quoted
                        // separator and wrapped in the outer quote string.
                        _writer.WriteLine(StringTable.GetString217() + entry.Rsid + StringTable.GetQuotedSeparator() + entry.Chromosome + StringTable.GetQuotedSeparator() + entry.Position + StringTable.GetQuotedSeparator() + entry.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()) + StringTable.GetString217());
                        break;
                    }
                    break;
                // This pair and the next pair differ only in separator. Both normalize the
                // chromosome, then write Rsid, Chromosome, Position and Genotype, with each
                // occurrence of one string-table value in the genotype replaced by another.
                case RawDataFormat.Ftdna20:
                case RawDataFormat.MyHeritage20:
                    entry.Chromosome = NameRules.NormalizeChromosome(entry.Chromosome);
                    _writer.WriteLine(entry.Rsid + StringTable.GetString49() + entry.Chromosome + StringTable.GetString49() + entry.Position + StringTable.GetString49() + entry.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()));
                    break;
                case RawDataFormat.TwentyThreeAndMe:
                case RawDataFormat.DiyDodecad:
                    entry.Chromosome = NameRules.NormalizeChromosome(entry.Chromosome);
                    _writer.WriteLine(entry.Rsid + StringTable.GetString38() + entry.Chromosome + StringTable.GetString38() + entry.Position + StringTable.GetString38() + entry.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()));
                    break;
                // Normalizes the chromosome first, then maps four names onto alternatives. The
                // branches are else-ifs on the normalized value, so at most one rename applies.
                case RawDataFormat.Ancestry:
                    entry.Chromosome = NameRules.NormalizeChromosome(entry.Chromosome);
                    if (entry.Chromosome == StringTable.GetString285())
                    {
                        entry.Chromosome = StringTable.GetString286();
                    }
                    else if (entry.Chromosome == StringTable.GetString287())
                    {
                        entry.Chromosome = StringTable.GetString288();
                    }
                    else if (entry.Chromosome == StringTable.GetString289())
                    {
                        entry.Chromosome = StringTable.GetString290();
                    }
                    else if (entry.Chromosome == StringTable.GetString282() || entry.Chromosome == StringTable.GetString283())
                    {
                        entry.Chromosome = StringTable.GetString284();
                    }
                    // The genotype is split into its first two characters, and each is written as
                    // its own column. The replacement runs in the opposite direction from the
                    // one-field layouts. A one-character genotype leaves the second column empty,
                    // and any characters past the second are dropped.
                    firstAllele = entry.Genotype[0].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                    secondAllele = string.Empty;
                    if (entry.Genotype.Length > 1)
                    {
                        secondAllele = entry.Genotype[1].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                    }
                    _writer.WriteLine(entry.Rsid + StringTable.GetString38() + entry.Chromosome + StringTable.GetString38() + entry.Position + StringTable.GetString38() + firstAllele + StringTable.GetString38() + secondAllele);
                    break;
                // This layout has no Position column. It writes Rsid, Chromosome and the two allele
                // columns.
                case RawDataFormat.Geno20:
                    // Unlike the Ancestry case, the chromosome is not normalized here, so only
                    // exact matches of the raw value are renamed.
                    if (entry.Chromosome == StringTable.GetString286())
                    {
                        entry.Chromosome = StringTable.GetString285();
                    }
                    else if (entry.Chromosome == StringTable.GetString288())
                    {
                        entry.Chromosome = StringTable.GetString287();
                    }
                    else if (entry.Chromosome == StringTable.GetString284() || entry.Chromosome == StringTable.GetString283())
                    {
                        entry.Chromosome = StringTable.GetGeno20AltName();
                    }
                    // Split as in Ancestry: the third column holds the second allele, or stays
                    // empty for a one-character genotype.
                    firstAllele = entry.Genotype[0].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                    secondAllele = string.Empty;
                    if (entry.Genotype.Length > 1)
                    {
                        secondAllele = entry.Genotype[1].ToString().Replace(StringTable.GetString96(), StringTable.GetString41());
                    }
                    _writer.WriteLine(entry.Rsid + StringTable.GetString49() + entry.Chromosome + StringTable.GetString49() + firstAllele + StringTable.GetString49() + secondAllele);
                    break;
                // These formats write nothing, although the record's Genotype may already have
                // been replaced above.
                case RawDataFormat.Ftdna11:
                case RawDataFormat.DecodeMe:
                case RawDataFormat.Autodetect:
                case RawDataFormat.Unknown:
                case RawDataFormat.SelfDecode:
                case RawDataFormat.GenomeStudio:
                case RawDataFormat.Vcf:
                    break;
            }
        }

        /// <summary>
        /// Writes at most one header line. Ftdna10, Ftdna20 and MyHeritage20 share one header, and
        /// Ftdna30 has its own. DiyDodecad gets records in WriteEntry but no header here.
        /// </summary>
        private static void WriteHeader(StreamWriter writer, RawDataFormat format)
        {
            switch (format)
            {
                case RawDataFormat.Ftdna10:
                case RawDataFormat.Ftdna20:
                case RawDataFormat.MyHeritage20:
                    writer.WriteLine(StringTable.GetFtdnaHeader());
                    break;
                case RawDataFormat.Ftdna30:
                    writer.WriteLine(StringTable.GetFtdna30Header());
                    break;
                case RawDataFormat.TwentyThreeAndMe:
                    writer.WriteLine(StringTable.GetTwentyThreeAndMeHeader());
                    break;
                case RawDataFormat.Ancestry:
                    writer.WriteLine(StringTable.GetAncestryHeader());
                    break;
                case RawDataFormat.Geno20:
                    writer.WriteLine(StringTable.GetGeno20Header());
                    break;
                case RawDataFormat.Ftdna11:
                case RawDataFormat.DecodeMe:
                case RawDataFormat.Autodetect:
                case RawDataFormat.Unknown:
                case RawDataFormat.DiyDodecad:
                case RawDataFormat.SelfDecode:
                case RawDataFormat.GenomeStudio:
                case RawDataFormat.Vcf:
                    break;
            }
        }
    }

    /// <summary>
    /// Holder for one result line. Kind uses the same Column enum that Record produces from its
    /// chromosome.
    /// </summary>
    public class ResultRow
    {
        private Column _kind;
        private int _count;
        private double _ratio;
        private string _label;
        private string _note;
        private double _weight;
        private int _score;
        private int _page;

        public Column Kind { get => _kind; set => _kind = value; }

        public int Count { get => _count; set => _count = value; }

        public double Ratio { get => _ratio; set => _ratio = value; }

        public string Label { get => _label; set => _label = value; }

        public string Note { get => _note; set => _note = value; }

        public double Weight { get => _weight; set => _weight = value; }

        public int Score { get => _score; set => _score = value; }

        public int Page { get => _page; set => _page = value; }

        /// <summary>
        /// Uses App.Utilities.Culture.Formatting as the provider, so numbers follow that culture
        /// rather than the thread's. Placeholder indexes map to Kind as its integer value at 0,
        /// then Count, Ratio, Note, Score and Page, with Weight at 6. Label is not passed.
        /// </summary>
        public override string ToString() => string.Format(global::App.Utilities.Culture.Formatting, StringTable.GetResultRowFormat(), (int)this.Kind, this.Count, this.Ratio, this.Note, this.Score, this.Page, this.Weight);
    }
}
