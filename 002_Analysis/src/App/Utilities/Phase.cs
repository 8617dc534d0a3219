/*
 * Three-valued internal enum numbered 0 to 2; Item0 is its default.
 */
namespace App.Utilities
{
    internal enum Phase
    {
        Item0,
        Item1,
        Item2
    }
}
