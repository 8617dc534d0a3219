using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Definitions;

namespace Genealogy {
    /// <summary>
    /// Holds shared page and fragment descriptors, looked up by their IDs.
    /// </summary>
    public class CacheRegistry
    {
        /// <summary>
        /// Indicates the cache of features.
        /// </summary>
        private const bool UseFeatureCache = false;

        /// <summary>
        /// A cache of features.
        /// </summary>
        private static EntryStore<global::D.PageDescriptor> pages;

        /// <summary>
        /// A cache of strong reference groups.
        /// </summary>
        private static EntryStore<global::D.FragmentDescriptor> fragments;

        /// <summary>
        /// Optimizes the specified set by replacing feature and group instances 
        /// with unique one found in the cache.
        /// </summary>
        /// <param name="set">The set to be optimized.</param>
        /// <returns>A optimized copy of the original object.</returns>
        public static EnumMap Optimize(EnumMap set)
        {
            // Items that are neither a page nor a fragment descriptor are copied into the new set
            // unchanged.
            ISet<Library> items = new ItemSet<Library>(false);
            foreach (Library item in set.Values) {
                Library unique = item;
                // The cast goes through object so the type test compiles whatever Library's
                // relation to the descriptor types is.
                if (((object)item) is global::D.PageDescriptor) {
                    // This returns the shared copy only when the cached entry with the same ID
                    // differs from the item in one of the compared values. Otherwise it returns
                    // the item itself, and an ID not in the store also keeps the item.
                    unique = pages.ReplaceIfChanged((global::D.PageDescriptor)((object)item));
                }
                else if (((object)item) is global::D.FragmentDescriptor) {
                    unique = fragments.ReplaceIfChanged((global::D.FragmentDescriptor)((object)item));
                }
                items.Add(unique);
            }
            // The second list is passed through from the source set. The explicit cast throws
            // InvalidCastException if SampleNames is something that is not an IList<string>.
            return new EnumMap(items, (IList<string>)set.SampleNames);
        }

        /// <summary>
        /// Gets a set of instances from the pool by using list of IDs 
        /// and add them to the passed set.
        /// </summary>
        /// <param name="set">The set whose new item will be added.</param>
        /// <param name="reportNotExist">If an ID can not be found in the pool
        /// and TRUE is passed, an exception is thrown, otherwise the ID will be returned.</param>
        /// <param name="IDs">The IDs whose instance need to be added.</param>
        /// <returns>If can not find any instance in the pool with specified ID,
        /// the ID will be returned.</returns>
        public static ISet<string> LookupPages(ISet<Library> set, bool reportNotExist, ICollection<string> IDs)
        {
            // Found entries go into the caller's set as a side effect. When reportNotExist is
            // true, the first unknown ID throws, and entries added before it stay in the set.
            return pages.LoadEntries(set, IDs, reportNotExist);
        }

        /// <summary>
        /// Gets a set of instances from the pool by using list of IDs
        /// and add them to the passed set..
        /// </summary>
        /// <param name="set">The set whose new item will be added.</param>
        /// <param name="reportNotExist">If an ID can not be found in the pool
        /// and TRUE is passed, an exception is thrown, otherwise the ID will be returned.</param>
        /// <param name="IDs">The IDs whose instance need to be added.</param>
        /// <returns>If can not find any instance in the pool with specified ID,
        /// the ID will be returned.</returns>
        public static ISet<string> LookupPagesByIds(ISet<Library> set, bool reportNotExist, params string[] IDs)
        {
            // Calling with no IDs adds nothing and returns an empty set.
            return LookupPages(set, reportNotExist, IDs);
        }

        /// <summary>
        /// Gets a feature which describes the specified identifier
        /// from the cache.
        /// </summary>
        /// <param name="ID">The feature ID.</param>
        /// <param name="reportNotExist">If the ID not found and true is passed,
        /// an exception is thrown, otherwhise null is returned.</param>
        /// <returns>The feature described with the specified ID.</returns>
        public static global::D.PageDescriptor FindPage(string ID, bool reportNotExist)
        {
            // With reportNotExist false, an unknown ID gives null rather than an exception.
            return pages.FindEntry(ID, reportNotExist);
        }

        /// <summary>
        /// Gets a feature which describes the specified identifier
        /// from the cache. Throws an exception of the ID not found.
        /// </summary>
        /// <param name="ID">The feature ID.</param>
        /// <returns>The feature described with the specified ID.</returns>
        public static global::D.PageDescriptor GetPage(string ID)
        {
            return pages.FindEntry(ID, true);
        }

        /// <summary>
        /// Adds a new feature to pool. Throws an exception 
        /// if there's any other feature with the same ID. 
        /// </summary>
        /// <param name="feature">The new feature to be added.</param>
        private static void AddPage(global::D.PageDescriptor feature)
        {
            // A duplicate ID throws, and the entry already stored is kept.
            pages.AddEntry(feature);
        }

        /// <summary>
        /// Gets a set of groups from the pool by using list of IDs 
        /// and add them to the passed set.
        /// </summary>
        /// <param name="set">The set whose new item will be added.</param>
        /// <param name="reportNotExist">If an ID can not be found in the pool
        /// and TRUE is passed, an exception is thrown, otherwise the ID will be returned.</param>
        /// <param name="IDs">The IDs whose instance need to be added.</param>
        /// <returns>If can not find any instance in the pool with specified ID,
        /// the ID will be returned.</returns>
        public static ISet<string> LookupFragments(ISet<Library> set, bool reportNotExist, ICollection<string> IDs)
        {
            // This works like LookupPages but against the fragment store. The two stores are
            // separate, so the same ID may exist in both.
            return fragments.LoadEntries(set, IDs, reportNotExist);
        }

        /// <summary>
        /// Gets a set of groups from the pool by using list of IDs 
        /// and add them to the passed set.
        /// </summary>
        /// <param name="set">The set whose new item will be added.</param>
        /// <param name="reportNotExist">If an ID can not be found in the pool
        /// and TRUE is passed, an exception is thrown, otherwise the ID will be returned.</param>
        /// <param name="IDs">The IDs whose instance need to be added.</param>
        /// <returns>If can not find any instance in the pool with specified ID,
        /// the ID will be returned.</returns>
        public static ISet<string> LookupFragmentsByIds(ISet<Library> set, bool reportNotExist, params string[] IDs)
        {
            return LookupFragments(set, reportNotExist, IDs);
        }

        /// <summary>
        /// Gets a group which describes the specified identifier
        /// from the cache.
        /// </summary>
        /// <param name="name">The group ID.</param>
        /// <param name="reportNotExist">If the ID not found and true is passed, an exception is thrown,
        /// otherwhise null is returned.</param>
        /// <returns>The group described with the specified ID.</returns>
        public static global::D.FragmentDescriptor FindFragment(string name, bool reportNotExist)
        {
            return fragments.FindEntry(name, reportNotExist);
        }

        /// <summary>
        /// Gets a group which describes the specified identifier
        /// from the cache.
        /// </summary>
        /// <param name="name">The group ID.</param>
        /// <returns>The group described with the specified ID.</returns>
        public static global::D.FragmentDescriptor GetFragment(string name)
        {
            // This always throws on an unknown ID and never returns null.
            return FindFragment(name, true);
        }

        /// <summary>
        /// Adds a new group to pool. 
        /// Throws an exception 
        /// if there's any other group with the same ID. 
        /// </summary>
        /// <param name="name">The new group to be added.</param>
        private static void AddFragment(global::D.FragmentDescriptor name)
        {
            fragments.AddEntry(name);
        }
        
        /// <summary>
        /// This runs once, before the first use of the type. The stores must be created before any
        /// Add call. A duplicate ID in the lists below throws here, and every later access to
        /// CacheRegistry then fails with TypeInitializationException.
        /// </summary>
        static CacheRegistry() {
          pages = new EntryStore<global::D.PageDescriptor>();
          fragments = new EntryStore<global::D.FragmentDescriptor>();

          // Install Features
          AddPage(new global::D.PageDescriptor(StringTable.GetString62(), 1, Mode.Item2, StringTable.GetString231()));
          // These page IDs come from the same string table calls that StrategyMap uses as its
          // group keys.
          AddPage(new global::D.PageDescriptor(StringTable.GetString71(), 1, Mode.Item0, StringTable.GetString232()));
          AddPage(new global::D.PageDescriptor(StringTable.GetString76(), 1, Mode.Item0, StringTable.GetString233()));
          AddPage(new global::D.PageDescriptor(StringTable.GetString74(), FormatDetector.B, Mode.Item0, StringTable.GetString234()));
          AddPage(new global::D.PageDescriptor(StringTable.GetString73(), FormatDetector.b, Mode.Item0, StringTable.GetString235()));
          AddPage(new global::D.PageDescriptor(StringTable.GetString70(), 1, Mode.Item2, StringTable.GetString236()));

          // Install Groups
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString35(), 1, Mode.Item0, StringTable.GetString237()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString238(), FormatDetector.a, Mode.Item0, StringTable.GetString239()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString240(), FormatDetector.a, Mode.Item1, StringTable.GetString241()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString242(), 0, Mode.Item4, StringTable.GetString243()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString244(), 0, Mode.Item4, StringTable.GetString245()));
          // This reuses the ID of a page above, which is allowed only because fragments have their
          // own store.
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString76(), 1, Mode.Item0, StringTable.GetString246()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString247(), 1, Mode.Item1, StringTable.GetString248()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString194(), FormatDetector.a, Mode.Item1, StringTable.GetString249()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString184(), FormatDetector.a, Mode.Item0, StringTable.GetString250()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString182(), 1, Mode.Item0, StringTable.GetString251()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString252(), 1, Mode.Item0, StringTable.GetString253()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString254(), 1, Mode.Item1, StringTable.GetString255()));
          AddFragment(new global::D.FragmentDescriptor(StringTable.GetString256(), 0, Mode.Item4, StringTable.GetString257()));
        }

        #region NClasses

        /// <summary>
        /// Represemts a cache unit.
        /// </summary>
        /// <typeparam name="T0">Type of cached object.</typeparam>
        private class EntryStore<T0> where T0:global::Index.CacheableBase {
            /// <summary>
            /// A reference to caches.
            /// </summary>
            private readonly IDictionary<string, T0> entries = new Dictionary<string, T0>();

            /// <summary>
            /// Adds a new instance into cache. 
            /// Throws an exception if an instance aleady
            /// defined with the same ID
            /// </summary>
            /// <param name="entry">The instance to be added.</param>
            public void AddEntry(T0 entry)
            {
                // Check if the instance is already added, report an exception
                if (entries.ContainsKey(((global::Index.CacheableBase)entry).Id)) {
                    // The message is the table text followed by the duplicate ID.
                    throw new S(StringTable.TQ() + ((global::Index.CacheableBase)entry).Id, null);
                }
                // Add the instance
                entries[((global::Index.CacheableBase)entry).Id] = entry;
            }

            /// <summary>
            /// Gets the cachec instance from cache.
            /// </summary>
            /// <param name="ID">The ID of instance to be gotten.</param>
            /// <param name="reportNotExist">If ID not found and TRUE is passed, a new exception is thrown. 
            /// Otherwise null will be returned.</param>
            /// <returns>The cached instance, or null.</returns>
            public T0 FindEntry(string ID, bool reportNotExist)
            {
                T0 entry;
                // Dictionary.TryGetValue throws ArgumentNullException for a null ID, whatever
                // reportNotExist is.
                bool found = entries.TryGetValue(ID, out entry);

                // ID not found
                if (reportNotExist && !found) {
                    throw new S(StringTable.Tq() + ID, null);
                }
                // Null here means not found, because the store never holds null for a key that was
                // added through AddEntry.
                if (!found) {
                    return default(T0);
                }

                //Return the instance
                return entry;
            }

            /// <summary>
            /// A cached entry with the same ID replaces the given one only when Kind differs, when
            /// Type differs, or when IsFixedCount is true on the given entry and Number differs while
            /// Kind matches. If all compared values match, the given instance comes back unchanged.
            /// </summary>
            public T0 ReplaceIfChanged(T0 entry)
            {
                T0 cached = FindEntry(((global::Index.CacheableBase)entry).Id, false);
                if (cached != null) {
                    bool ac = ((global::Index.CacheableBase)entry).Kind != ((global::Index.CacheableBase)cached).Kind;
                    // Number is compared only when Kind already matches, and never when IsFixedCount
                    // is false on the given entry.
                    bool ad = ((global::Index.CacheableBase)entry).IsFixedCount && !ac && ((global::Index.CacheableBase)entry).Number != ((global::Index.CacheableBase)cached).Number;
                    bool ae = ((global::Index.CacheableBase)entry).Type != ((global::Index.CacheableBase)cached).Type;
                    if (ac || ad || ae) {
                        return cached;
                    }
                }
                return entry;
            }

            /// <summary>
            /// Duplicate IDs are added to the set once, because ISet.Add ignores repeats, and they
            /// appear once in the returned set of missing IDs.
            /// </summary>
            public ISet<string> LoadEntries(ISet<Library> set, ICollection<string> IDs, bool reportNotExist)
            {
                ISet<string> missing = new HashSet<string>();
                foreach (string id in IDs) {
                    T0 entry = FindEntry(id, reportNotExist);
                    if (entry == null) {
                        missing.Add(id);
                    }
                    else {
                        // The runtime cast throws InvalidCastException if T0 is not a Library.
                        set.Add((Library)((object)entry));
                    }
                }
                return missing;
            }
        }

        #endregion
    }
}
