using System.Collections.Generic;
using System.Linq;

namespace TelviLorGui
{
    /// <summary>
    /// Holds counts filled in elsewhere; the array properties start null, so the computed X and
    /// autosome totals throw until TotalSnpsByChromosome is set with at least 23 entries.
    /// </summary>
    public class RawDataReport
    {
        // count of all snps with no calls
        public int NoCalls { get; set; }
        // count of all flipped snps
        public int FlippedSnps { get; set; }
        // count of all homozygous snps
        public int Homozygous { get; set; }
        // count of all heterozygous snps
        public int Heterozygous { get; set; }
        // count of all snps
        public int TotalSnps { get; set; }
        // count of all successful loaded genotypes
        public int TotalGenotypes { get; set; }
        // count of all snps on chromosome 1 to 22
        public int TotalSnps1to22 { get => TotalSnpsByChromosome.Take(22).Sum(); }
        // count of all snps on chromosome X
        public int TotalSnpsX { get => TotalSnpsByChromosome[22]; }
        // count of all heterozygous snps on chromsome 1 to 22
        public int TotalSnpsHeterozygous1to22{ get; set; }
        // count of all homozygous snps on chromsome 1 to 22
        public int TotalSnpsHomozygous1to22 { get; set; }
        // count of all heterozygous snps on chromsome X
        public int TotalSnpsHeterozygousX { get; set; }
        // count of all homozygous snps on chromsome X
        public int TotalSnpsHomozygousX { get; set; }
        // count of snps on chromsome 1 to 22 - with homozygous and heterozygous, but not no calls and not flipped
        public int TotalSnps1to22HetHom { get=> TotalSnpsHeterozygous1to22 + TotalSnpsHomozygous1to22; }
        // count of snps on chromsome X - with homozygous and heterozygous, but not no calls and not flipped
        public int TotalSnpsXHetHom { get => TotalSnpsHeterozygousX + TotalSnpsHomozygousX; }
        // determination whether male or female
        public bool IsMale { get=> TotalSnpsXHetHom>0 && ((double)TotalSnpsHeterozygousX / TotalSnpsXHetHom) < 0.1; }


        // snp count of each chromosome 1 to 22, X, Xy, Mt
        public int[] TotalSnpsByChromosome { get; set; }
        // no calls of each chromosome 1 to 22, X, Xy, Mt
        public int[] TotalNocallsByChromosome { get; set; }
        // homozygous of each chromosome 1 to 22, X, Xy, Mt
        public int[] TotalHomozygousByChromosome { get; set; }
        // heterozygous of each chromosome 1 to 22, X, Xy, Mt
        public int[] TotalHeterozygousByChromosome { get; set; }
        // flipped of each chromosome 1 to 22, X, Xy, Mt
        public int[] TotalFlippedSnpsByChromosome { get; set; }

        // A count of unique genotypes
        public Dictionary<string, int> GenotypeCount { get; set; }

    }
}
