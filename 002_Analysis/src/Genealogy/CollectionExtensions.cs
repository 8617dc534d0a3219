using System;
using System.Collections.Generic;
using App.Strings;

namespace Genealogy
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// Returns default(TValue) when the key is absent: null for reference types, zero for
		/// numbers.
		/// </summary>
		public static TValue GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> src, TKey key)
		{
			TValue value;
			src.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Returns the first element with the greatest key. Only a strictly greater key replaces
		/// the current result, so ties keep the earlier element. An empty source throws
		/// InvalidOperationException, and the selector runs once per element.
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
				TComparison arg = selector(result);
				while (enumerator.MoveNext())
				{
					TSource current = enumerator.Current;
					TComparison arg2 = selector(current);
					if (comparer.Compare(arg2, arg) > 0)
					{
						result = current;
						arg = arg2;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Uses Comparer&lt;TComparison&gt;.Default.
		/// </summary>
		public static TSource MaxBy<TSource, TComparison>(this IEnumerable<TSource> source, Func<TSource, TComparison> selector)
		{
			return CollectionExtensions.MaxBy(source, selector, System.Collections.Generic.Comparer<TComparison>.Default);
		}
	}
}
