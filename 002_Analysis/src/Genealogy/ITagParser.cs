/*
 * Turns text into a tag-to-value map; expectedTagOrder may be empty.
 */
using System.Collections.Generic;

namespace Genealogy
{
    internal interface ITagParser
    {
        IDictionary<string, string> ParseTags(string text, params string[] expectedTagOrder);
    }
}
