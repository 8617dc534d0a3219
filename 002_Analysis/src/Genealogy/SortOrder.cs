/*
 * Six-valued enum numbered 0 to 5; Item0 is the default.
 */
namespace Genealogy
{
    public enum SortOrder
    {
        Item0,
        Item1,
        Item2,
        Item3,
        Item4,
        Item5
    }
}
