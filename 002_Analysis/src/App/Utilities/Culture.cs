using System.Globalization;
using App.Strings;

namespace App.Utilities;

internal static class Culture
{
    public static readonly CultureInfo Culture2 = CultureInfo.GetCultureInfo(StringTable.GetCultureName());
}
