using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SymeVel.Genome.Common;

namespace Analysis
{
  public partial class SegmentFinder
  {
    /// <summary>
    /// Segments of baseline's homozygous markers that records shares, run by run, over every
    /// reading of ReadingStore in parallel.
    /// </summary>
    public List<Segment> FindRuns(RecordSet baseline, RecordSet records, int mismatchLimit)
    {
      SequenceSegmenter segmenter = new SequenceSegmenter { Records = records, Entries = baseline.Entries.ToList(), Finder = this, Baseline = baseline, MismatchLimit = mismatchLimit, Spans = new ConcurrentBag<Segment>() };
      return this.Run(segmenter.SegmentReading, segmenter.Spans);
    }

    /// <summary>
    /// The same search chunk by chunk: chunkSize markers at a time, each chunk allowed
    /// mismatchAllowance mismatches.
    /// </summary>
    public List<Segment> FindChunks(RecordSet baseline, RecordSet records, int chunkSize, int mismatchAllowance, int minLength, double minScore, double minFinalScore)
    {
      ChunkSegmenter segmenter = new ChunkSegmenter { Records = records, Entries = baseline.Entries.ToList(), ChunkSize = chunkSize, Finder = this, MismatchAllowance = mismatchAllowance, Baseline = baseline, MinLength = minLength, MinScore = minScore, MinFinalScore = minFinalScore, Spans = new ConcurrentBag<Segment>() };
      return this.Run(segmenter.SegmentReading, segmenter.Spans);
    }

    private List<Segment> Run(Action<Reading> segmentReading, ConcurrentBag<Segment> spans)
    {
      GenomeCompareUtil.LoadReference();
      Parallel.ForEach(ReadingStore.entries, segmentReading);
      return spans.ToList();
    }

    /// <summary>
    /// The cM between two positions of a chromosome from 004's genetic maps; a male kit passes 'M',
    /// any other 'F'.
    /// </summary>
    private double GetCentimorgans(int chromosome, int start, int end, bool male1, bool male2, bool flag)
    {
      return GenomeCompareUtil.CalculateCentimorgans(chromosome, start, end, male1 ? 'M' : 'F', male2 ? 'M' : 'F');
    }
  }
}
