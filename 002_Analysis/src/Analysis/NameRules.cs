using System;
using System.Globalization;
using App.Strings;
using App.Utilities;

namespace Analysis
{
    /// <summary>
    /// Rules for chromosome names and genotype texts. Every mark compared with (the no-call mark,
    /// the missing allele, the chromosome names, the insertion and deletion marks) comes from the
    /// string table.
    /// </summary>
    public static class NameRules
    {
        /// <summary>
        /// The no-call genotype, the one VariantReader gives a missing call. Writers put it in place
        /// of an empty genotype.
        /// </summary>
        public static string NoCall => StringTable.GetString303();

        /// <summary>
        /// Stands in place of a genotype that differs between two kits.
        /// </summary>
        public static string MismatchMarker => StringTable.GetMismatchMarker();

        /// <summary>
        /// A number names its own slot; the four named chromosomes take slots 23 to 26 in the order
        /// the writers rank them. Any other name gives 0, which is no slot.
        /// </summary>
        public static Column ToColumn(string chromosome)
        {
            int number;
            if (int.TryParse(chromosome, out number))
            {
                return (Column)number;
            }
            string[] named = { StringTable.GetString285(), StringTable.GetString287(), StringTable.GetString289(), StringTable.GetString282() };
            int index = Array.FindIndex(named, text => string.Equals(text, chromosome, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? 0 : Column.Slot23 + index;
        }

        /// <summary>
        /// The numbered names of the sex and mitochondrial chromosomes become their letter names,
        /// the reverse of the Ancestry layout's remap. Other names are returned as they are.
        /// </summary>
        public static string NormalizeChromosome(string chromosome)
        {
            if (string.Equals(chromosome, StringTable.GetString286(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString285();
            }
            if (string.Equals(chromosome, StringTable.GetString288(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString287();
            }
            if (string.Equals(chromosome, StringTable.GetString290(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString289();
            }
            if (string.Equals(chromosome, StringTable.GetString284(), StringComparison.OrdinalIgnoreCase) || string.Equals(chromosome, StringTable.GetString283(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString282();
            }
            return chromosome;
        }

        public static string ToText(Enum value) => value.GetDescription();

        public static string ToText(int value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Blank, or holding the no-call mark or a missing allele: the test FileComparer's
        /// CombineRecords makes in line.
        /// </summary>
        public static bool IsNoCall(string genotype) => string.IsNullOrWhiteSpace(genotype) || genotype.Contains(StringTable.GetString303()) || genotype.Contains(StringTable.GetString41());

        public static bool IsBlankOrNoCall(string genotype) => string.IsNullOrWhiteSpace(genotype) || genotype == NoCall;

        /// <summary>
        /// Two equal alleles, such as "AA".
        /// </summary>
        public static bool IsHomozygous(string genotype) => genotype.Length == 2 && genotype[0] == genotype[1];

        /// <summary>
        /// Two different alleles, such as "AG".
        /// </summary>
        public static bool IsHeterozygous(string genotype) => genotype.Length == 2 && genotype[0] != genotype[1];

        /// <summary>
        /// Any insertion or deletion call; such calls are matched by kind, not by allele.
        /// </summary>
        public static bool IsIndel(string genotype) => IsInsertionAndDeletion(genotype) || IsSingleIndel(genotype) || IsDoubleInsertion(genotype) || IsDoubleDeletion(genotype);

        /// <summary>
        /// Two insertions.
        /// </summary>
        public static bool IsDoubleInsertion(string genotype) => genotype == StringTable.GetInsertionMark() + StringTable.GetInsertionMark();

        /// <summary>
        /// Two deletions.
        /// </summary>
        public static bool IsDoubleDeletion(string genotype) => genotype == StringTable.GetDeletionMark() + StringTable.GetDeletionMark();

        /// <summary>
        /// One insertion and one deletion, in either order.
        /// </summary>
        public static bool IsInsertionAndDeletion(string genotype) => genotype == StringTable.GetInsertionMark() + StringTable.GetDeletionMark() || genotype == StringTable.GetDeletionMark() + StringTable.GetInsertionMark();

        /// <summary>
        /// A single insertion or deletion.
        /// </summary>
        public static bool IsSingleIndel(string genotype) => genotype == StringTable.GetInsertionMark() || genotype == StringTable.GetDeletionMark();

        /// <summary>
        /// The same two alleles in either order, so "AG" and "GA" are the same.
        /// </summary>
        public static bool IsSame(string first, string second) => first == second || first.Length == 2 && second.Length == 2 && first[0] == second[1] && first[1] == second[0];
    }

    /// <summary>
    /// The raw-data layout that writes each output format; formats with no raw-data layout give
    /// Unknown, which the writers skip.
    /// </summary>
    public static class ColumnMap
    {
        public static RawDataFormat ForFormat(ImportFormat format)
        {
            switch (format)
            {
                case ImportFormat.Ftdna:
                    return RawDataFormat.Ftdna20;
                case ImportFormat.Ftdna11:
                    return RawDataFormat.Ftdna11;
                case ImportFormat.TwentyThreeAndMe:
                    return RawDataFormat.TwentyThreeAndMe;
                case ImportFormat.DecodeMe:
                    return RawDataFormat.DecodeMe;
                case ImportFormat.Ancestry:
                    return RawDataFormat.Ancestry;
                case ImportFormat.Genographic20:
                    return RawDataFormat.Geno20;
                case ImportFormat.DiyDodecad:
                    return RawDataFormat.DiyDodecad;
                case ImportFormat.Vcf:
                    return RawDataFormat.Vcf;
                default:
                    return RawDataFormat.Unknown;
            }
        }
    }
}
