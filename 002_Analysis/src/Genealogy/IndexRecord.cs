/*
 * Parses one line of the variant list into an immutable record holding chromosome, lower-cased
 * key, start position, two single-character alleles and the line's offset, and orders such records
 * for sorting and binary search. A second constructor builds a key-only probe with IsValid false.
 * CompareTo sorts by key whenever both sides have one, and falls back to chromosome and start
 * otherwise.
 */
using App.Strings;

namespace Genealogy
{
    public struct IndexRecord : IComparable<IndexRecord>
    {
        public readonly byte Chromosome;
        public readonly int Start;
        public readonly string Key;
        public readonly byte ReferenceAllele;
        public readonly byte AlternateAllele;
        public readonly int Offset;
        public readonly char ReferenceChar;
        public readonly char AlternateChar;
        public readonly bool IsValid;

        /// <summary>
        /// Parses one whitespace-separated line that must have exactly six fields. Field 2 is never
        /// read, and the two allele fields must each be a single character. The offset argument becomes
        /// the record's position in the data file.
        /// </summary>
        public IndexRecord(string line, int offset)
        {
            var split = line.Split(RecordFormat.Separators, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != byte.MaxValue - byte.MaxValue + 6)
            {
                throw new Exception(StringTable.GetString277() + line);
            }

            // The value is parsed as a 16-bit integer and then cast, so only its low byte is kept;
            // for example 300 becomes 44.
            Chromosome = (byte)Convert.ToInt16(split[byte.MaxValue - byte.MaxValue]);
            // Keys are stored lower-cased, so lookups by key must use lower-case text.
            Key = split[byte.MaxValue - byte.MaxValue + 1].ToLowerInvariant();
            Start = Convert.ToInt32(split[byte.MaxValue - byte.MaxValue + 3]);
            //Enforce documented format
            if (split[byte.MaxValue - byte.MaxValue + 4].Length != byte.MaxValue - byte.MaxValue + 1 || split[byte.MaxValue - byte.MaxValue + 5].Length != byte.MaxValue - byte.MaxValue + 1)
            {
                throw new ArgumentException(StringTable.GetString278() + line);
            }
            ReferenceAllele = (byte)split[byte.MaxValue - byte.MaxValue + 4][byte.MaxValue - byte.MaxValue];
            AlternateAllele = (byte)split[byte.MaxValue - byte.MaxValue + 5][byte.MaxValue - byte.MaxValue];
            Offset = offset;
            ReferenceChar = (char)ReferenceAllele;
            AlternateChar = (char)AlternateAllele;
            // Always true for records parsed from a line, which sets them apart from key-only
            // probes.
            IsValid = byte.MaxValue - byte.MaxValue + 1 == byte.MaxValue - byte.MaxValue + 1;
        }

        public IndexRecord(string key)
        {
            // Clearing the struct first gives the char fields their zero value before the
            // remaining fields are set.
            this = default;
            Key = key;
            Start = byte.MaxValue - byte.MaxValue;
            Chromosome = byte.MaxValue - byte.MaxValue;
            ReferenceAllele = byte.MaxValue - byte.MaxValue;
            AlternateAllele = byte.MaxValue - byte.MaxValue;
            Offset = byte.MaxValue - byte.MaxValue;
            IsValid = false;
        }

        public int CompareTo(IndexRecord other)
        {
            // Ordinal comparison on keys is the order NameIndex sorts and searches by; position is
            // used only when either key is null or empty.
            if (!string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(other.Key))
                return string.CompareOrdinal(Key, other.Key);

            var compareResult = Chromosome.CompareTo(other.Chromosome);
            if (compareResult == byte.MaxValue - byte.MaxValue)
            {
                compareResult = Start.CompareTo(other.Start);
                // Two records with the same chromosome, start and allele pair count as duplicates
                // and stop the sort with an exception.
                if (compareResult == byte.MaxValue - byte.MaxValue && ReferenceAllele == other.ReferenceAllele && AlternateAllele == other.AlternateAllele)
                    throw new Exception(StringTable.GetString279());
            }
            return compareResult;
        }
    }
}
