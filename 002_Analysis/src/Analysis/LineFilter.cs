using System;
using System.Collections.Generic;
using App.Strings;

namespace Analysis
{
    /// <summary>
    /// Line rules of the FTDNA family of layouts (FTDNA 1.0, 2.0 and 3.0, MyHeritage 2.0), and the
    /// test that tells when a record needs no position lookup.
    /// </summary>
    public static class LineFilter
    {
        public static bool IsFtdnaFamily(RawDataFormat mode) => mode == RawDataFormat.Ftdna10 || mode == RawDataFormat.Ftdna20 || mode == RawDataFormat.Ftdna30 || mode == RawDataFormat.MyHeritage20;

        /// <summary>
        /// GENO 2.0 has no position column, so a symbol holding the marker, from which
        /// LineParser derives the position, is kept only there.
        /// </summary>
        public static bool HasNoPositionColumn(RawDataFormat mode) => mode == RawDataFormat.Geno20;

        /// <summary>
        /// Blank lines, comment lines and the layout's column header line.
        /// </summary>
        public static bool IsHeaderLine(string line, RawDataFormat mode)
        {
            string header = mode == RawDataFormat.Ftdna30 ? StringTable.GetFtdna30Header() : StringTable.GetFtdnaHeader();
            return string.IsNullOrWhiteSpace(line) || line.StartsWith(StringTable.GetString7(), StringComparison.Ordinal) || line.Trim() == header;
        }

        /// <summary>
        /// Splits on commas and strips the quotes around each field. Fewer than three fields give
        /// false; a missing fourth field gives an empty genotype.
        /// </summary>
        public static bool TryParseFields(string line, out string rsid, out string chromosome, out string position, out string genotype)
        {
            char[] quote = StringTable.GetString217().ToCharArray();
            string[] fields = line.Split(',');
            rsid = fields[0].Trim(quote);
            chromosome = fields.Length > 1 ? fields[1].Trim(quote) : null;
            position = fields.Length > 2 ? fields[2].Trim(quote) : null;
            genotype = fields.Length > 3 ? fields[3].Trim(quote) : string.Empty;
            return fields.Length >= 3;
        }

        /// <summary>
        /// Complete unless the chromosome or the position is the placeholder that the readers look
        /// up (the same two values LineReader tests before and after its lookups).
        /// </summary>
        public static bool IsComplete(Record record) => !string.Equals(record.Chromosome, StringTable.GetString289(), StringComparison.OrdinalIgnoreCase) && !string.Equals(record.Position, StringTable.GetString41(), StringComparison.Ordinal);
    }

    /// <summary>
    /// Tells a raw-data layout from its first lines: the column header line each writer writes, or
    /// the DecodeMe header prefix. Blank lines are passed over; the first line that matches decides,
    /// and a file with none is Unknown.
    /// </summary>
    public static class FormatDetector
    {
        public static RawDataFormat Detect(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                string text = line.Trim();
                if (text.Length == 0)
                {
                    continue;
                }
                if (text == StringTable.GetFtdna30Header())
                {
                    return RawDataFormat.Ftdna30;
                }
                if (text == StringTable.GetFtdnaHeader())
                {
                    return RawDataFormat.Ftdna10;
                }
                if (text == StringTable.GetTwentyThreeAndMeHeader())
                {
                    return RawDataFormat.TwentyThreeAndMe;
                }
                if (text == StringTable.GetAncestryHeader())
                {
                    return RawDataFormat.Ancestry;
                }
                if (text == StringTable.GetGeno20Header())
                {
                    return RawDataFormat.Geno20;
                }
                if (line.StartsWith(StringTable.GetDecodeMeHeaderPrefix()))
                {
                    return RawDataFormat.DecodeMe;
                }
            }
            return RawDataFormat.Unknown;
        }
    }
}
