/*
 * Finds runs of sites where a pair of kits passes bit checks, or where one kit alone passes one,
 * and stores long enough runs as Tracker segments while summing their weights by kind.
 * ScanTwoSites pairs kitIndex with every later kit and slices each kit's block of BitAccumulators.
 * It then walks chromosomes 1 to 22 site by site, feeding a half tracker and, with trackFull, a
 * full tracker. A run closes on a failed check, an exceeded limit or a chromosome end, and storing
 * a full run can split the open half run through TryShiftAgainstLast. The totals give a per-pair
 * score that decides whether the pair's segments are counted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace App.Utilities
{
    class SearchRunner
    {
        
        /// <summary>
        /// Descending limits for the classify step with trackFull: the degree is the first index
        /// whose value shared exceeds.
        /// </summary>
        private double[] degreeThresholds = { 0.475, 0.176776695, 0.088388348, 0.044194174, 0.022097087, 0.011048543, 0.005524272, 0.002762136 };
        /// <summary>
        /// Limits for the classify step without trackFull; the search starts at index 1, so the
        /// leading 0 is never compared, and the degree is the first index whose value overlap falls
        /// below.
        /// </summary>
        private double[] overlapThresholds = { 0, 0.365, 0.6464466, 0.8232233, 0.9116117, 0.9558058, 0.9779029, 0.9889515, 0.9944757 };

        /// <summary>
        /// Kind 1 adds the segment's length in cM (GetWeight) to halfTotal and Kind 2 adds it to
        /// fullTotal.
        /// </summary>
        private void AddPackage(Tracker package, List<Tracker> segments, ref double halfTotal, ref double fullTotal)
        {
            // The caller clears and reuses package right after this, so the list gets
            // package.Clone() rather than the live tracker.
            segments.Add(package.Clone());
            // Multiplying by 0 or 1 routes the weight, so a Kind other than 1 or 2 is stored but
            // adds to neither total.
            halfTotal += ItemLedger.GetWeight(package) * (package.Kind == 1 ? 1 : 0);
            fullTotal += ItemLedger.GetWeight(package) * (package.Kind == 2 ? 1 : 0);
        }
        private void AddUntyped(Tracker package, List<Tracker> segments, ref double total)
        { segments.Add(package.Clone()); total += ItemLedger.GetWeight(package); }
        private void InsertPackage(Tracker package, List<Tracker> segments, ref double halfTotal, ref double fullTotal)
        {
            // Count - 1 puts the clone just before the last stored segment, which in
            // TryShiftAgainstLast is prev, so the split-off piece lands ahead of it.
            int insertPos = segments.Count - 1;
            segments.Insert(insertPos, package.Clone());
            halfTotal += ItemLedger.GetWeight(package) * (package.Kind == 1 ? 1 : 0);
            fullTotal += ItemLedger.GetWeight(package) * (package.Kind == 2 ? 1 : 0);
        }

        /// <summary>
        /// Stores package only when IsLongEnough accepts it but clears it either way, so the
        /// tracker is ready for the next run; the result tells callers whether to run
        /// TryShiftAgainstLast.
        /// </summary>
        private bool TryAddPackage(Tracker package, float minLength, 
            int minSites, 
            List<Tracker> segments, ref double halfTotal, ref double fullTotal)
        {
            bool converted = false;
            if (package.IsLongEnough(minLength, minSites)) { this.AddPackage(package, segments, ref halfTotal, ref fullTotal); converted = true; }
            package.Clear();
            return converted;
        }

        /// <summary>
        /// Same gate and unconditional Clear as TryAddPackage, but the weight goes to one total
        /// with no Kind routing.
        /// </summary>
        private bool TryAddUntyped(Tracker package, float minLength, int minSites, List<Tracker> segments, ref double total)
        {
            bool converted = false;
            if (package.IsLongEnough(minLength, minSites)) { this.AddUntyped(package, segments, ref total); converted = true; }
            package.Clear();
            return converted;
        }

        /// <summary>
        /// Called only after a full segment was stored, so prev is that segment. If the half run
        /// began before prev starts, the part up to prev.StartIndex is stored ahead of prev and
        /// package restarts at prev.EndIndex, extended to its old end. Otherwise package just
        /// restarts at prev.EndIndex.
        /// </summary>
        private bool TryShiftAgainstLast(Tracker package, List<Tracker> segments, ref double halfTotal, ref double fullTotal, 
            int position)
        {
            Tracker prev = segments[segments.Count - 1];
            if ((prev.StartIndex) > package.StartIndex && package.StartIndex >= 0)
            {
                package.ConfirmedCount = -1;
                int tmp_add = package.DeferredCount;
                // Example: package skipped 20 and deferred 4, prev skipped 5 and deferred 2,
                // position 1 gives 24 - (7 - 1) = 18.
                int shiftedSkipped = package.SkippedCount + package.DeferredCount - (prev.SkippedCount + prev.DeferredCount - position);
                // Substituting shiftedSkipped, this equals prev.DeferredCount -
                // package.DeferredCount - position; the numbers above give 2 - 4 - 1 = -3.
                int remainingSkipped = package.SkippedCount - shiftedSkipped - prev.SkippedCount;
                // Saved before Accumulate moves the end to prev.StartIndex, so the second piece
                // can be stretched back to where the run had reached.
                int oldEnd = package.EndIndex;
                package.Accumulate(prev.StartIndex, 0, 0, 0);
                package.SkippedCount = shiftedSkipped;
                this.InsertPackage(package, segments, ref halfTotal, ref fullTotal);
                package.StartAt(prev.EndIndex);
                package.Accumulate(oldEnd, 0, 0, 0);
                package.DeferredCount = tmp_add;
                package.ConfirmedCount = prev.PendingSum;
                package.IsComplete = true;
                package.SkippedCount = remainingSkipped;
                return true;
            }
            package.StartAt(prev.EndIndex);
            package.IsComplete = true;
            return false;
        }

        /// <summary>
        /// Word is the row's block plus start plus site / 64, and bit is the place inside that
        /// word; site 130, row 2, width 10, start 3 gives word 25, bit 2.
        /// </summary>
        private void ComputeWordOffset(ulong site, ulong row, ulong width, ulong start, out ulong word, out ulong bit)
        { word = row * width + start + (site / 64); bit = site % 64; }

        /// <summary>
        /// Rows are width / 2 words with integer division, so an odd width loses a word; site 70,
        /// row 3, width 8 gives word 13, bit 6.
        /// </summary>
        private void ComputeHalfWordOffset(ulong site, ulong row, ulong width, out ulong word, out ulong bit)
        { word = row * (width / 2) + (site / 64); bit = site % 64; }

        /// <summary>
        /// Two slots per column and 2 * width per row; column 4, row 1, width 10 gives 28.
        /// </summary>
        private ulong ComputePairIndex(ulong column, ulong row, ulong width)
        { return row * 2 * width + 2 * column; }
        private ulong ComputeIndex(ulong column, ulong row, ulong width)
        { return row * width + column; }

        /// <summary>
        /// Counts bits where one side has an A bit and the other a B bit in the same place; &amp;
        /// binds tighter than |, so the two crossings are ORed, and fewer than 2 is a match.
        /// </summary>
        private void CheckHalfMatch(ulong firstA, ulong firstB, ulong secondA, ulong secondB, out int mismatches, out bool match)
        { ulong opposite = firstA & secondB | firstB & secondA; mismatches = CountBits(opposite); match = (mismatches < 2); }

        /// <summary>
        /// Counts bits where neither side is missing and the A or B words differ; up to 2 still
        /// match, so ScanTwoSites uses 3 as a forced non-match.
        /// </summary>
        private void CheckFullMatch(ulong firstA, ulong firstB, ulong secondA, ulong secondB, ulong firstMissing, ulong secondMissing, out int mismatches, out bool match)
        { ulong differing = ~(firstMissing | secondMissing) & (firstA ^ secondA | firstB ^ secondB); mismatches = CountBits(differing); match = (mismatches < 3); }

        /// <summary>
        /// Counts bits set in none of the three words; fewer than 3 is a match.
        /// </summary>
        private void CheckSingle(ulong first, ulong second, ulong missing, out int mismatches, out bool match)
        { ulong empty = ~(first | second | missing); mismatches = CountBits(empty); match = (mismatches < 3); }

        private int CountUnion(ulong first, ulong second)
        {
            // A bit set on both sides counts once.
            ulong union = first | second; return CountBits(union);
        }

        private int CountBits(ulong value)
        {
            int count = 0;
            while (value != 0)
            {
                count = count + (int)(value & 1);
                value >>= 1;
            }

            return count;
        }

        /// <summary>
        /// Each kit owns blockSize consecutive accumulators, so kit 2 with block 100 takes elements
        /// 200 to 299; near the end Take returns fewer.
        /// </summary>
        private BitAccumulator[] Slice(BitAccumulator[] accumulators, int index, int blockSize)
        {
            return accumulators.Skip(index * blockSize).Take(blockSize).ToArray();
        }
        public void Initialize()
        {
            
            int airii = 2;
            ChromosomeTable.Load();
            // Adding 63 before dividing rounds up to whole 64-bit words, so 2 gives 1 and 65 would
            // give 2.
            ulong max_row = (ulong)(airii + 64 - 1) / 64;
            ulong olen = 0;
            ulong[,] ranges;
            ulong[] offsets = new ulong[ChromosomeTable.Count()];
            ranges = new ulong[ChromosomeTable.Count(), 2];
            
            // This replaces the static list shared by every Tracker.
            Tracker.Centimorgans = new List<float>();
           
            offsets[0] = 0;
            ulong max_row2 = (ulong)(ChromosomeTable.SiteCount(0) + 64 - 1) / 64;
            
            olen = olen + max_row2;
            for (int i = 1; i < ChromosomeTable.Count(); i++)
            {
                // max_row2 still holds chromosome i - 1's word count here, so each offset sums all
                // earlier chromosomes; site counts 100 and 70 give offsets 0 and 2.
                offsets[i] = offsets[i - 1] + max_row2;
                
                max_row2 = (ulong)(ChromosomeTable.SiteCount(i) + 64 - 1) / 64;
                olen = olen + max_row2;
            }
        }
        

        public void ScanTwoSites(int kitIndex, List<Tracker> segments, BitAccumulator[] accumulators, int kitCount, int blockSize,
        List<int> startPositions, List<int> positions, ulong[,] ranges, int minSitesHalf,
            float minLengthHalf, int minSitesFull, float minLengthFull, int minSitesSingle, float minLengthSingle, float gapHalf,
            float gapFull, float gapSingle, bool trackFull, bool scanSingle, bool classify, float threshold,
            float offset, bool firstFlag, bool secondFlag, object syncRoot, StreamWriter firstWriter, StreamWriter secondWriter, StreamWriter thirdWriter,
            StreamWriter fourthWriter, double totalLength, ulong reserved, ref int count)
        {
            
            // Each pair is visited once, and its totals and trackers start fresh.
            for (int other = kitIndex + 1; other < kitCount; other++)
            {
                double halfTotal = 0,fullTotal = 0;
                Tracker half = new Tracker(), full = new Tracker();
                half.Kind = 1;
                full.Kind = 2;
                BitAccumulator[] first = Slice(accumulators, kitIndex, blockSize), second = Slice(accumulators, other, blockSize);
                // The slices start with chromosome 0, which the pair walk leaves out, so its sites
                // are passed over.
                int skipped = (int)(ranges[0, 1] + 1 - ranges[0, 0]);
                // Ranges are inclusive, so a chromosome 0 range of 0 to 99 skips 100 accumulators.
                first = first.Skip(skipped).ToArray(); second = second.Skip(skipped).ToArray();
                BitAccumulator firstBits = first.FirstOrDefault(), secondBits = second.FirstOrDefault();
                double shared, overlap;
                // The slices advance one element per site whatever the site number, so the ranges
                // of chromosomes 1 to 22 must follow one another without gaps.
                for (int chromosome = 1; chromosome < 23; chromosome++)
                {
                    half.Chromosome = chromosome;
                    full.Chromosome = chromosome;
                    for (ulong site = ranges[chromosome, 0]; site <= ranges[chromosome, 1]; site++)
                    {
                        int halfMismatches, fullMismatches;
                        this.CheckHalfMatch(firstBits.WeightSum, firstBits.XSum, secondBits.WeightSum, secondBits.XSum, out halfMismatches, out bool halfMatch);
                        bool fullMatch;
                        int noCalls = this.CountUnion(firstBits.ZSum, secondBits.ZSum);
                        // Without trackFull or a half match, fullMatch false and 3 mismatches make
                        // the full run close below.
                        if (trackFull && halfMatch) this.CheckFullMatch(firstBits.WeightSum, firstBits.XSum, secondBits.WeightSum, secondBits.XSum, firstBits.ZSum, secondBits.ZSum, out fullMismatches, out fullMatch);
                        else { fullMatch = false; fullMismatches = 3; }

                        if (trackFull)
                        {
                            if (fullMatch)
                            {
                                int position = positions[(int)site];
                                // A site with mismatches only extends or closes an active full
                                // run; it never opens one.
                                if (fullMismatches > 0)
                                {
                                    if (full.IsActive())
                                    {
                                        // When the closed full run is stored, the half run is
                                        // split or restarted against it, with noCalls as position.
                                        if (full.HasExceededLimit(fullMismatches, noCalls, position, gapFull)) { if (this.TryAddPackage(full, minLengthFull, minSitesFull, segments, ref halfTotal, ref fullTotal)) this.TryShiftAgainstLast(half, segments, ref halfTotal, ref fullTotal, noCalls); }
                                        else full.Accumulate(position, fullMismatches, halfMismatches, noCalls);
                                    }
                                }
                                else
                                {
                                    // Only a mismatch-free site opens a run, at
                                    // startPositions[site].
                                    if (!full.IsActive()) full.StartAt(startPositions[(int)site]);
                                    full.Accumulate(position, fullMismatches, halfMismatches, noCalls);
                                }
                            }
                            else { if (this.TryAddPackage(full, minLengthFull, minSitesFull, segments, ref halfTotal, ref fullTotal)) this.TryShiftAgainstLast(half, segments, ref halfTotal, ref fullTotal, noCalls); }
                        }

                        if (halfMatch)
                        {
                            int position = positions[(int)site];
                            if (halfMismatches > 0)
                            {
                                if (half.IsActive())
                                {
                                    if (half.HasExceededLimit(halfMismatches, noCalls, position, gapHalf)) this.TryAddPackage(half, minLengthHalf, minSitesHalf, segments, ref halfTotal, ref fullTotal);
                                    else half.Accumulate(position, halfMismatches, halfMismatches, noCalls);
                                }
                            }
                            else
                            {
                                if (!half.IsActive()) half.StartAt(startPositions[(int)site]);
                                half.Accumulate(position, halfMismatches, halfMismatches, noCalls);
                            }
                        }
                        else this.TryAddPackage(half, minLengthHalf, minSitesHalf, segments, ref halfTotal, ref fullTotal);

                        // Dropping the head keeps each slice's first element on the current site;
                        // FirstOrDefault gives null once a slice is used up.
                        first = first.Skip(1).ToArray(); second = second.Skip(1).ToArray();
                        
                        firstBits = first.FirstOrDefault();
                        secondBits = second.FirstOrDefault();

                    }
                    // The full run is flushed first, so a stored full segment can still split the
                    // open half run, with 0 as position, before that is flushed.
                    if (trackFull && this.TryAddPackage(full, minLengthFull, minSitesFull, segments, ref halfTotal, ref fullTotal)) this.TryShiftAgainstLast(half, segments, ref halfTotal, ref fullTotal, 0);
                    this.TryAddPackage(half, minLengthHalf, minSitesHalf, segments, ref halfTotal, ref fullTotal);
                }
                // Example: halfTotal 100, fullTotal 50, totalLength 1000 and offset 0 give shared
                // 0.05 and overlap 0.9.
                shared = (0.25 * halfTotal + 0.5 * fullTotal) / totalLength + offset;
                overlap = 1 - (halfTotal + 4f * offset) / totalLength;
                if (shared >= threshold)
                {
                    int degree = 0;
                    lock (syncRoot)
                    {
                        if (classify)
                        {
                            if (trackFull)
                            {
                                // With shared 0.05 the loop passes 0.475, 0.1768 and 0.0884 and
                                // stops at index 3.
                                for (; degree < 8; degree++)
                                { if (shared > degreeThresholds[degree]) break; }
                            }
                            else
                            {
                                // With overlap 0.9 the loop stops at index 4, whose limit 0.9116
                                // is the first above it.
                                for (degree = 1; degree < 8; degree++)
                                { if (overlap < overlapThresholds[degree]) break; }
                            }
                            // No limit met gives -1.
                            if (degree == 8) degree = -1;

                        }
                        // count grows by this pair's segment count inside the lock on syncRoot.
                        foreach (Tracker segment in segments) count++;
                    }
                }
                // Segments of a pair below threshold are dropped here uncounted.
                segments.Clear();
            }
            // The single scan covers kitIndex alone and, unlike the pair walk, starts at
            // chromosome 0.
            if (!scanSingle) return;
            BitAccumulator[] single = Slice(accumulators, kitIndex, blockSize);

            BitAccumulator singleBits = single.FirstOrDefault();

            double singleTotal = 0;

                Tracker run = new Tracker();
            for (int chromosome = 0; chromosome < ChromosomeTable.Count(); chromosome++)
                {
                    run.Chromosome = chromosome;
                    for (ulong site = ranges[chromosome, 0]; site <= ranges[chromosome, 1]; site++)
                    {
                        int mismatches;
                        this.CheckSingle(singleBits.WeightSum, singleBits.XSum, singleBits.ZSum, out mismatches, out bool match);
                        // Z bits count as no-calls, while CheckSingle counts bits set in none of
                        // the three words as mismatches.
                        int noCalls = this.CountBits(singleBits.ZSum);
                        if (match)
                        {
                            int position = positions[(int)site];
                            if (mismatches > 0)
                            {
                                if (run.IsActive())
                                {
                                    if (run.HasExceededLimit(mismatches, noCalls, position, gapSingle)) this.TryAddUntyped(run, minLengthSingle, minSitesSingle, segments, ref singleTotal);
                                    else run.Accumulate(position, mismatches, mismatches, noCalls);
                                }
                            }
                            else
                            {
                                if (!run.IsActive()) run.StartAt(startPositions[(int)site]);
                                run.Accumulate(position, mismatches, mismatches, noCalls);
                            }
                        }
                        else this.TryAddUntyped(run, minLengthSingle, minSitesSingle, segments, ref singleTotal);
                        single = single.Skip(1).ToArray();
                        singleBits = single.FirstOrDefault();
                    }
                    // Each chromosome end flushes and clears the run, so the next chromosome
                    // starts from a cleared tracker.
                    this.TryAddUntyped(run, minLengthSingle, minSitesSingle, segments, ref singleTotal);
                }
                if (classify)
                {
                    if (threshold == 0 || singleTotal > 0)
                    {
                        double ratio = singleTotal / totalLength;
                    }
                }
                foreach (Tracker segment in segments)
                {
                }
                segments.Clear();
            
        }





    }
}
