/*
 * Dictionary that remembers the order in which keys were first added. Lookups go to an inner
 * Dictionary, while a parallel key list gives the order used by enumeration, Keys, Values and
 * CopyTo. Every add and remove updates both, so the list's count stays equal to the dictionary's.
 * A key that is removed and then added again moves to the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Genealogy
{
	public class InsertionOrderedDictionary<TKey, TValue> : System.Collections.Generic.IDictionary<TKey, TValue>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.IEnumerable
	{
		private System.Collections.Generic.Dictionary<TKey, TValue> dictionary;
		private System.Collections.Generic.List<TKey> order;
		public InsertionOrderedDictionary(int capacity)
		{
			this.dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>();
			this.order = new System.Collections.Generic.List<TKey>();
		}
		public InsertionOrderedDictionary()
		{
			this.dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>();
			this.order = new System.Collections.Generic.List<TKey>();
		}
		/// <summary>
		/// The order list is appended to only for a new key. For a duplicate key, Dictionary.Add
		/// throws ArgumentException after the check, leaving both collections unchanged.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			if (!this.dictionary.ContainsKey(key))
			{
				this.order.Add(key);
			}
			this.dictionary.Add(key, value);
		}
		public void AddRange(System.Collections.Generic.IDictionary<TKey, TValue> source)
		{
			foreach (System.Collections.Generic.KeyValuePair<TKey, TValue> current in source)
			{
				this.Add(current.Key, current.Value);
			}
		}
		public bool ContainsKey(TKey key)
		{
			return this.dictionary.ContainsKey(key);
		}
		/// <summary>
		/// Returns a new list in insertion order; changing it does not affect this dictionary.
		/// </summary>
		public System.Collections.Generic.ICollection<TKey> Keys
		{
			get
			{
				return System.Linq.Enumerable.ToList<TKey>(this.order);
			}
		}
		/// <summary>
		/// Removing from the order list is a linear search, so removal takes time in proportion to
		/// Count.
		/// </summary>
		public bool Remove(TKey key)
		{
			if (this.dictionary.ContainsKey(key))
			{
				this.dictionary.Remove(key);
				this.order.Remove(key);
				return true;
			}
			return false;
		}
		public bool TryGetValue(TKey key, out TValue value)
		{
			return this.dictionary.TryGetValue(key, out value);
		}
		public System.Collections.Generic.ICollection<TValue> Values
		{
			get
			{
				return System.Linq.Enumerable.ToList<TValue>(this.order.Select(new Func<TKey, TValue>(this.GetValue)));
			}
		}
		public TValue this[TKey key]
		{
			get
			{
				return this.dictionary[key];
			}
			// Goes through Add, so assigning to a key that already exists throws instead of
			// replacing the value.
			set
			{
				this.Add(key, value);
			}
		}
		public void Add(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			this.Add(item.Key, item.Value);
		}
		public void Clear()
		{
			this.dictionary.Clear();
			this.order.Clear();
		}
		/// <summary>
		/// Linear scan of the pairs using KeyValuePair's default equality.
		/// </summary>
		public bool Contains(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			return System.Linq.Enumerable.Contains<System.Collections.Generic.KeyValuePair<TKey, TValue>>(this.dictionary, item);
		}
		/// <summary>
		/// Pairs are copied in insertion order, not in the inner dictionary's order.
		/// </summary>
		public void CopyTo(System.Collections.Generic.KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			System.Collections.Generic.KeyValuePair<TKey, TValue>[] pairs = System.Linq.Enumerable.ToArray<System.Collections.Generic.KeyValuePair<TKey, TValue>>(this.order.Select(new Func<TKey, System.Collections.Generic.KeyValuePair<TKey, TValue>>(this.GetPair)));
			pairs.CopyTo(array, arrayIndex);
		}
		public int Count
		{
			get
			{
				return this.order.Count;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Removes the entry only when the stored value equals item.Value under the default
		/// comparer. A matching key with a different value is left in place.
		/// </summary>
		public bool Remove(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			TValue value;
			if (this.dictionary.TryGetValue(item.Key, out value) && System.Collections.Generic.EqualityComparer<TValue>.Default.Equals(value, item.Value))
			{
				this.order.Remove(item.Key);
				this.dictionary.Remove(item.Key);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Each yielded pair reads the value at that moment. Adding or removing during enumeration
		/// makes the list enumerator throw InvalidOperationException.
		/// </summary>
		public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			System.Collections.Generic.List<TKey>.Enumerator enumerator = this.order.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TKey current = enumerator.Current;
				yield return new System.Collections.Generic.KeyValuePair<TKey, TValue>(current, this.dictionary[current]);
			}
			yield break;
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		private TValue GetValue(TKey key)
		{
			return this.dictionary[key];
		}
		private System.Collections.Generic.KeyValuePair<TKey, TValue> GetPair(TKey key)
		{
			return new System.Collections.Generic.KeyValuePair<TKey, TValue>(key, this.dictionary[key]);
		}
	}
}
