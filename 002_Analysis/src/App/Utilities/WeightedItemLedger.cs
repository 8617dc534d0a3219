/*
 * Holds stored Tracker clones with three running totals: AddWeightedFirst and InsertWeighted route
 * a clone's GetWeight into the first or second total by Kind, and AddUntypedWeighted adds it to
 * the third. TryAddWeighted stores a run only when IsLongEnough passes and clears the caller's
 * tracker either way. TryShiftWeightedAgainstLast splits or restarts a tracker against the last
 * stored segment, and Reset empties the list and zeroes all three totals.
 */
using System.Collections.Generic;

namespace App.Utilities
{
    public partial class WeightedItemLedger
    {
        private List<Tracker> segments = new List<Tracker>();
        private double firstTotal = 0;
        private double secondTotal = 0;
        private double thirdTotal = 0;

        public List<Tracker> Segments() { return segments; }
        public double FirstTotal() { return firstTotal; }
        public double SecondTotal() { return secondTotal; }
        public double ThirdTotal() { return thirdTotal; }

        public void AddWeightedFirst(Tracker package)
        {
            Tracker clone = package.Clone(); 
            segments.Add(clone);
            double weight = GetWeight(clone);
            // Multiplying by 0 or 1 sends the weight to firstTotal for Kind 1 and to secondTotal
            // for Kind 2. Other kinds add to neither.
            firstTotal += weight * (clone.Kind == 1 ? 1 : 0);
            secondTotal += weight * (clone.Kind == 2 ? 1 : 0);
        }

        public void AddUntypedWeighted(Tracker package)
        {
            Tracker clone = package.Clone(); 
            segments.Add(clone);
            thirdTotal += GetWeight(clone);
        }

        public void InsertWeighted(Tracker package)
        {
            // An empty list inserts at 0; otherwise the clone goes just before the last segment,
            // which in TryShiftWeightedAgainstLast is prev.
            int insertPos = segments.Count > 0 ? segments.Count - 1 : 0;
            Tracker clone = package.Clone(); 
            segments.Insert(insertPos, clone);
            double weight = GetWeight(clone);
            firstTotal += weight * (clone.Kind == 1 ? 1 : 0);
            secondTotal += weight * (clone.Kind == 2 ? 1 : 0);
        }

        /// <summary>
        /// backwards sends an accepted run to the third total instead of routing it by Kind.
        /// </summary>
        public bool TryAddWeighted(Tracker package, double minLength, int minSites, bool backwards = false)
        {
            bool converted = false;
            if (package.IsLongEnough(minLength, minSites))
            {
                if (backwards) this.AddUntypedWeighted(package);
                else this.AddWeightedFirst(package);
                converted = true;
            }
            package.Clear();
            return converted;
        }

        public bool TryShiftWeightedAgainstLast(Tracker package,int out_position)
        {
            // With nothing stored, package is neither restarted nor marked complete.
            if (segments.Count == 0) return false;

            Tracker prev = segments[segments.Count - 1];
            if (prev.StartIndex > package.StartIndex && package.StartIndex >= 0)
            {
                package.ConfirmedCount = -1;
                int tmp_add = package.DeferredCount;
                int actualSez = package.SkippedCount + package.DeferredCount - (prev.SkippedCount + prev.DeferredCount - out_position);
                // This works out to prev.DeferredCount - package.DeferredCount - out_position;
                // deferred 2 on prev, 4 on package and out_position 1 give -3.
                int tmp_sez = package.SkippedCount - actualSez - prev.SkippedCount;
                // Holds the package's own end before Accumulate moves it to prev.StartIndex, so
                // the second piece can reach it again.
                int prev_end = package.EndIndex;
                package.Accumulate(prev.StartIndex, 0, 0, 0);
                package.SkippedCount = actualSez;
                this.InsertWeighted(package);
                package.StartAt(prev.EndIndex);
                package.Accumulate(prev_end, 0, 0, 0);
                package.DeferredCount = tmp_add;
                package.ConfirmedCount = prev.PendingSum;
                package.IsComplete = true;
                package.SkippedCount = tmp_sez;
                return true;
            }
            package.StartAt(prev.EndIndex);
            package.IsComplete = true;
            return false;
        }

        public void Reset()
        {
            segments.Clear();
            firstTotal = 0;
            secondTotal = 0;
            thirdTotal = 0;
        }
    }
}
