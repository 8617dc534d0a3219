/*
 * Compiles a case-insensitive pattern on every call and returns trimmed capture text: one group of
 * the first match, that group from each match, or all non-blank groups of every match in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Analysis;

public static class RegexHelper
{
    /// <summary>
    /// Multiline lets ^ and $ match at line breaks, while Singleline lets a dot cross them. With no
    /// match the group value is empty, so an empty string comes back.
    /// </summary>
    public static string MatchGroup(string pattern, string input, int groupIndex = 1, bool multiline = true)
    {
        if (multiline)
        {
            return new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnoreCase).Match(input).Groups[groupIndex].Value.Trim();
        }
        return new Regex(pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase).Match(input).Groups[groupIndex].Value.Trim();
    }

    public static ArrayList CollectMatches(string pattern, string input, int groupIndex = 1)
    {
        ArrayList arrayList = new ArrayList();
        foreach (Match item in new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnoreCase).Matches(input))
        {
            arrayList.Add(item.Groups[groupIndex].Value.Trim());
        }
        return arrayList;
    }

    public static List<string> CollectGroups(string pattern, string input)
    {
        List<string> list = new List<string>();
        foreach (Match item in new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnoreCase).Matches(input))
        {
            int num = 0;
            foreach (Group group in item.Groups)
            {
                num++;
                // Counter value 1 is group 0, the whole match, so only the numbered groups are
                // kept.
                if (num != 1 && !string.IsNullOrWhiteSpace(group.Value))
                {
                    list.Add(group.Value.Trim());
                }
            }
        }
        return list;
    }
}
