/*
 * Numbers the chromosomes from 1 so that enum values can stand in for chromosome numbers in
 * integer-keyed lookups.
 */
namespace SymeVel.Genome.Common
{
    public enum ChromosomeType
    {
        /// <summary>
        /// Later members count up from here: ChrX is 23, ChrY 24, ChrPseudoY 25 and ChrMT 26.
        /// </summary>
        Chr1 = 1,
        Chr2,
        Chr3,
        Chr4,
        Chr5,
        Chr6,
        Chr7,
        Chr8,
        Chr9,
        Chr10,
        Chr11,
        Chr12,
        Chr13,
        Chr14,
        Chr15,
        Chr16,
        Chr17,
        Chr18,
        Chr19,
        Chr20,
        Chr21,
        Chr22,
        ChrX,
        ChrY,
        ChrPseudoY,
        ChrMT
    };
}
