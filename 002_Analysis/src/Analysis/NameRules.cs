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
        public static string DefaultText => StringTable.GetString303();

        /// <summary>
        /// Stands in place of a genotype that differs between two kits.
        /// </summary>
        public static string MismatchMarker => StringTable.GetMismatchMarker();

        /// <summary>
        /// A number names its own slot; the four named chromosomes take slots 23 to 26 in the order
        /// the writers rank them. Any other name gives 0, which is no slot.
        /// </summary>
        public static Column ToKey(string name)
        {
            int number;
            if (int.TryParse(name, out number))
            {
                return (Column)number;
            }
            string[] named = { StringTable.GetString285(), StringTable.GetString287(), StringTable.GetString289(), StringTable.GetString282() };
            int index = Array.FindIndex(named, text => string.Equals(text, name, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? 0 : Column.Slot23 + index;
        }

        /// <summary>
        /// The numbered names of the sex and mitochondrial chromosomes become their letter names,
        /// the reverse of the Ancestry layout's remap. Other names are returned as they are.
        /// </summary>
        public static string NormalizeName(string name)
        {
            if (string.Equals(name, StringTable.GetString286(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString285();
            }
            if (string.Equals(name, StringTable.GetString288(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString287();
            }
            if (string.Equals(name, StringTable.GetString290(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString289();
            }
            if (string.Equals(name, StringTable.GetString284(), StringComparison.OrdinalIgnoreCase) || string.Equals(name, StringTable.GetString283(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.GetString282();
            }
            return name;
        }

        public static string ToText(Enum value) => value.GetDescription();

        public static string ToText(int value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Blank, or holding the no-call mark or a missing allele: the test FileComparer's
        /// CombineRecords makes in line.
        /// </summary>
        public static bool IsNoCall(string text) => string.IsNullOrWhiteSpace(text) || text.Contains(StringTable.GetString303()) || text.Contains(StringTable.GetString41());

        public static bool IsSpecialText(string text) => string.IsNullOrWhiteSpace(text) || text == DefaultText;

        /// <summary>
        /// Two equal alleles, such as "AA".
        /// </summary>
        public static bool IsCombinedText(string text) => text.Length == 2 && text[0] == text[1];

        /// <summary>
        /// Two different alleles, such as "AG".
        /// </summary>
        public static bool IsPositive(string text) => text.Length == 2 && text[0] != text[1];

        /// <summary>
        /// Any insertion or deletion call; such calls are matched by kind, not by allele.
        /// </summary>
        public static bool IsShiftedText(string text) => f(text) || bzl(text) || IsControlText(text) || IsAltControlText(text);

        /// <summary>
        /// Two insertions.
        /// </summary>
        public static bool IsControlText(string text) => text == StringTable.GetInsertionMark() + StringTable.GetInsertionMark();

        /// <summary>
        /// Two deletions.
        /// </summary>
        public static bool IsAltControlText(string text) => text == StringTable.GetDeletionMark() + StringTable.GetDeletionMark();

        /// <summary>
        /// One insertion and one deletion, in either order.
        /// </summary>
        public static bool f(string text) => text == StringTable.GetInsertionMark() + StringTable.GetDeletionMark() || text == StringTable.GetDeletionMark() + StringTable.GetInsertionMark();

        /// <summary>
        /// A single insertion or deletion.
        /// </summary>
        public static bool bzl(string text) => text == StringTable.GetInsertionMark() || text == StringTable.GetDeletionMark();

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
