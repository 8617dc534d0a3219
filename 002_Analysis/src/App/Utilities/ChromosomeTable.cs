using System.Collections.Generic;
using Analysis;

namespace App.Utilities
{
    /// <summary>
    /// Marker counts per chromosome of the sites being scanned, indexed by Column value (0 holds
    /// the markers of no known chromosome). Load counts Sites again.
    /// </summary>
    public static class ChromosomeTable
    {
        public static List<Record> Sites = new List<Record>();
        private static int[] counts = new int[0];

        public static void Load()
        {
            counts = new int[(int)Column.Slot26 + 1];
            foreach (Record site in Sites)
                counts[(int)site.Column]++;
        }

        public static int Count() { return counts.Length; }

        public static int SiteCount(int chromosome) { return counts[chromosome]; }
    }
}
