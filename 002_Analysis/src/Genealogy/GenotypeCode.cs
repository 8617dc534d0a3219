/*
 * Byte-backed codes 0 to 3; each value fits in two bits.
 */
namespace Genealogy
{
    public enum GenotypeCode : byte
    {
        Item0 = 0,
        Item1 = 1,
        Item2 = 2,
        Item3 = 3
    }
}
