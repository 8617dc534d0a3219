/*
 * Loads a variant list file line by line into IndexRecord values, keeping them in a list sorted by
 * key for binary search and in a dictionary for direct lookup.
 */
using System.IO;
using Genealogy;

namespace Index
{
    public class NameIndex : IndexFileBase
    {
        public List<IndexRecord> Records;
        public Dictionary<string, IndexRecord> RecordsByName;

        public NameIndex(string filePath) : base(filePath)
        {
            RecordsByName = new Dictionary<string, IndexRecord>();
            Records = new List<IndexRecord>();
            var lineNum = 0;
            foreach (var line in File.ReadLines(filePath))
            {
                // The zero-based line number becomes the record's offset into the packed data
                // file.
                var record = new IndexRecord(line, lineNum);
                Records.Add(record);
                // Dictionary.Add throws on a repeated key, so every key in the file must be
                // distinct.
                RecordsByName.Add(record.Key, record);
                lineNum++;
            }
            Records.TrimExcess();
            Records.Sort();
        }

        public int? IndexOf(string key)
        {
            var record = new IndexRecord(key);
            var index = Records.BinarySearch(record);
            // BinarySearch returns a negative complement when the key is absent, and that case
            // becomes null.
            if (index < byte.MaxValue - byte.MaxValue)
            {
                return null;
            }
            return index;
        }

        public IndexRecord Find(string key)
        {
            IndexRecord record;
            // A missing key leaves a default record whose Key is null.
            RecordsByName.TryGetValue(key, out record);
            return record;
        }
    }
}
