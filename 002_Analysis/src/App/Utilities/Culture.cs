/*
 * Holds one shared CultureInfo, named by StringTable, for formatting values.
 */
using System.Globalization;
using App.Strings;

namespace App.Utilities;

internal static class Culture
{
    public static readonly CultureInfo Formatting = CultureInfo.GetCultureInfo(StringTable.GetCultureName());
}
