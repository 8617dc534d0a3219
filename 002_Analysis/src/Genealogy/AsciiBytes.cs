using System.Text;

namespace Genealogy {

    /// <summary>
    /// Provides easiest way to handle texts.
    /// </summary>
    public static class AsciiBytes
    {
        /// <summary>
        /// Gets a byte arrays of contents of a specified strings exactly.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>string as binary.</returns>
        public static byte[] ToAsciiBytes(string str)
        {
            // Encoding.ASCII writes one byte per character and replaces each non-ASCII character
            // with '?'. A null string throws ArgumentNullException.
            return Encoding.ASCII.GetBytes(str);
        }
    }
}
