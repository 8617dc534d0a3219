/*
 * Byte-backed; Zero is declared last, yet 0 makes it the default value.
 */
namespace Genealogy
{
    public enum Sex : byte
    {
        First = 1,
        Second = 2,
        Zero = 0
    }
}
