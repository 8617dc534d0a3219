using System.Collections.Generic;
using App.Strings;

namespace Analysis
{
    /// <summary>
    /// One kit: its records by key, the header text read before them, its layout, whether it is a
    /// male's kit, and a sample name. The entries exist from construction.
    /// </summary>
    public class RecordSet
    {
        public Dictionary<string, Record> Entries { get; set; } = new Dictionary<string, Record>();

        public string Header { get; set; }

        public RawDataFormat Format { get; set; }

        public bool IsMale { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Reads a whole kit into a RecordSet through LineParser.
    /// </summary>
    public class Loader
    {
        /// <summary>
        /// Keys are the upper-cased symbol, or, with bySymbol false, name, separator and position
        /// upper-cased, as RecordMerger's BuildKey joins them. The first record of a key is kept, and
        /// a non-empty keyFilter keeps only its keys. Header and male flag are what the parser found;
        /// the format is the one detected, or the one given.
        /// </summary>
        public RecordSet Load(string path, RawDataFormat format, bool bySymbol, Dictionary<string, string> keyFilter)
        {
            LineParser parser = new LineParser();
            foreach (KeyValuePair<string, Record> entry in parser.ParseRecords(path, format, bySymbol))
            {
                string key = bySymbol ? entry.Key : (entry.Value.Chromosome + StringTable.GetString352() + entry.Value.Position).ToUpper();
                if ((keyFilter == null || keyFilter.Count == 0 || keyFilter.ContainsKey(key)) && !parser.Records.Entries.ContainsKey(key))
                {
                    parser.Records.Entries.Add(key, entry.Value);
                }
            }
            if (format != RawDataFormat.Autodetect)
            {
                parser.Records.Format = format;
            }
            return parser.Records;
        }
    }
}
