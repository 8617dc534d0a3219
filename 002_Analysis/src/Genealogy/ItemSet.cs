/*
 * Set that keeps its items in the order they were first added. A HashSet answers membership and
 * set comparisons, while a List holds the order used by enumeration and CopyTo. Each mutating
 * method updates both, so they hold the same items. A set made read-only at construction stays
 * that way, because the flag's setter is private and only the constructors set it. Mutating calls
 * then throw, except Clear, which does nothing.
 */
using System;
using System.Linq;
namespace Genealogy
{
	[Serializable]
	public class ItemSet<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable, System.Collections.Generic.ISet<T>, System.Collections.Generic.ICollection<T>
	{
		private System.Collections.Generic.HashSet<T> lookup;
		private System.Collections.Generic.List<T> items;
		private bool isReadOnly;
		public ItemSet(bool readOnly = false)
		{
			this.lookup = new System.Collections.Generic.HashSet<T>();
			this.items = new System.Collections.Generic.List<T>();
			this.IsReadOnly = readOnly;
		}
		/// <summary>
		/// Duplicates in source are dropped, keeping each item's first position. Example: source a,
		/// b, a gives items a, b.
		/// </summary>
		public ItemSet(System.Collections.Generic.IEnumerable<T> source, bool readOnly = false)
		{
			this.lookup = new System.Collections.Generic.HashSet<T>();
			this.items = new System.Collections.Generic.List<T>();
			System.Collections.Generic.IEnumerator<T> enumerator = source.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					T current = enumerator.Current;
					this.Add(current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			// Set only after the copy loop because Add throws once the set is read-only.
			this.IsReadOnly = readOnly;
		}
		/// <summary>
		/// Returns true only when the item was not already present; a duplicate leaves the order
		/// unchanged.
		/// </summary>
		public bool Add(T item)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			if (!this.lookup.Contains(item))
			{
				this.lookup.Add(item);
				this.items.Add(item);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Each item goes through Add, so duplicates are skipped rather than rejected.
		/// </summary>
		public void AddRange(System.Collections.Generic.IEnumerable<T> source)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			System.Collections.Generic.IEnumerator<T> enumerator = source.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					T current = enumerator.Current;
					this.Add(current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}
		/// <summary>
		/// The list is rebuilt by filtering, so the items that remain keep their order. other is
		/// enumerated once for every item, so pass a collection that can be read more than once.
		/// Throws when the set is read-only.
		/// </summary>
		public void ExceptWith(System.Collections.Generic.IEnumerable<T> other)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			this.lookup.ExceptWith(other);
			this.items = System.Linq.Enumerable.ToList<T>(System.Linq.Enumerable.Where<T>(this.items, item => !System.Linq.Enumerable.Contains<T>(other, item)));
		}
		/// <summary>
		/// Same filtering and read-only rule as ExceptWith. Surviving items keep their original
		/// order, not the order of other.
		/// </summary>
		public void IntersectWith(System.Collections.Generic.IEnumerable<T> other)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			this.lookup.IntersectWith(other);
			this.items = System.Linq.Enumerable.ToList<T>(System.Linq.Enumerable.Where<T>(this.items, item => System.Linq.Enumerable.Contains<T>(other, item)));
		}
		/// <summary>
		/// This comparison and the ones below use only the hash set, so order and duplicates in
		/// other make no difference.
		/// </summary>
		public bool IsProperSubsetOf(System.Collections.Generic.IEnumerable<T> other)
		{
			return this.lookup.IsProperSubsetOf(other);
		}
		public bool IsProperSupersetOf(System.Collections.Generic.IEnumerable<T> other)
		{
			return this.lookup.IsProperSupersetOf(other);
		}
		public bool IsSubsetOf(System.Collections.Generic.IEnumerable<T> other)
		{
			return this.lookup.IsSubsetOf(other);
		}
		public bool IsSupersetOf(System.Collections.Generic.IEnumerable<T> other)
		{
			return this.lookup.IsSupersetOf(other);
		}
		public bool Overlaps(System.Collections.Generic.IEnumerable<T> other)
		{
			return this.lookup.Overlaps(other);
		}
		public bool SetEquals(System.Collections.Generic.IEnumerable<T> other)
		{
			return this.lookup.SetEquals(other);
		}
		/// <summary>
		/// Throws NotSupportedException whatever the argument, as UnionWith below does; add items
		/// with Add or AddRange instead.
		/// </summary>
		public void SymmetricExceptWith(System.Collections.Generic.IEnumerable<T> other)
		{
			throw new System.NotSupportedException(App.Strings.StringTable.GetString134());
		}
		public void UnionWith(System.Collections.Generic.IEnumerable<T> other)
		{
			throw new System.NotSupportedException(App.Strings.StringTable.GetString134());
		}
		/// <summary>
		/// Same as Add, but called through the ICollection interface, which has no return value.
		/// </summary>
		void System.Collections.Generic.ICollection<T>.Add(T item)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			if (!this.lookup.Contains(item))
			{
				this.lookup.Add(item);
				this.items.Add(item);
			}
		}
		/// <summary>
		/// On a read-only set this returns without clearing and without throwing.
		/// </summary>
		public void Clear()
		{
			if (!this.IsReadOnly)
			{
				this.lookup.Clear();
				this.items.Clear();
			}
		}
		public bool Contains(T item)
		{
			return this.lookup.Contains(item);
		}
		public void CopyTo(T[] array, int arrayIndex)
		{
			this.items.CopyTo(array, arrayIndex);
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
				return this.isReadOnly;
			}
			private set
			{
				this.isReadOnly = value;
			}
		}
		/// <summary>
		/// List.Remove searches linearly, so this takes time in proportion to Count.
		/// </summary>
		public bool Remove(T item)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			if (this.lookup.Contains(item))
			{
				this.lookup.Remove(item);
				this.items.Remove(item);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Throws when an item is not present. Items removed before that item stay removed.
		/// </summary>
		public void RemoveRange(System.Collections.Generic.IEnumerable<T> source)
		{
			if (this.IsReadOnly)
			{
				throw new System.Exception(App.Strings.StringTable.GetString133());
			}
			System.Collections.Generic.IEnumerator<T> enumerator = source.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					T current = enumerator.Current;
					if (!this.Remove(current))
					{
						throw new System.Exception(App.Strings.StringTable.GetString135());
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}
		/// <summary>
		/// Enumerates in insertion order. Changing the set during enumeration makes the List
		/// enumerator throw InvalidOperationException.
		/// </summary>
		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
		/// <summary>
		/// Explicit interface form that returns the same list enumerator as the public method.
		/// </summary>
		System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
	}
}
