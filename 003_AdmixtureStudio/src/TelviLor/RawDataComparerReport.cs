/*
 * Counters for comparing two raw genotype files. They cover totals per file, matches and
 * differences with and without no calls, SNPs missing from either file, per-chromosome tallies and
 * a genotype count map.
 */
using System.Collections.Generic;

namespace TelviLor
{
    public class RawDataComparerReport
    {
        // snps of file 1
        public int TotalSnpsFile1 { get; set; }
        // snps of file 2
        public int TotalSnpsFile2 { get; set; }
        // total different snps
        public int TotalDifferent { get; set; }
        // total different snps with no calls (no calls are included)
        public int TotalDifferentIncludingNoCalls { get; set; }
        // total different snps without no calls (no calls are not included)
        public int TotalDifferentNotIncludingNoCalls { get; set; }
        /// <summary>
        /// The Equal counters follow the same split as the Different counters above: overall, with
        /// and without no calls, plus a count where both files have a no call.
        /// </summary>
        public int TotalEqual { get; set; }
        public int TotalEqualIncludingNoCalls { get; set; }
        public int TotalEqualNotIncludingNoCalls { get; set; }
        public int TotalEqualNoCallsBothFiles { get; set; }
        public int TotalFile1SnpsNotFoundFile2 { get; set; }
        public int TotalFile2SnpsNotFoundFile1 { get; set; }
        public int TotalCommonSnpsFound { get; set; }

        public int TotalDifferentHalfGenotype { get; set; }
        public int TotalDifferentFullGenotype { get; set; }
        public int TotalDifferentGenotypesByNoCallsOneFile { get; set; }
        public int TotalDifferentGenotypesByNoCallsBothFiles { get; set; }
        public int TotalNoCallsFile1 { get; set; }
        public int TotalNoCallsFile2 { get; set; }

        /// <summary>
        /// The three per-chromosome arrays are not created here, so they stay null until assigned.
        /// </summary>
        public int[] ChromosomeEquals { get; set; }
        public int[] ChromosomeHalfEquals { get; set; }
        public int[] ChromosomeNotEquals { get; set; }
        public Dictionary<string, int> TotalGenotypeCount { get; set; }

        public RawDataComparerReport()
        {
            // Only this dictionary is created in the constructor, so string keys can be counted
            // into it at once without a null check.
            TotalGenotypeCount = new Dictionary<string, int>();
        }
    }
}
