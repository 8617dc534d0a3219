using App.Strings;

namespace Definitions {

    public static class Delimiters {

        /// <summary>
        /// Separates the names in a FILTER column: the text the writer joins them with.
        /// </summary>
        public static readonly string[] FilterDelimiters = { StringTable.GetString121() };
    }
}
