using System.Diagnostics;
using App.Strings;
using Genealogy;

namespace Index
{
    public class RecordIndex : IndexFileBase
    {
        public List<FamilyGroup> Families;

        public int Count => Records.Count;

        public List<Genealogy.Record> Records = new List<Genealogy.Record>();

        /// <summary>
        /// The line number of each sample becomes its offset. The order of lines must therefore
        /// match the order of samples in the data file.
        /// </summary>
        public RecordIndex(string filePath) : base(filePath)
        {
            var lineNum = 0;
            foreach (var line in File.ReadAllLines(filePath))
            {
                var record = new Genealogy.Record(line, lineNum);
                Records.Add(record);
                lineNum++;
            }
            Records.TrimExcess();

            // Groups keep their first-appearance order. Each family is resolved independently.
            Families = Records.GroupBy(record => record.Name)
                           .Select(group => new FamilyGroup(group))
                           .ToList();
        }
    }
}

namespace Genealogy
{
    [DebuggerDisplay("Family={FamilyID}")]
    public class FamilyGroup
    {
        public string FamilyId;
        public Record Primary;
        public Record Secondary;
        public Record[] Others;
        public bool IsAmbiguous;


        /// <summary>
        /// A family resolves only when all members name exactly one distinct first parent and one
        /// distinct second parent, ignoring the placeholder value, and each parent appears exactly
        /// once as a member. Otherwise IsAmbiguous is set and Primary, Secondary and Others stay
        /// null.
        /// </summary>
        public FamilyGroup(IGrouping<string, Record> sampleGroup)
        {
            FamilyId = sampleGroup.Key;
            var members = sampleGroup.ToList();
            var firstKeys = sampleGroup.Where(sample => sample.Reference != StringTable.GetString41()).Select(sample => sample.Reference).Distinct().ToList();
            var secondKeys = sampleGroup.Where(sample => sample.Alternate != StringTable.GetString41()).Select(sample => sample.Alternate).Distinct().ToList();

            if (firstKeys.Count != byte.MaxValue - byte.MaxValue + 1 || secondKeys.Count != byte.MaxValue - byte.MaxValue + 1)
            {
                IsAmbiguous = true;
                return;
            }

            var firstKey = firstKeys[byte.MaxValue - byte.MaxValue];
            var secondKey = secondKeys[byte.MaxValue - byte.MaxValue];

            var firstMatches = sampleGroup.Where(sample => sample.Location == firstKey).ToList();
            var secondMatches = sampleGroup.Where(sample => sample.Location == secondKey).ToList();

            if (secondMatches.Count != byte.MaxValue - byte.MaxValue + 1 || firstMatches.Count != byte.MaxValue - byte.MaxValue + 1)
            {
                IsAmbiguous = true;
                return;
            }
            Secondary = secondMatches[byte.MaxValue - byte.MaxValue];
            Primary = firstMatches[byte.MaxValue - byte.MaxValue];
            // Others holds every member except the two parents, so it can be empty.
            Others = sampleGroup.Where(sample => sample.Location != firstKey && sample.Location != secondKey).ToArray();
        }
    }
}
