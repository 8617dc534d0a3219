/*
 * Five-valued enum numbered 0 to 4; Item0 is the default.
 */
namespace Genealogy
{
    public enum FieldType
    {
        Item0,
        Item1,
        Item2,
        Item3,
        Item4
    }
}
