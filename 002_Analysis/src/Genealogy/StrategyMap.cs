using System;
using System.Collections.Generic;
using App.Strings;
using Definitions;

namespace Genealogy {

    /// <summary>
    /// Provides access to access rates on different locus groups.
    /// </summary>
    class StrategyMap
    {
        /// <summary>
        /// The keys are the same string table IDs as the page descriptors in CacheRegistry.
        /// </summary>
        private readonly Dictionary<string, IndexStrategy> strategies = new Dictionary<string, IndexStrategy>();

        /// <summary>
        /// Initializes a new instance of <see cref="StrategyMap"/> class.
        /// </summary>
        public StrategyMap()
        {
            strategies[StringTable.GetString76()] = new ReadDepthStrategy();
            strategies[StringTable.GetString73()] = new AlleleDepthStrategy();
            strategies[StringTable.GetString74()] = new LikelihoodStrategy();
            strategies[StringTable.GetString71()] = new GenotypeQualityStrategy();
        }

        /// <summary>
        /// Gets cache of hit counters for a specified locus group.
        /// </summary>
        /// <param name="group">The locus group.</param>
        /// <returns>Hit counter cache.</returns>
        public virtual IndexStrategy GetStrategy(string group)
        {
            // An unknown group throws KeyNotFoundException, and a null group throws
            // ArgumentNullException.
            return strategies[group];
        }

        /// <summary>
        /// Like GetStrategy, but an unknown group gives null.
        /// </summary>
        public IndexStrategy Find(string group)
        {
            return strategies.GetValueOrNull(group);
        }

        #region NClasses

        /// <summary>
        /// A strategy turns a record into either a list of indices or null. CountItems treats null
        /// as an empty list.
        /// </summary>
        public abstract class IndexStrategy {

            #region Methods
            /// <summary>
            /// Gets the values found for the specified sample.
            /// </summary>
            /// <param name="sample">The sample to be looked at.</param>
            /// <returns>The values, or null if there are none.</returns>
            public abstract int[] GetIndices(SampleCall sample);

            /// <summary>
            /// Returns total number of personally hit counts.
            /// </summary>
            /// <param name="sample">The sample to be looked at.</param>
            /// <returns>Total number of locus.</returns>
            public int CountItems(SampleCall sample)
            {
                int[] indices = GetIndices(sample);
                if (indices != null) {
                    return indices.Length;
                }
                // A null result from GetIndices counts as zero items.
                return 0;
            }
            #endregion
        }

        public abstract class SingleValueStrategy : IndexStrategy
        {

            #region Fields
            /// <summary>
            /// The same one-element array is returned on every call and is overwritten by the next
            /// one, so callers must copy the value before calling again.
            /// </summary>
            private readonly int[] buffer = new int[1];
            #endregion

            #region Methods
            public override int[] GetIndices(SampleCall sample)
            {
                buffer[0] = GetCount(sample);
                // A count of -1 means there is no value. It is returned as null, so CountItems
                // gives 0 rather than 1.
                if (buffer[0] != -1) {
                    return buffer;
                }
                return null;
            }

            public abstract int GetCount(SampleCall sample);
            #endregion
        }

        public class GenotypeQualityStrategy : SingleValueStrategy {

            #region Methods
            public override int GetCount(SampleCall sample)
            {
                // The count is capped at 99; for example, 120 becomes 99. A result of -1 still
                // maps to null through GetIndices.
                return Math.Min(sample.GenotypeQuality, 99);
            }
            #endregion
        }

        public class ReadDepthStrategy : SingleValueStrategy {

            #region Methods
            public override int GetCount(SampleCall sample)
            {
                return sample.ReadDepth;
            }
            #endregion
        }

        public class AlleleDepthStrategy : IndexStrategy {

            #region Methods
            public override int[] GetIndices(SampleCall sample)
            {
                // The record's array is returned as is, so changes to it by the caller affect the
                // record.
                return sample.AlleleDepths;
            }
            #endregion
        }

        public class LikelihoodStrategy : IndexStrategy {

            #region Methods
            public override int[] GetIndices(SampleCall sample)
            {
                return sample.Likelihoods;
            }
            #endregion
        }

        #endregion
    }
}
