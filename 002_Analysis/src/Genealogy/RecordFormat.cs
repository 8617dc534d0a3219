/*
 * Holds the space and tab separators that IndexRecord splits lines on.
 */
namespace Genealogy
{
    public static class RecordFormat
    {
        public const int FieldCount = byte.MaxValue - byte.MaxValue + 4;

        public static char[] Separators = [' ', '\t'];
    }
}
