using System.Collections.Generic;
using App.Strings;

namespace Definitions {

    /// <summary>
    /// The file format line: its key and the version written.
    /// </summary>
    public static class FormatVersion {
        public static readonly KeyValuePair<string, string> Current = new KeyValuePair<string, string>(StringTable.FormatVersionKey(), StringTable.FormatVersionValue());

        /// <summary>
        /// True for the format line's key, which the writer puts first on its own.
        /// </summary>
        public static bool IsReserved(string id) => id == Current.Key;
    }
}
