using Index;

namespace Genealogy
{
    /// <summary>
    /// Data, variant and sample files are addressed separately; SampleCount is read-only, unlike the
    /// paths.
    /// </summary>
    public interface IRecordInfo
    {
        string DataPath { get; set; }

        string VariantPath { get; set; }

        string SamplePath { get; set; }

        int SampleCount { get; }

        SampleIndex Samples { get; set; }

        NameIndex Variants { get; set; }

        void Reset();

        /// <summary>
        /// Takes one string key and returns an Analysis.Sequence.
        /// </summary>
        Analysis.Sequence Find(string name);
    }
}
