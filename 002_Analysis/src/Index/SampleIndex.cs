using Genealogy;

namespace Index
{
    public class SampleIndex : IndexFileBase
    {
        public List<FamilyGroup> Families;

        public int Count => Samples.Count;

        public List<Genealogy.Record> Samples = new List<Genealogy.Record>();

        /// <summary>
        /// The line number of each sample becomes its offset. The order of lines must therefore
        /// match the order of samples in the data file.
        /// </summary>
        public SampleIndex(string filePath) : base(filePath)
        {
            var lineNum = 0;
            foreach (var line in File.ReadAllLines(filePath))
            {
                var record = new Genealogy.Record(line, lineNum);
                Samples.Add(record);
                lineNum++;
            }
            Samples.TrimExcess();

            // Groups keep their first-appearance order. Each family is resolved independently.
            Families = Samples.GroupBy(record => record.FamilyId)
                           .Select(group => new FamilyGroup(group))
                           .ToList();
        }
    }
}
