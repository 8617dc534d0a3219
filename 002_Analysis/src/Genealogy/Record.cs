using System;
using App.Strings;

namespace Genealogy
{
    /// <summary>
    /// One sample line of a family file: family, individual, parents, sex and phenotype
    /// </summary>
    public class Record : IComparable<Record>
    {
        public string FamilyId { get; private set; }
        public string IndividualId { get; private set; }
        public string FirstParentId { get; private set; }
        public string SecondParentId { get; private set; }
        public Sex Sex { get; private set; }
        public string Phenotype { get; private set; }
        
        /// <summary>
        /// The line's number in the file
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// The line must split into at least six parts; runs of separators count as one, and the
        /// count of 6 keeps any later separators inside Phenotype.
        /// </summary>
        public Record(string line, int index)
        {
            var parts = line.Split(RecordFormat.Separators, 6, StringSplitOptions.RemoveEmptyEntries);
            FamilyId = parts[0];
            IndividualId = parts[1];
            FirstParentId = parts[2];
            SecondParentId = parts[3];
            Phenotype = parts[5];
            
            string kind = parts[4];
            if (kind == StringTable.GetString169())
            {
                Sex = Sex.First;
            }
            else if (kind == StringTable.GetString280())
            {
                Sex = Sex.Second;
            }
            else
            {
                // Any sex text other than the two known values maps to Zero.
                Sex = Sex.Zero;
            }
            
            Index = index;
        }

        /// <summary>
        /// Orders by FamilyId, then by IndividualId, both compared as strings, so id "10" sorts
        /// before "9".
        /// </summary>
        public int CompareTo(Record other)
        {
            int familyCompare = FamilyId.CompareTo(other.FamilyId);
            if (familyCompare != 0) return familyCompare;
            return IndividualId.CompareTo(other.IndividualId);
        }
    }
}
