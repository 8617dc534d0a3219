using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Utilities
{
    public partial class ItemLedger
    {
        /// <summary>
        /// The totals are running sums that the add methods keep in step with segments. Regroup and
        /// the Select methods never change them. RecomputeTotals rebuilds the first two from
        /// scratch and keeps the third, as a stored segment does not tell whether it came untyped.
        /// </summary>
        private readonly List<Tracker> segments = new List<Tracker>();
        private double firstTotal = 0;
        private double secondTotal = 0;
        private double thirdTotal = 0;

        /// <summary>
        /// This returns the live list, so edits made through it bypass the totals.
        /// </summary>
        public List<Tracker> Segments() { return segments; }
        public double FirstTotal() { return firstTotal; }
        public double SecondTotal() { return secondTotal; }
        public double ThirdTotal() { return thirdTotal; }
        public int Count() { return segments.Count; }

        public void AddAccumulated(Tracker package)
        {
            // Clone the package to avoid reference issues
            var pkg = package.Clone(); 
            segments.Add(pkg);
            
            
            // Kind 1 feeds firstTotal and Kind 2 feeds secondTotal. Any other value is still
            // stored but counted in neither.
            double weight = GetWeight(pkg);
            if (pkg.Kind == 1)
                firstTotal += weight;
            else if (pkg.Kind == 2)
                secondTotal += weight;
        }

        public void AddUntyped(Tracker package)
        {
            var pkg = package.Clone(); // Clone
            segments.Add(pkg);
            thirdTotal += GetWeight(pkg);
        }

        public void InsertAccumulated(Tracker package)
        {
            var pkg = package.Clone(); // Clone
            // Inserting at Count - 1 places the item just before the current last one, so that one
            // stays last. An empty list takes it at index 0.
            int insertPos = segments.Count > 0 ? segments.Count - 1 : 0;
            segments.Insert(insertPos, pkg);
            
            double weight = GetWeight(pkg);
            if (pkg.Kind == 1)
                firstTotal += weight;
            else if (pkg.Kind == 2)
                secondTotal += weight;
        }

        public bool TryAddAccumulated(Tracker package, double minLength, int minSites)
        {
            // Clear runs whether or not the package was stored, so the caller always gets back an
            // emptied tracker.
            bool converted = false;
            if (package.IsLongEnough(minLength, minSites))
            {
                this.AddAccumulated(package);
                converted = true;
            }

            package.Clear();
            return converted;
        }

        public bool TryAddUntyped(Tracker package, double minLength, int minSites)
        {
            bool converted = false;
            if (package.IsLongEnough(minLength, minSites))
            {
                this.AddUntyped(package);
                converted = true;
            }

            package.Clear();
            return converted;
        }

        /// <summary>
        /// When the last stored segment starts after package, package is split around it: the part
        /// before it goes in ahead of it, and package resumes at its end. Otherwise package only
        /// resumes at its end. An empty ledger returns false and leaves package untouched.
        /// </summary>
        public bool TryShiftAgainstLast(Tracker package, int maxweight)
        {
            if (segments.Count == 0)
                return false;

            
            Tracker prev = segments[segments.Count - 1];
            if ((prev.StartIndex > package.StartIndex) && (package.StartIndex >= 0))
            {
                package.ConfirmedCount = -1;
                int tmp_add = package.DeferredCount;
                // tmp_sez below reduces to prev.DeferredCount - package.DeferredCount - maxweight,
                // e.g. 3 - 1 - 1 = 1.
                int tmp_shaat_sez = package.SkippedCount + package.DeferredCount - (prev.SkippedCount + prev.DeferredCount - maxweight);
                int tmp_sez = package.SkippedCount - tmp_shaat_sez - prev.SkippedCount;
                // This is read before the first Accumulate call moves the end, and reused to close
                // the second piece.
                int oldEnd = package.EndIndex;
                package.Accumulate(prev.StartIndex, 0, 0, 0);
                package.SkippedCount = tmp_shaat_sez;
                // Everything that defines the first piece, including ConfirmedCount -1, must be
                // set before this insert. The lines after it reshape package into the piece after
                // prev.
                this.InsertAccumulated(package); 
                package.StartAt(prev.EndIndex);
                package.Accumulate(oldEnd, 0, 0, 0);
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

        /// <summary>
        /// Merges segments with the same Chromosome and Kind whose GetGap is at most maxGap. The
        /// result is a new list, grouped in order of each group's first appearance and sorted by
        /// AnchorIndex within a group. segments and the totals stay unchanged.
        /// </summary>
        public List<Tracker> Regroup(double maxGap)
        {
            
            // With zero or one segment nothing is cloned; the copy holds the same objects.
            if (segments.Count <= 1) return new List<Tracker>(segments);

            
            var groups = segments.GroupBy(b => new { b.Chromosome, b.Kind }).ToList();
            var result = new List<Tracker>();

            
            foreach (var group in groups)
            {
                var ordered = group.OrderBy(b => b.AnchorIndex).ToList();

                
                Tracker merged = null;

                foreach (var segment in ordered)
                {
                    if (merged == null)
                    {
                        // Result entries built here are clones, so later edits to them leave
                        // segments untouched.
                        merged = segment.Clone();  
                    }
                    else
                    {
                        
                        int gap = GetGap(merged, segment);

                        // A gap equal to maxGap still merges.
                        if (gap <= maxGap)  
                        {
                            
                            merged = Merge(merged, segment);
                        }
                        else  
                        {
                            
                            result.Add(merged);
                            merged = segment.Clone();  
                        }
                    }
                }

                // Don't forget the last one
                if (merged != null)
                {
                    result.Add(merged);
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps package's start fields and takes every end field plus Label from next. It sums
        /// ConfirmedCount and SkippedCount, then refreshes BaseValue from Change().
        /// </summary>
        private Tracker Merge(Tracker package, Tracker next)
        {
            Tracker pkg = package.Clone();
            pkg.EndIndex = next.EndIndex;
            pkg.ExitIndex = next.ExitIndex;
            pkg.EndValue = next.EndValue;
            pkg.Label = next.Label;
            pkg.ConfirmedCount = pkg.ConfirmedCount + next.ConfirmedCount;
            pkg.SkippedCount = pkg.SkippedCount + next.SkippedCount;
            pkg.BaseValue = pkg.Change();
            return pkg;
        }

        public static List<Tracker> RegroupSegments(List<Tracker> packages, double maxGap)
        {
            // A null input yields a new empty list. A one-element list comes back as the same
            // instance.
            if (packages == null || packages.Count <= 1)
                return packages ?? new List<Tracker>();

            var ledger = new ItemLedger();
            // Entries are added directly, with no clone and no totals. Regroup never writes to
            // them.
            foreach (var pkg in packages)
                ledger.segments.Add(pkg);
            return ledger.Regroup(maxGap);
        }

        public void Reset()
        {
            segments.Clear();
            firstTotal = 0;
            secondTotal = 0;
            thirdTotal = 0;
        }

        public List<Tracker> SelectByKind(int type)
        {
            // Returns a new list holding the same segment objects.
            return segments.Where(m => m.Kind == type).ToList();
        }

        public List<Tracker> SelectByChromosome(int chromosome)
        {
            return segments.Where(m => m.Chromosome == chromosome).ToList();
        }

        public List<Tracker> SelectKindOne()
        {
            return SelectByKind(1);
        }

        public List<Tracker> SelectKindTwo()
        {
            return SelectByKind(2);
        }

        public void SortSegments()
        {
            // List.Sort is unstable, so segments with equal Chromosome and AnchorIndex may swap
            // places.
            segments.Sort((a, b) =>
            {
                int byChromosome = a.Chromosome.CompareTo(b.Chromosome);
                if (byChromosome != 0)
                    return byChromosome;
                return a.AnchorIndex.CompareTo(b.AnchorIndex);
            });
        }

        public void RecomputeTotals()
        {
            
            firstTotal = 0;
            secondTotal = 0;

            
            foreach (var package in segments)
            {
                // Totals are rebuilt from Change() here, not from GetWeight.
                double weight = package.Change();
                if (package.Kind == 1)
                    firstTotal += weight;
                else if (package.Kind == 2)
                    secondTotal += weight;
            }
        }

        /// <summary>
        /// After sorting by AnchorIndex within a Chromosome and Kind group, only neighbours are
        /// compared. A segment covering several later ones is therefore paired only with the next.
        /// Touching ends, where ExitIndex equals the next AnchorIndex, do not count.
        /// </summary>
        public List<(Tracker edge1, Tracker edge2)> FindOverlaps()
        {
            var overlaps = new List<(Tracker, Tracker)>();

            
            var groups = segments.GroupBy(b => new { b.Chromosome, b.Kind }).ToList();


            foreach (var group in groups)
            {
                
                var ordered = group.OrderBy(b => b.AnchorIndex).ToList();

                
                for (int i = 0; i < ordered.Count - 1; i++)
                {
                    
                    if (ordered[i].ExitIndex > ordered[i + 1].AnchorIndex)
                    {
                        overlaps.Add((ordered[i], ordered[i + 1]));
                    }
                }
            }

            return overlaps;
        }
    }
}
