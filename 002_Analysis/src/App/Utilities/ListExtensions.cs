/*
 * Copies a list's elements from a start index onward into a new list.
 */
using System;
using System.Collections.Generic;
using App.Strings;

namespace App.Utilities
{
	public static class ListExtensions
	{
		public static List<TItem> GetTailFrom<TItem>(this List<TItem> source, int startIndex)
		{
			bool flag = source == null;
			if (flag)
			{
				throw new NullReferenceException(StringTable.GetString272());
			}
			// Negative starts clamp to 0, while starts beyond Count return an empty list, e.g.
			// start 5 on 3 items.
			bool flag2 = startIndex < 0;
			if (flag2)
			{
				startIndex = 0;
			}
			else
			{
				bool flag3 = startIndex > source.Count;
				if (flag3)
				{
					return new List<TItem>();
				}
			}
			List<TItem> list = new List<TItem>(source.Count - startIndex);
			for (int i = startIndex; i < source.Count; i++)
			{
				list.Add(source[i]);
			}
			return list;
		}
	}
}
