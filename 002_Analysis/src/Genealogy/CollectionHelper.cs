/*
 * Static helpers that split a string into a caller-supplied array, check or produce sorted
 * sequences, and format a dictionary as text. The split methods never grow parts: they fill it
 * from index 0 and return how many slots were written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Genealogy
{
	public class CollectionHelper
	{
		public static int Split(string text, string[] parts, char separator)
		{
			return CollectionHelper.Split(text, parts, separator, false);
		}
		/// <summary>
		/// Consecutive separators give empty parts, and one leading separator is skipped. Example:
		/// "a,b,c,d" with two slots gives "a" and "b". With keepRest, the tail is joined back onto
		/// the last slot, giving "a" and "b,c,d". Text that is only the separator returns 0.
		/// </summary>
		public static int Split(string text, string[] parts, char separator, bool keepRest)
		{
			int capacity = parts.Length;
			int count = 0;
			int start = 0;
			int index = text.IndexOf(separator);
			if (index == 0)
			{
				if (text.Length <= 1)
				{
					return 0;
				}
				start = 1;
				index = text.IndexOf(separator, start);
			}
			if (index < 0)
			{
				parts[count++] = text;
				return count;
			}
			while (index > 0 && count < capacity)
			{
				parts[count++] = text.Substring(start, index - start);
				start = index + 1;
				index = text.IndexOf(separator, start);
			}
			if (keepRest && count == capacity)
			{
				parts[count - 1] = parts[count - 1] + separator.ToString() + text.Substring(start);
				return count;
			}
			if (count < capacity)
			{
				string rest = text.Substring(start);
				parts[count++] = rest;
				return count;
			}
			return count;
		}
		public static int SplitOnWhitespace(string text, string[] parts)
		{
			int capacity = parts.Length;
			int count = 0;
			int start = 0;
			int tab = text.IndexOf('\t');
			int space = text.IndexOf(' ');
			// Earliest tab or space, or -1 when neither occurs. A leading space or tab makes this
			// 0, so the loop does not run and the whole text becomes one part.
			int next = (tab < 0) ? space : ((space < 0) ? tab : Math.Min(space, tab));
			while (next > 0 && count < capacity)
			{
				parts[count++] = text.Substring(start, next - start);
				start = next + 1;
				// Only spaces are skipped, so "a  b" gives "a" and "b", but two tabs in a row
				// leave an empty part between them.
				while (start < text.Length && text[start] == ' ')
				{
					start++;
				}
				tab = text.IndexOf('\t', start);
				space = text.IndexOf(' ', start);
				next = ((tab < 0) ? space : ((space < 0) ? tab : Math.Min(space, tab)));
			}
			if (count < capacity)
			{
				string rest = text.Substring(start);
				parts[count++] = rest;
			}
			return count;
		}
		/// <summary>
		/// Checks for non-decreasing order, so equal neighbours pass. Source is read twice, once
		/// for its first item.
		/// </summary>
		public static bool IsSorted<T>(System.Collections.Generic.IEnumerable<T> source) where T : System.IComparable<T>
		{
			T previous = source.FirstOrDefault<T>();
			foreach (T item in source)
			{
				if (previous.CompareTo(item) > 0)
				{
					return false;
				}
				previous = item;
			}
			return true;
		}
		public static System.Collections.Generic.IList<T> Sorted<T>(System.Collections.Generic.IList<T> source)
		{
			System.Collections.Generic.List<T> list = source.ToList<T>();
			list.Sort();
			return list;
		}
		public static string ToSortedString<TKey, TValue>(System.Collections.Generic.IDictionary<TKey, TValue> dictionary)
		{
			System.Collections.Generic.List<TKey> keys = new System.Collections.Generic.List<TKey>(dictionary.Keys);
			keys.Sort();
			System.Collections.Generic.List<string> entries = new System.Collections.Generic.List<string>();
			foreach (TKey key in keys)
			{
				entries.Add(key + App.Strings.StringTable.GetString24() + dictionary[key].ToString());
			}
			return App.Strings.StringTable.GetString112() + string.Join(App.Strings.StringTable.GetString113(), entries) + App.Strings.StringTable.GetString114();
		}
	}
}
