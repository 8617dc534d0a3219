/*
 * Holds file-dialog filter strings in the .NET FileDialog.Filter syntax. Each filter is a set of
 * alternating "label|patterns" pairs, with semicolons between patterns.
 */
namespace App.Utilities
{
    public static class FileFilters
    {
        public const string RawDataFilter = "RAW Data Files (*.txt;*.csv;*.raw)|*.txt;*.csv;*.raw|All Files (*.*)|*.*";
        /// <summary>
        /// Listing *.vcf.gz separately lets compressed VCF files match, which *.vcf alone would
        /// not.
        /// </summary>
        public const string VcfGzFilter = "VCF Files (*.vcf;*.vcf.gz)|*.vcf;*.vcf.gz|All Files (*.*)|*.*";
        public const string VcfFilter = "VCF Files (*.vcf)|*.vcf|All Files (*.*)|*.*";
        public const string PlinkFilter = "PLINK Files (*.bed)|*.bed|All Files (*.*)|*.*";
        /// <summary>
        /// The first pair joins the patterns of the next two, so the default entry accepts both BED
        /// and VCF files.
        /// </summary>
        public const string SupportedFilter = "Supported Files (*.bed;*.vcf;*.vcf.gz)|*.bed;*.vcf;*.vcf.gz|PLINK BED Files (*.bed)|*.bed|VCF Files (*.vcf;*.vcf.gz)|*.vcf;*.vcf.gz|All Files (*.*)|*.*";
        public const string FastaFilter = "FASTA Files (*.fasta;*.fa;*.fas)|*.fasta;*.fa;*.fas|All Files (*.*)|*.*";
        public const string TextFilter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
        public const string TsvFilter = "TSV Files (*.tsv)|*.tsv|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
        public const string AllFilter = "All Files (*.*)|*.*";
    }
}
