using Index;

namespace Genealogy
{
    /// <summary>
    /// Data, index and name files are addressed separately; RecordCount is read-only, unlike the
    /// paths.
    /// </summary>
    public interface IRecordInfo
    {
        string DataPath { get; set; }

        string IndexPath { get; set; }

        string NamePath { get; set; }

        int RecordCount { get; }

        RecordIndex Source { get; set; }

        NameIndex Destination { get; set; }

        void Reset();

        /// <summary>
        /// Takes one string key and returns an Analysis.Sequence.
        /// </summary>
        Analysis.Sequence Find(string p0);
    }
}
