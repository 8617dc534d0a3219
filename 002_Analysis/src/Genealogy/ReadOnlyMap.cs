/*
 * Dictionary wrapper whose contents are fixed by its constructor. Members that read pass through
 * to the inner Dictionary, and every member that would add, change or remove an entry throws. The
 * inner dictionary is protected, so a derived class can still change it. Enumeration, Keys and
 * Values follow the inner Dictionary's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Genealogy
{
	public class ReadOnlyMap<TKey, TValue> : System.Collections.Generic.IDictionary<TKey, TValue>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.IEnumerable
	{
		protected System.Collections.Generic.Dictionary<TKey, TValue> items = new System.Collections.Generic.Dictionary<TKey, TValue>();
		public ReadOnlyMap()
		{
		}
		/// <summary>
		/// Uses Dictionary.Add, so a duplicate key in source throws ArgumentException.
		/// </summary>
		public ReadOnlyMap(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>> source)
		{
			foreach (System.Collections.Generic.KeyValuePair<TKey, TValue> current in source)
			{
				this.items.Add(current.Key, current.Value);
			}
		}
		public void Add(TKey key, TValue value)
		{
			throw new System.Exception(App.Strings.StringTable.GetString136());
		}
		public bool ContainsKey(TKey key)
		{
			return this.items.ContainsKey(key);
		}
		/// <summary>
		/// Returns the inner dictionary's live key collection, not a copy, so it reflects any
		/// change a derived class makes. Values below behaves the same way.
		/// </summary>
		public System.Collections.Generic.ICollection<TKey> Keys
		{
			get
			{
				return this.items.Keys;
			}
		}
		public bool Remove(TKey key)
		{
			throw new System.Exception(App.Strings.StringTable.GetString137());
		}
		public bool TryGetValue(TKey key, out TValue value)
		{
			return this.items.TryGetValue(key, out value);
		}
		public System.Collections.Generic.ICollection<TValue> Values
		{
			get
			{
				return this.items.Values;
			}
		}
		public TValue this[TKey key]
		{
			// A missing key throws KeyNotFoundException from the inner Dictionary; check with
			// TryGetValue first.
			get
			{
				return this.items[key];
			}
			set
			{
				throw new System.Exception(App.Strings.StringTable.GetString138());
			}
		}
		public void Add(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			throw new System.Exception(App.Strings.StringTable.GetString136());
		}
		public void Clear()
		{
			throw new System.Exception(App.Strings.StringTable.GetString139());
		}
		/// <summary>
		/// Linear scan comparing key and value with KeyValuePair's default equality.
		/// </summary>
		public bool Contains(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			return System.Linq.Enumerable.Contains<System.Collections.Generic.KeyValuePair<TKey, TValue>>(this.items, item);
		}
		/// <summary>
		/// The cast is needed because Dictionary implements this CopyTo explicitly on the
		/// interface.
		/// </summary>
		public void CopyTo(System.Collections.Generic.KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>)this.items).CopyTo(array, arrayIndex);
		}
		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}
		public bool Remove(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			throw new System.Exception(App.Strings.StringTable.GetString140());
		}
		public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
