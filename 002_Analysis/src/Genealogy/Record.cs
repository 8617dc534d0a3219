using System;
using App.Strings;

namespace Genealogy
{
    /// <summary>
    /// 单个SNP位点的完整信息
    /// </summary>
    public class Record : IComparable<Record>
    {
        public string Name { get; private set; }
        public string Location { get; private set; }
        public string Reference { get; private set; }
        public string Alternate { get; private set; }
        public Visibility Strand { get; private set; }
        public string Notes { get; private set; }
        
        /// <summary>
        /// 在模板SNP列表中的索引
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// The line must split into at least six parts; runs of separators count as one, and the
        /// count of 6 keeps any later separators inside Notes.
        /// </summary>
        public Record(string line, int index)
        {
            var parts = line.Split(RecordFormat.Separators, 6, StringSplitOptions.RemoveEmptyEntries);
            Name = parts[0];
            Location = parts[1];
            Reference = parts[2];
            Alternate = parts[3];
            Notes = parts[5];
            
            string kind = parts[4];
            if (kind == StringTable.GetString169())
            {
                Strand = Visibility.First;
            }
            else if (kind == StringTable.GetString280())
            {
                Strand = Visibility.Second;
            }
            else
            {
                // Any strand text other than the two known values maps to Zero.
                Strand = Visibility.Zero;
            }
            
            Index = index;
        }

        /// <summary>
        /// Orders by Name, then by Location, both compared as strings, so location "10" sorts
        /// before "9".
        /// </summary>
        public int CompareTo(Record other)
        {
            int chrCompare = Name.CompareTo(other.Name);
            if (chrCompare != 0) return chrCompare;
            return Location.CompareTo(other.Location);
        }
    }
}
