/*
 * Dictionary lookup that falls back to the type's default, and a single-pass search for the
 * element with the largest selected key, using a given or default comparer.
 */
using System;
using System.Collections.Generic;
using App.Strings;

namespace Genealogy
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// The result of TryGetValue is ignored, so a missing key yields default(TValue), which is
		/// null for reference types and 0 for int, and never throws.
		/// </summary>
		public static TValue GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			dictionary.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Makes one pass and calls selector once per element. On a tie the earliest element is
		/// kept, because only a strictly greater key replaces it. An empty sequence throws
		/// InvalidOperationException.
		/// </summary>
		public static TSource MaxBy<TSource, TComparison>(this IEnumerable<TSource> source, Func<TSource, TComparison> selector, IComparer<TComparison> comparer)
		{
			if (source == null)
			{
				throw new ArgumentNullException(StringTable.GetString272());
			}
			if (selector == null)
			{
				throw new ArgumentNullException(StringTable.GetString273());
			}
			if (comparer == null)
			{
				throw new ArgumentNullException(StringTable.GetString274());
			}
			using (IEnumerator<TSource> enumerator = source.GetEnumerator())
			{
				if (!enumerator.MoveNext())
				{
					throw new InvalidOperationException(StringTable.GetString275());
				}
				TSource result = enumerator.Current;
				TComparison maxKey = selector(result);
				while (enumerator.MoveNext())
				{
					TSource current = enumerator.Current;
					TComparison key = selector(current);
					if (comparer.Compare(key, maxKey) > 0)
					{
						result = current;
						maxKey = key;
					}
				}
				return result;
			}
		}

		public static TSource MaxBy<TSource, TComparison>(this IEnumerable<TSource> source, Func<TSource, TComparison> selector)
		{
			return CollectionExtensions.MaxBy(source, selector, System.Collections.Generic.Comparer<TComparison>.Default);
		}
	}
}
