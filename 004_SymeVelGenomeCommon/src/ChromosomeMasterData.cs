/*
 * Holds a fixed table of per-chromosome length and start values and looks entries up by enum or by
 * number. The table is a static list filled once at type initialisation; both lookups scan it
 * linearly and return the first match, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SymeVel.Genome.Common
{
    /// <summary>
    /// One row of the table, pairing a chromosome with two base-pair counts.
    /// </summary>
    public class ChromosomeMasterData
    {
        public ChromosomeType Chromosome { get; set; }
        public long Length { get; set; }
        /// <summary>
        /// Zero for most rows; only Chr13, Chr14, Chr15, Chr21 and Chr22 carry a nonzero value
        /// here.
        /// </summary>
        public long Start { get; set; } 
    }
    public static class ChromosomeMasterDataCollection
    {
        /// <summary>
        /// Has 24 rows, Chr1 through ChrY in enum order, so ChrPseudoY and ChrMT have no entry. The
        /// list is public and mutable, so changes made by callers are seen by every later lookup.
        /// </summary>
        public static List<ChromosomeMasterData> chromosomeMasterDatas = new List<ChromosomeMasterData>
        {
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr1, Length=249250621, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr2, Length=243199273, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr3, Length=198022430, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr4, Length=191154276, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr5, Length=180915260, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr6, Length=171115067, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr7, Length=159138663, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr8, Length=146364022, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr9, Length=141213431, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr10, Length=135534747, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr11, Length=135006516, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr12, Length=133851895, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr13, Length=115169878, Start=19509431},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr14, Length=107349540, Start=20466824},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr15, Length=102531392, Start=22927167},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr16, Length=90354753, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr17, Length=81195210, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr18, Length=78077248, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr19, Length=59128983, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr20, Length=63025520, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr21, Length=48129895, Start=15215814},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.Chr22, Length=51304566, Start=17075353},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.ChrX, Length=155270560, Start=0},
            new ChromosomeMasterData{ Chromosome=ChromosomeType.ChrY, Length=59373566, Start=0},
        };
        public static ChromosomeMasterData GetChromosome(ChromosomeType chromosome)
        {
            return chromosomeMasterDatas.FirstOrDefault(x => chromosome == x.Chromosome);
        }
        /// <summary>
        /// Compares against the enum's underlying value, so 1 finds Chr1 and 23 finds ChrX, while
        /// 25, 26 or any number outside 1–24 returns null.
        /// </summary>
        public static ChromosomeMasterData GetChromosome(Int32 chromosome)
        {
            return chromosomeMasterDatas.FirstOrDefault(x => chromosome == (int)x.Chromosome);
        }
    }
}
