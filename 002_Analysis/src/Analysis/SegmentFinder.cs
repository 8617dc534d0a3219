/*
 * Compares one record set against another reading by reading, looking for stretches where their
 * genotypes agree. Readings of kind Slot26, Slot23 or Slot24 are skipped throughout. Each
 * reading's entries are first reduced to called, homozygous, non-indel records of that kind and
 * ordered by position. ChunkSegmenter then scans them in fixed-size chunks through TryExtend,
 * while SequenceSegmenter scans them run by run through AllelesOverlap and merges neighbouring
 * runs; both score spans with GetCentimorgans and add qualifying Segment objects to a shared
 * ConcurrentBag. HashRecords separately reduces each reading's records to one hash code per chunk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Utilities;
using App.Strings;

namespace Analysis
{
  public partial class SegmentFinder
  {
    /// <summary>
    /// Running totals updated by ChunkSegmenter: comparedCount grows by each chunk's entry count,
    /// and matchedCount by each passing chunk's compared records less its mismatches.
    /// </summary>
    private volatile int comparedCount;
    private volatile int matchedCount;
    public SegmentFinder.MessageHandler Logger;

    /// <summary>
    /// Hashes each reading's matching records in chunks of 300 and returns the chunks' hash codes
    /// in order, keyed by the reading's number; a text listing of the same is built alongside.
    /// </summary>
    public Dictionary<int, List<int>> HashRecords(RecordSet records)
    {
      Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
      int chunkSize = 300;
      List<KeyValuePair<string, Record>> list = records.Entries.ToList<KeyValuePair<string, Record>>();
      StringBuilder stringBuilder = new StringBuilder();
      using (List<Reading>.Enumerator enumerator = ReadingStore.entries.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          SegmentFinder.KindFilter filter = new SegmentFinder.KindFilter();
          filter.Target = enumerator.Current;
          // Readings of kind Slot26, Slot23 or Slot24 get no entry in the result.
          if (filter.Target.GetKind() != Column.Slot26 && filter.Target.GetKind() != Column.Slot23 && filter.Target.GetKind() != Column.Slot24)
          {
            stringBuilder.AppendLine(StringTable.QL() + ((int) filter.Target.GetKind()).ToString());
            // Assigning through the indexer replaces any list stored by an earlier reading of the
            // same kind instead of throwing, so only the last such reading's hashes remain.
            List<int> hashes = dictionary[(int) filter.Target.GetKind()] = new List<int>();
            // The filtered list is materialised once per reading, so the chunk loop below works on
            // a fixed list.
            IEnumerable<KeyValuePair<string, Record>> remaining = (IEnumerable<KeyValuePair<string, Record>>) list.Where<KeyValuePair<string, Record>>(new Func<KeyValuePair<string, Record>, bool>(filter.Matches)).ToList<KeyValuePair<string, Record>>();
            IEnumerable<KeyValuePair<string, Record>> tail;
            // The do-while hashes at least one chunk, so a reading with no matching records still
            // gets one entry: the hash of an empty string.
            do
            {
              StringBuilder chunkBuilder = new StringBuilder();
              // Genotype strings are joined with no separator, so each chunk of up to 300 records
              // becomes one string and one hash code; the last chunk may hold fewer.
              foreach (KeyValuePair<string, Record> keyValuePair in remaining.Take<KeyValuePair<string, Record>>(chunkSize))
                chunkBuilder.Append(keyValuePair.Value.Genotype);
              hashes.Add(chunkBuilder.ToString().GetHashCode());
              stringBuilder.AppendLine(hashes.Last().ToString(StringTable.Ql()));
              // The loop ends when GetTailFrom returns null or an empty list.
              tail = ListExtensions.GetTailFrom<KeyValuePair<string, Record>>(remaining.ToList<KeyValuePair<string, Record>>(), chunkSize);
              remaining = tail;
            }
            while (tail != null && remaining.Any<KeyValuePair<string, Record>>());
          }
        }
      }
      return dictionary;
    }

    /// <summary>
    /// Compares one chunk against ov, the other side's records keyed the same way, and reports
    /// whether the chunk can extend a matching span. Only keys present in ov are compared. When
    /// mismatches exceed errAlleleThreshold it returns false, leaving minEndIndex at the 1-based
    /// position of the last mismatch. Otherwise minEndIndex becomes the chunk length, and the
    /// result is true only if at least one record matched. myAllele is the first matching record
    /// and corrAllele the last; both are taken from kvs, not from ov.
    /// </summary>
    private bool TryExtend(
      IEnumerable<KeyValuePair<string, Record>> kvs,
      Dictionary<string, Record> ov,
      out int minEndIndex,
      out Record myAllele,
      out Record corrAllele,
      out int errAlleleCount,
      out int numOfAlleleCompare,
      int errAlleleThreshold = 2)
    {
      int errors = 0;
      minEndIndex = 1;
      int position = 0;
      bool found = false;
      myAllele = (Record) null;
      corrAllele = (Record) null;
      numOfAlleleCompare = 0;
      KeyValuePair<string, Record>[] array = kvs.ToArray<KeyValuePair<string, Record>>();
      for (int index = 0; index < array.Count<KeyValuePair<string, Record>>(); ++index)
      {
        KeyValuePair<string, Record> keyValuePair = array.ElementAt<KeyValuePair<string, Record>>(index);
        // position counts every entry, including keys absent from ov, so minEndIndex indexes into
        // the whole chunk.
        ++position;
        if (ov.ContainsKey(keyValuePair.Key))
        {
          Record mine = keyValuePair.Value;
          Record other = ov[keyValuePair.Key];
          ++numOfAlleleCompare;
          // Other-side records for which IsNotHomozygous holds are counted as compared but are neither
          // matches nor mismatches.
          if (!other.IsNotHomozygous)
          {
            if (!this.SameAllele(mine, other))
            {
              minEndIndex = position;
              ++errors;
            }
            else
            {
              if (!found)
              {
                myAllele = mine;
                found = true;
              }
              corrAllele = mine;
            }
          }
        }
      }
      errAlleleCount = errors;
      // Example: with threshold 2 and mismatches at positions 4, 9 and 15 of a 300-entry chunk,
      // errors is 3, so the method returns false with minEndIndex 15.
      if (errors > errAlleleThreshold)
        return false;
      // Within the threshold the whole chunk counts as consumed even when nothing matched; in that
      // case the result is false and minEndIndex equals the chunk length.
      minEndIndex = kvs.Count<KeyValuePair<string, Record>>();
      return myAllele != (Record) null;
    }

    /// <summary>
    /// Returns true when the two genotype strings share a value. When exactly one side satisfies
    /// NameRules.IsIndel, the NameRules tests decide; otherwise both must be two characters long and
    /// share at least one character, for example "AG" and "GT" share G.
    /// </summary>
    private bool AllelesOverlap(string alleleSeq1, string alleleSeq2)
    {
      if (NameRules.IsIndel(alleleSeq1) && !NameRules.IsIndel(alleleSeq2))
      {
        string upper1 = alleleSeq1.ToUpper();
        string upper2 = alleleSeq2.ToUpper();
        // IsNoCall receives the original string, while the other tests receive the upper-cased
        // copies.
        if (NameRules.IsInsertionAndDeletion(upper1) && !NameRules.IsNoCall(alleleSeq2) || NameRules.IsDoubleInsertion(upper1) && NameRules.IsHeterozygous(upper2))
          return true;
        if (NameRules.IsDoubleDeletion(upper1) && NameRules.IsNoCall(alleleSeq2) || NameRules.IsSingleIndel(upper1) && NameRules.IsHeterozygous(upper2))
          return true;
        return false;
      }
      // Mirrors the branch above with the roles of the two strings swapped.
      if (!NameRules.IsIndel(alleleSeq1) && NameRules.IsIndel(alleleSeq2))
      {
        string upper1 = alleleSeq1.ToUpper();
        string upper2 = alleleSeq2.ToUpper();
        if (NameRules.IsInsertionAndDeletion(upper2) && !NameRules.IsNoCall(alleleSeq1) || NameRules.IsDoubleInsertion(upper2) && NameRules.IsHeterozygous(upper1))
          return true;
        if (NameRules.IsDoubleDeletion(upper2) && NameRules.IsNoCall(alleleSeq1) || NameRules.IsSingleIndel(upper2) && NameRules.IsHeterozygous(upper1))
          return true;
        return false;
      }
      // Reached when both strings are indels or neither is. Characters are compared as they are,
      // so case matters: "AG" and "ga" do not overlap.
      return alleleSeq1.Length == 2 && alleleSeq2.Length == 2 && ((int) alleleSeq1[0] == (int) alleleSeq2[0] || (int) alleleSeq1[0] == (int) alleleSeq2[1] || (int) alleleSeq1[1] == (int) alleleSeq2[0] || (int) alleleSeq1[1] == (int) alleleSeq2[1]);
    }

    /// <summary>
    /// Two records count as the same allele when their GenotypeCode values are equal.
    /// </summary>
    private bool SameAllele(Record allele1, Record allele2) => allele1.GenotypeCode == allele2.GenotypeCode;

    /// <summary>
    /// One run or merged group found by SequenceSegmenter. Left is the record that opened it, Right
    /// is the other-side record where it closed, ItemCount is the number of entries walked, and
    /// Score is the GetCentimorgans value between their positions.
    /// </summary>
    private struct SegmentCandidate
    {
      public Record Left;
      public Record Right;
      public int ItemCount;
      public double Score;
      public int Mismatches;

      /// <summary>
      /// Formats the chromosome, both positions, item count, score and mismatches through the
      /// StringTable.UR format string with Culture.Formatting.
      /// </summary>
      public override string ToString() => string.Format((IFormatProvider) Culture.Formatting, StringTable.UR(), (object) this.Left.Chromosome, (object) this.Left.Position, (object) this.Right.Position, (object) ItemCount, (object) Score, (object) Mismatches);
    }

    public delegate void MessageHandler(string message);

    /// <summary>
    /// Holds the reading for HashRecords. Matches keeps called, homozygous, non-indel records whose
    /// chromosome maps to that reading's kind.
    /// </summary>
    private sealed class KindFilter
    {
      public Reading Target;

      internal bool Matches(KeyValuePair<string, Record> entry) => NameRules.ToColumn(entry.Value.Chromosome) == this.Target.GetKind() && !entry.Value.IsNoCall && entry.Value.IsHomozygous && !entry.Value.IsIndel;
    }

    /// <summary>
    /// Entries is the side being scanned and Records is the side each entry is looked up in;
    /// Baseline and Records supply the two IsMale flags for GetCentimorgans. Spans is a
    /// ConcurrentBag, whose Add may be called from several threads at once.
    /// </summary>
    private sealed class SequenceSegmenter
    {
      public RecordSet Records;
      public List<KeyValuePair<string, Record>> Entries;
      public SegmentFinder Finder;
      public RecordSet Baseline;
      public int MismatchLimit;
      public ConcurrentBag<Segment> Spans;
      public Func<KeyValuePair<string, Record>, bool> Filter;

      internal bool HasRecord(KeyValuePair<string, Record> entry) => this.Records.Entries.ContainsKey(entry.Key);

      /// <summary>
      /// Splits one reading's entries, ordered by PositionNumber, into runs broken at each non-overlapping
      /// marker, merges neighbouring runs within the mismatch limit, and keeps merged spans scoring
      /// at least 6.0.
      /// </summary>
      internal void SegmentReading(Reading reading)
      {
        SegmentFinder.KindPredicate predicate = new SegmentFinder.KindPredicate();
        predicate.Target = reading;
        if (predicate.Target.GetKind() == Column.Slot26 || predicate.Target.GetKind() == Column.Slot24 || predicate.Target.GetKind() == Column.Slot23)
          return;
        // The Filter field is set to HasOpenRecord on first use and then kept, so a Filter
        // assigned beforehand is used instead. Whichever filter applies must admit only keys
        // present in Records, because the loop reads Records.Entries by key. HasOpenRecord also
        // drops keys whose Records-side record is a no-call.
        List<KeyValuePair<string, Record>> entries = this.Entries.Where<KeyValuePair<string, Record>>(new Func<KeyValuePair<string, Record>, bool>(predicate.IsSameKind)).OrderBy<KeyValuePair<string, Record>, int>(entry => entry.Value.PositionNumber).Where<KeyValuePair<string, Record>>(this.Filter ?? (this.Filter = new Func<KeyValuePair<string, Record>, bool>(this.HasOpenRecord))).OrderBy<KeyValuePair<string, Record>, int>(entry => entry.Value.PositionNumber).ToList<KeyValuePair<string, Record>>();
        List<SegmentCandidate> candidates = new List<SegmentCandidate>();
        int count = 0;
        // A reading with no entries starts with no record and gives no run.
        KeyValuePair<string, Record> first = entries.FirstOrDefault<KeyValuePair<string, Record>>();
        // start begins at the first entry rather than null, so the first run opens there whether
        // or not that entry overlaps.
        Record start = first.Value;
        int seen = 0;
        int mismatches = 0;
        foreach (KeyValuePair<string, Record> keyValuePair in entries)
        {
          ++seen;
          // other is the Records-side record for the same key; it becomes the run's Right end if
          // the run closes here.
          Record other = this.Records.Entries[keyValuePair.Key];
          bool overlaps = this.Finder.AllelesOverlap(keyValuePair.Value.Genotype, other.Genotype);
          // While no run is open, a non-overlapping entry still adds to mismatches and to count,
          // so both carry into the next run.
          if (start == (Record) null & overlaps)
            start = keyValuePair.Value;
          else if (!overlaps)
            ++mismatches;
          ++count;
          // A run closes at the first non-overlapping marker after a start, and at the last entry
          // while one is open, so the final run is recorded.
          if (start != (Record) null && (!overlaps || seen == entries.Count))
          {
            double score = this.Finder.GetCentimorgans((int) predicate.Target.GetKind(), start.PositionNumber, other.PositionNumber, this.Baseline.IsMale, this.Records.IsMale, false);
            SegmentCandidate candidate = default(SegmentCandidate);
            candidate.Left = start;
            candidate.Right = other;
            candidate.ItemCount = count;
            candidate.Score = score;
            candidate.Mismatches = mismatches;
            candidates.Add(candidate);
            start = (Record) null;
            count = 0;
            // Later runs begin with one mismatch already counted. Example: overlaps Y Y N Y Y N
            // give a first run of 3 entries with 1 mismatch, then a run over entries 4 to 6 with 3
            // entries and 2 mismatches.
            mismatches = 1;
          }
        }
        // Merging uses a limit of 1, whatever value MismatchLimit held before.
        this.MismatchLimit = 1;
        List<SegmentCandidate> merged = new List<SegmentCandidate>();
        List<SegmentCandidate> pending = new List<SegmentCandidate>();
        for (int index = 0; index < candidates.Count; ++index)
        {
          SegmentCandidate current = candidates[index];
          bool flush = false;
          bool carry = false;
          // A candidate within the limit joins the pending group, but one of 480 or more entries
          // must also score at least 2.0. One that fails that score is dropped without ending the
          // group, unless it is the last candidate, which always flushes. A candidate over the
          // limit ends the group and, through carry, starts the next one. In the Y Y N Y Y N
          // example, the first run becomes pending and the second exceeds the limit, so the first
          // is merged alone and the second is merged after the loop.
          if (current.ItemCount >= 480 && current.Score >= 2.0 && current.Mismatches <= this.MismatchLimit)
            pending.Add(current);
          else if (current.ItemCount < 480 && current.Mismatches <= this.MismatchLimit)
            pending.Add(current);
          else if (current.Mismatches > this.MismatchLimit)
          {
            flush = true;
            carry = true;
          }
          if (index == candidates.Count - 1)
            flush = true;
          if (pending.Any<SegmentCandidate>() & flush)
            MergePending();
          // A run past the limit starts the next group, whether or not one was pending.
          if (carry)
            pending.Add(current);
        }
        // The group still pending at the end, such as a run carried at the last candidate, is
        // merged like the others.
        if (pending.Any<SegmentCandidate>())
          MergePending();

        // Collapses the pending group into one candidate running from the first run's Left to the
        // last run's Right. It sums the item counts and rescores the whole span, then clears
        // pending, which the loop shares through the closure.
        void MergePending()
        {
          Record left = pending.FirstOrDefault<SegmentCandidate>().Left;
          Record right = pending.LastOrDefault<SegmentCandidate>().Right;
          int total = pending.Sum<SegmentCandidate>(candidate => candidate.ItemCount);
          double score = this.Finder.GetCentimorgans((int) predicate.Target.GetKind(), left.PositionNumber, right.PositionNumber, this.Baseline.IsMale, this.Records.IsMale, false);
          SegmentCandidate combined = default(SegmentCandidate);
          combined.Left = left;
          combined.Right = right;
          combined.ItemCount = total;
          combined.Score = score;
          combined.Mismatches = 0;
          merged.Add(combined);
          pending = new List<SegmentCandidate>();
        }
        foreach (SegmentCandidate candidate in merged)
        {
          if (candidate.Score >= 6.0)
          {
            Segment span = new Segment();
            // Start and End come from the Left and Right records' positions.
            span.Chromosome = candidate.Left.Column;
            span.Start = candidate.Left.PositionNumber;
            span.End = candidate.Right.PositionNumber;
            span.Centimorgans = candidate.Score;
            span.ItemCount = candidate.ItemCount;
            this.Spans.Add(span);
          }
        }
      }

      internal bool HasOpenRecord(KeyValuePair<string, Record> entry) => this.Records.Entries.ContainsKey(entry.Key) && !this.Records.Entries[entry.Key].IsNoCall;
    }

    private sealed class KindPredicate
    {
      public Reading Target;

      internal bool IsSameKind(KeyValuePair<string, Record> entry) => NameRules.ToColumn(entry.Value.Chromosome) == this.Target.GetKind() && !entry.Value.IsNoCall && entry.Value.IsHomozygous && !entry.Value.IsIndel;
    }

    /// <summary>
    /// Grows Segments chunk by chunk, with MismatchAllowance as the per-chunk threshold passed to
    /// TryExtend. A finished Segment is kept only when its ItemCount reaches MinLength and its
    /// score reaches both MinScore and MinFinalScore.
    /// </summary>
    private sealed class ChunkSegmenter
    {
      public RecordSet Records;
      public List<KeyValuePair<string, Record>> Entries;
      public int ChunkSize;
      public SegmentFinder Finder;
      public int MismatchAllowance;
      public RecordSet Baseline;
      public int MinLength;
      public double MinScore;
      public double MinFinalScore;
      public ConcurrentBag<Segment> Spans;
      public Func<KeyValuePair<string, Record>, bool> Filter;

      internal bool HasRecord(KeyValuePair<string, Record> entry) => this.Records.Entries.ContainsKey(entry.Key);

      /// <summary>
      /// Walks one reading's ordered entries in chunks of ChunkSize. A passing chunk opens a
      /// Segment at its first match, or moves the End to its last match. A failing chunk closes the
      /// open Segment, keeps it if it qualifies, and resets. The endIndex from TryExtend is passed
      /// to GetTailFrom to pick the next start; it is the chunk length after a pass and the last
      /// mismatch position after a fail.
      /// </summary>
      internal void SegmentReading(Reading reading)
      {
        SegmentFinder.KindScope scope = new SegmentFinder.KindScope();
        scope.Target = reading;
        if (scope.Target.GetKind() == Column.Slot26 || scope.Target.GetKind() == Column.Slot24 || scope.Target.GetKind() == Column.Slot23)
          return;
        // Filter defaults to this class's HasOpenRecord on first use and is kept in the field.
        List<KeyValuePair<string, Record>> remaining = this.Entries.Where<KeyValuePair<string, Record>>(new Func<KeyValuePair<string, Record>, bool>(scope.MatchesKind)).OrderBy<KeyValuePair<string, Record>, int>(entry => entry.Value.PositionNumber).Where<KeyValuePair<string, Record>>(this.Filter ?? (this.Filter = new Func<KeyValuePair<string, Record>, bool>(this.HasOpenRecord))).OrderBy<KeyValuePair<string, Record>, int>(entry => entry.Value.PositionNumber).ToList<KeyValuePair<string, Record>>();
        int endIndex = 1;
        Record myAllele = (Record) null;
        Record corrAllele = (Record) null;
        Segment span = (Segment) null;
        List<KeyValuePair<string, Record>> tail;
        do
        {
          endIndex = 1;
          List<KeyValuePair<string, Record>> list = remaining.Take<KeyValuePair<string, Record>>(this.ChunkSize).ToList<KeyValuePair<string, Record>>();
          this.Finder.comparedCount += list.Count;
          int errAlleleCount = 0;
          int numOfAlleleCompare = 0;
          if (this.Finder.TryExtend((IEnumerable<KeyValuePair<string, Record>>) list, this.Records.Entries, out endIndex, out myAllele, out corrAllele, out errAlleleCount, out numOfAlleleCompare, this.MismatchAllowance))
          {
            if (span == null)
            {
              // The first passing chunk sets only the start. End stays at the Segment's default,
              // and Centimorgans is not computed, until a later chunk passes.
              span = new Segment();
              span.Start = myAllele.PositionNumber;
              span.StartRsid = myAllele.Rsid;
              span.Chromosome = scope.Target.GetKind();
            }
            else
            {
              span.End = corrAllele.PositionNumber;
              span.EndRsid = corrAllele.Rsid;
              span.Centimorgans = this.Finder.GetCentimorgans((int) scope.Target.GetKind(), span.Start, span.End, this.Baseline.IsMale, this.Records.IsMale, false);
            }
            // Counts each compared record of the chunk less its mismatches. Records skipped
            // because IsNotHomozygous holds are still included in numOfAlleleCompare, so they are
            // counted here.
            span.ItemCount = span.ItemCount + (numOfAlleleCompare - errAlleleCount);
            this.Finder.matchedCount += numOfAlleleCompare - errAlleleCount;
          }
          else
          {
            // The score is recomputed for the threshold test and not stored, so Centimorgans keeps
            // the value from the last passing chunk.
            double score = span != null ? this.Finder.GetCentimorgans((int) scope.Target.GetKind(), span.Start, span.End, this.Baseline.IsMale, this.Records.IsMale, false) : 0.0;
            if (span != null && span.ItemCount >= this.MinLength && score >= this.MinScore && score >= this.MinFinalScore)
              this.Spans.Add(span);
            span = (Segment) null;
            myAllele = (Record) null;
            corrAllele = (Record) null;
          }
          tail = ListExtensions.GetTailFrom<KeyValuePair<string, Record>>(remaining, endIndex).ToList<KeyValuePair<string, Record>>();
          remaining = tail;
        }
        while (tail != null && remaining.Any<KeyValuePair<string, Record>>());
        // A Segment still open after the last chunk is checked and kept by the same rule as one
        // closed by a failing chunk.
        double finalScore = span != null ? this.Finder.GetCentimorgans((int) scope.Target.GetKind(), span.Start, span.End, this.Baseline.IsMale, this.Records.IsMale, false) : 0.0;
        if (span != null && span.ItemCount >= this.MinLength && finalScore >= this.MinScore && finalScore >= this.MinFinalScore)
          this.Spans.Add(span);
      }

      /// <summary>
      /// Unlike the SequenceSegmenter version, this one does not reject records for which IsNoCall
      /// holds; it only requires the key to exist.
      /// </summary>
      internal bool HasOpenRecord(KeyValuePair<string, Record> entry) => this.Records.Entries.ContainsKey(entry.Key);
    }

    /// <summary>
    /// Applies the same record test as KindFilter.Matches, here for ChunkSegmenter.
    /// </summary>
    private sealed class KindScope
    {
      public Reading Target;

      internal bool MatchesKind(KeyValuePair<string, Record> entry) => NameRules.ToColumn(entry.Value.Chromosome) == this.Target.GetKind() && !entry.Value.IsNoCall && entry.Value.IsHomozygous && !entry.Value.IsIndel;
    }
  }
}
