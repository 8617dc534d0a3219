/*
 * Maps string keys to groups of names and creates a group the first time an unknown key is read
 * through the indexer. A new group takes its names from the key. Its member set is shared with any
 * existing group whose members are the same set; otherwise a new read-only set is made.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Definitions;
namespace Genealogy
{
	public class GroupRegistry
	{
		public class Group
		{
			public System.Collections.Generic.IList<string> Names;
			public System.Collections.Generic.ISet<string> Members;
			public Group()
			{
			}
		}
		private NameResolver resolver;
		private System.Collections.Generic.Dictionary<string, GroupRegistry.Group> groups = new System.Collections.Generic.Dictionary<string, GroupRegistry.Group>();
		public GroupRegistry(NameResolver resolver)
		{
			this.resolver = resolver;
			// One empty group with an empty read-only member set is stored under two keys, so both
			// keys return the same instance.
			this.groups[App.Strings.StringTable.GetString41()] = (this.groups[App.Strings.StringTable.GetString122()] = new GroupRegistry.Group
			{
				Names = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new System.Collections.Generic.List<string>()),
				Members = new ItemSet<string>(true)
			});
		}
		private GroupRegistry.Group Create(string key)
		{
			System.Collections.Generic.List<string> names;
			// A key that contains this text is split on Delimiters.FilterDelimiters with empty
			// parts dropped, and each part goes through the resolver. Any other key is used as the
			// only name, unresolved.
			if (key.IndexOf(App.Strings.StringTable.GetString121()) != -1)
			{
				names = System.Linq.Enumerable.ToList<string>(key.Split(Delimiters.FilterDelimiters, StringSplitOptions.RemoveEmptyEntries).Select(name => this.resolver.Resolve(name)));
			}
			else
			{
				List<string> list = new List<string>(1);
				list.Add(key);
				names = list;
			}
			ReadOnlyCollection<string> readOnlyNames = names.AsReadOnly();
			// SetEquals ignores order and duplicates, so keys whose names resolve to the same
			// names in any order share one Members instance.
			ISet<string> members = this.groups.Values.Where(group => group.Members.SetEquals(readOnlyNames)).Select(group => group.Members).FirstOrDefault<ISet<string>>() ?? new ItemSet<string>(readOnlyNames, true);
			GroupRegistry.Group created;
			return this.groups[key] = (created = new GroupRegistry.Group
			{
				Names = readOnlyNames,
				Members = members
			});
		}
		public GroupRegistry.Group this[string key]
		{
			get
			{
				// This key returns null and is never stored. Any other missing key is created and
				// stored, so reading the indexer can add entries.
				if (key == App.Strings.StringTable.GetString34())
				{
					return null;
				}
				GroupRegistry.Group group;
				if (!this.groups.TryGetValue(key, out group))
				{
					return this.Create(key);
				}
				return group;
			}
		}
		/// <summary>
		/// Checks only keys already stored and creates nothing.
		/// </summary>
		public bool Contains(string key)
		{
			return this.groups.ContainsKey(key);
		}
	}
}
