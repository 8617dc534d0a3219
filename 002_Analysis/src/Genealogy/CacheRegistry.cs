using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Definitions;

namespace Genealogy {
    /// <summary>
    /// Holds shared FORMAT and INFO definitions, looked up by their IDs.
    /// </summary>
    public class CacheRegistry
    {
        /// <summary>
        /// Indicates the cache of FORMAT definitions.
        /// </summary>
        private const bool UseFeatureCache = false;

        /// <summary>
        /// A cache of FORMAT definitions.
        /// </summary>
        private static EntryStore<FormatDefinition> formatDefinitions;

        /// <summary>
        /// A cache of INFO definitions.
        /// </summary>
        private static EntryStore<InfoDefinition> infoDefinitions;

        /// <summary>
        /// Optimizes the specified set by replacing FORMAT and INFO definitions 
        /// with unique one found in the cache.
        /// </summary>
        /// <param name="set">The set to be optimized.</param>
        /// <returns>A optimized copy of the original object.</returns>
        public static VcfHeader Optimize(VcfHeader set)
        {
            // Items that are neither a FORMAT nor an INFO definition are copied into the new set
            // unchanged.
            ISet<VcfHeaderLine> items = new ItemSet<VcfHeaderLine>(false);
            foreach (VcfHeaderLine item in set.Lines) {
                VcfHeaderLine unique = item;
                if (item is FormatDefinition) {
                    // This returns the shared copy only when the cached entry with the same ID
                    // differs from the item in one of the compared values. Otherwise it returns
                    // the item itself, and an ID not in the store also keeps the item.
                    unique = formatDefinitions.ReplaceIfChanged((FormatDefinition)item);
                }
                else if (item is InfoDefinition) {
                    unique = infoDefinitions.ReplaceIfChanged((InfoDefinition)item);
                }
                items.Add(unique);
            }
            // The sample names are passed through from the source set.
            return new VcfHeader(items, set.SampleNames);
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
        public static ISet<string> LookupFormatDefinitions(ISet<VcfHeaderLine> set, bool reportNotExist, ICollection<string> IDs)
        {
            // Found entries go into the caller's set as a side effect. When reportNotExist is
            // true, the first unknown ID throws, and entries added before it stay in the set.
            return formatDefinitions.LoadEntries(set, IDs, reportNotExist);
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
        public static ISet<string> LookupFormatDefinitionsByIds(ISet<VcfHeaderLine> set, bool reportNotExist, params string[] IDs)
        {
            // Calling with no IDs adds nothing and returns an empty set.
            return LookupFormatDefinitions(set, reportNotExist, IDs);
        }

        /// <summary>
        /// Gets a FORMAT definition which describes the specified identifier
        /// from the cache.
        /// </summary>
        /// <param name="ID">The FORMAT ID.</param>
        /// <param name="reportNotExist">If the ID not found and true is passed,
        /// an exception is thrown, otherwhise null is returned.</param>
        /// <returns>The FORMAT definition described with the specified ID.</returns>
        public static FormatDefinition FindFormatDefinition(string ID, bool reportNotExist)
        {
            // With reportNotExist false, an unknown ID gives null rather than an exception.
            return formatDefinitions.FindEntry(ID, reportNotExist);
        }

        /// <summary>
        /// Gets a FORMAT definition which describes the specified identifier
        /// from the cache. Throws an exception of the ID not found.
        /// </summary>
        /// <param name="ID">The FORMAT ID.</param>
        /// <returns>The FORMAT definition described with the specified ID.</returns>
        public static FormatDefinition GetFormatDefinition(string ID)
        {
            return formatDefinitions.FindEntry(ID, true);
        }

        /// <summary>
        /// Adds a new FORMAT definition to pool. Throws an exception 
        /// if there's any other FORMAT definition with the same ID. 
        /// </summary>
        /// <param name="definition">The new FORMAT definition to be added.</param>
        private static void AddFormatDefinition(FormatDefinition definition)
        {
            // A duplicate ID throws, and the entry already stored is kept.
            formatDefinitions.AddEntry(definition);
        }

        /// <summary>
        /// Gets a set of INFO definitions from the pool by using list of IDs 
        /// and add them to the passed set.
        /// </summary>
        /// <param name="set">The set whose new item will be added.</param>
        /// <param name="reportNotExist">If an ID can not be found in the pool
        /// and TRUE is passed, an exception is thrown, otherwise the ID will be returned.</param>
        /// <param name="IDs">The IDs whose instance need to be added.</param>
        /// <returns>If can not find any instance in the pool with specified ID,
        /// the ID will be returned.</returns>
        public static ISet<string> LookupInfoDefinitions(ISet<VcfHeaderLine> set, bool reportNotExist, ICollection<string> IDs)
        {
            // This works like LookupFormatDefinitions but against the INFO store. The two stores are
            // separate, so the same ID may exist in both.
            return infoDefinitions.LoadEntries(set, IDs, reportNotExist);
        }

        /// <summary>
        /// Gets a set of INFO definitions from the pool by using list of IDs 
        /// and add them to the passed set.
        /// </summary>
        /// <param name="set">The set whose new item will be added.</param>
        /// <param name="reportNotExist">If an ID can not be found in the pool
        /// and TRUE is passed, an exception is thrown, otherwise the ID will be returned.</param>
        /// <param name="IDs">The IDs whose instance need to be added.</param>
        /// <returns>If can not find any instance in the pool with specified ID,
        /// the ID will be returned.</returns>
        public static ISet<string> LookupInfoDefinitionsByIds(ISet<VcfHeaderLine> set, bool reportNotExist, params string[] IDs)
        {
            return LookupInfoDefinitions(set, reportNotExist, IDs);
        }

        /// <summary>
        /// Gets an INFO definition which describes the specified identifier
        /// from the cache.
        /// </summary>
        /// <param name="name">The INFO ID.</param>
        /// <param name="reportNotExist">If the ID not found and true is passed, an exception is thrown,
        /// otherwhise null is returned.</param>
        /// <returns>The INFO definition described with the specified ID.</returns>
        public static InfoDefinition FindInfoDefinition(string name, bool reportNotExist)
        {
            return infoDefinitions.FindEntry(name, reportNotExist);
        }

        /// <summary>
        /// Gets an INFO definition which describes the specified identifier
        /// from the cache.
        /// </summary>
        /// <param name="name">The INFO ID.</param>
        /// <returns>The INFO definition described with the specified ID.</returns>
        public static InfoDefinition GetInfoDefinition(string name)
        {
            // This always throws on an unknown ID and never returns null.
            return FindInfoDefinition(name, true);
        }

        /// <summary>
        /// Adds a new INFO definition to pool. 
        /// Throws an exception 
        /// if there's any other INFO definition with the same ID. 
        /// </summary>
        /// <param name="definition">The new INFO definition to be added.</param>
        private static void AddInfoDefinition(InfoDefinition definition)
        {
            infoDefinitions.AddEntry(definition);
        }
        
        /// <summary>
        /// This runs once, before the first use of the type. The stores must be created before any
        /// Add call. A duplicate ID in the lists below throws here, and every later access to
        /// CacheRegistry then fails with TypeInitializationException.
        /// </summary>
        static CacheRegistry() {
          formatDefinitions = new EntryStore<FormatDefinition>();
          infoDefinitions = new EntryStore<InfoDefinition>();

          // Install FORMAT definitions
          AddFormatDefinition(new FormatDefinition(StringTable.GetString62(), 1, FieldType.Item2, StringTable.GetString231()));
          // These FORMAT IDs come from the same string table calls that StrategyMap uses as its
          // group keys.
          AddFormatDefinition(new FormatDefinition(StringTable.GetString71(), 1, FieldType.Item0, StringTable.GetString232()));
          AddFormatDefinition(new FormatDefinition(StringTable.GetString76(), 1, FieldType.Item0, StringTable.GetString233()));
          AddFormatDefinition(new FormatDefinition(StringTable.GetString74(), FieldCountKind.B, FieldType.Item0, StringTable.GetString234()));
          AddFormatDefinition(new FormatDefinition(StringTable.GetString73(), FieldCountKind.b, FieldType.Item0, StringTable.GetString235()));
          AddFormatDefinition(new FormatDefinition(StringTable.GetString70(), 1, FieldType.Item2, StringTable.GetString236()));

          // Install INFO definitions
          AddInfoDefinition(new InfoDefinition(StringTable.GetString35(), 1, FieldType.Item0, StringTable.GetString237()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString238(), FieldCountKind.a, FieldType.Item0, StringTable.GetString239()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString240(), FieldCountKind.a, FieldType.Item1, StringTable.GetString241()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString242(), 0, FieldType.Item4, StringTable.GetString243()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString244(), 0, FieldType.Item4, StringTable.GetString245()));
          // This reuses the ID of a FORMAT definition above, which is allowed only because INFO definitions have their
          // own store.
          AddInfoDefinition(new InfoDefinition(StringTable.GetString76(), 1, FieldType.Item0, StringTable.GetString246()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString247(), 1, FieldType.Item1, StringTable.GetString248()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString194(), FieldCountKind.a, FieldType.Item1, StringTable.GetString249()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString184(), FieldCountKind.a, FieldType.Item0, StringTable.GetString250()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString182(), 1, FieldType.Item0, StringTable.GetString251()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString252(), 1, FieldType.Item0, StringTable.GetString253()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString254(), 1, FieldType.Item1, StringTable.GetString255()));
          AddInfoDefinition(new InfoDefinition(StringTable.GetString256(), 0, FieldType.Item4, StringTable.GetString257()));
        }

        #region NClasses

        /// <summary>
        /// Represemts a cache unit.
        /// </summary>
        /// <typeparam name="T0">Type of cached object.</typeparam>
        private class EntryStore<T0> where T0:global::Index.FieldDefinition {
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
                if (entries.ContainsKey(entry.Id)) {
                    // The message is the table text followed by the duplicate ID.
                    throw new VcfException(StringTable.TQ() + entry.Id, null);
                }
                // Add the instance
                entries[entry.Id] = entry;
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
                    throw new VcfException(StringTable.Tq() + ID, null);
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
                T0 cached = FindEntry(entry.Id, false);
                if (cached != null) {
                    bool countKindDiffers = entry.CountKind != cached.CountKind;
                    // Number is compared only when Kind already matches, and never when IsFixedCount
                    // is false on the given entry.
                    bool numberDiffers = entry.IsFixedCount && !countKindDiffers && entry.Number != cached.Number;
                    bool typeDiffers = entry.Type != cached.Type;
                    if (countKindDiffers || numberDiffers || typeDiffers) {
                        return cached;
                    }
                }
                return entry;
            }

            /// <summary>
            /// Duplicate IDs are added to the set once, because ISet.Add ignores repeats, and they
            /// appear once in the returned set of missing IDs.
            /// </summary>
            public ISet<string> LoadEntries(ISet<VcfHeaderLine> set, ICollection<string> IDs, bool reportNotExist)
            {
                ISet<string> missing = new HashSet<string>();
                foreach (string id in IDs) {
                    T0 entry = FindEntry(id, reportNotExist);
                    if (entry == null) {
                        missing.Add(id);
                    }
                    else {
                        set.Add(entry);
                    }
                }
                return missing;
            }
        }

        #endregion
    }
}
