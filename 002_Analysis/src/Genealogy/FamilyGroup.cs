using System.Diagnostics;
using App.Strings;

namespace Genealogy
{
    [DebuggerDisplay("Family={FamilyID}")]
    public class FamilyGroup
    {
        public string FamilyId;
        public Record FirstParent;
        public Record SecondParent;
        public Record[] Others;
        public bool IsAmbiguous;


        /// <summary>
        /// A family resolves only when all members name exactly one distinct first parent and one
        /// distinct second parent, ignoring the placeholder value, and each parent appears exactly
        /// once as a member. Otherwise IsAmbiguous is set and FirstParent, SecondParent and Others stay
        /// null.
        /// </summary>
        public FamilyGroup(IGrouping<string, Record> sampleGroup)
        {
            FamilyId = sampleGroup.Key;
            var members = sampleGroup.ToList();
            var firstKeys = sampleGroup.Where(sample => sample.FirstParentId != StringTable.GetString41()).Select(sample => sample.FirstParentId).Distinct().ToList();
            var secondKeys = sampleGroup.Where(sample => sample.SecondParentId != StringTable.GetString41()).Select(sample => sample.SecondParentId).Distinct().ToList();

            if (firstKeys.Count != byte.MaxValue - byte.MaxValue + 1 || secondKeys.Count != byte.MaxValue - byte.MaxValue + 1)
            {
                IsAmbiguous = true;
                return;
            }

            var firstKey = firstKeys[byte.MaxValue - byte.MaxValue];
            var secondKey = secondKeys[byte.MaxValue - byte.MaxValue];

            var firstMatches = sampleGroup.Where(sample => sample.IndividualId == firstKey).ToList();
            var secondMatches = sampleGroup.Where(sample => sample.IndividualId == secondKey).ToList();

            if (secondMatches.Count != byte.MaxValue - byte.MaxValue + 1 || firstMatches.Count != byte.MaxValue - byte.MaxValue + 1)
            {
                IsAmbiguous = true;
                return;
            }
            SecondParent = secondMatches[byte.MaxValue - byte.MaxValue];
            FirstParent = firstMatches[byte.MaxValue - byte.MaxValue];
            // Others holds every member except the two parents, so it can be empty.
            Others = sampleGroup.Where(sample => sample.IndividualId != firstKey && sample.IndividualId != secondKey).ToArray();
        }
    }
}
