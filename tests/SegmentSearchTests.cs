using Analysis;
using App.Utilities;
using Xunit;
using Record = Analysis.Record;

// Run apart from the other classes: 004's LoadReference fills its static maps unguarded, and
// GenomeCommonTests loads them too. Tracker.Centimorgans is static: every test here that reads it sets it first.
[CollectionDefinition(nameof(SegmentSearchTests), DisableParallelization = true)]
public class SegmentSearchCollection { }

[Collection(nameof(SegmentSearchTests))]
public class SegmentSearchTests
{
    static BitAccumulator Word(ulong a, ulong b) { var word = new BitAccumulator(); word.Accumulate(a, b, 0); return word; }

    static List<float> CentimorganSteps(int count, float step) => Enumerable.Range(0, count).Select(i => i * step).ToList();

    // Two kits, 64 markers a word, the first homozygous throughout. The second's words, chromosome
    // 0 before the bar and 1 after it: F the same homozygote, H heterozygous, O the opposite
    // homozygote, N one marker off. The pair walk passes over chromosome 0. A full segment is stored
    // first and the half one resumes after it; a half one begun before it is split around it.
    [Theory]
    [InlineData(true, "|FFFFFFFFFFHHHHHHHHHH", 2)]
    [InlineData(false, "|FFFFFFFFFFHHHHHHHHHH", 1)]
    [InlineData(true, "OOOOOOOOOO|FFFFFFFFFFHHHHHHHHHH", 2)]
    [InlineData(true, "|HHHHHFFFFFFFFFFNOOOO", 3)]
    public void PairScanStoresFullThenHalfSegments(bool trackFull, string second, int expected)
    {
        int zero = second.IndexOf('|'), n = second.Length - 1;
        var words = second.Replace("|", "").Select(w => w == 'F' ? Word(ulong.MaxValue, 0) : w == 'N' ? Word(ulong.MaxValue - 1, 0) : w == 'O' ? Word(0, ulong.MaxValue) : Word(0, 0));
        var bits = Enumerable.Repeat(0, n).Select(_ => Word(ulong.MaxValue, 0)).Concat(words).ToArray();
        var ranges = new ulong[27, 2];
        for (int c = 0; c < 27; c++) { ranges[c, 0] = 1; ranges[c, 1] = 0; }
        if (zero > 0) (ranges[0, 0], ranges[0, 1]) = (0, (ulong)zero - 1);
        (ranges[1, 0], ranges[1, 1]) = ((ulong)zero, (ulong)n - 1);
        ChromosomeTable.Sites = Enumerable.Range(0, 1280).Select(i => new Record { Chromosome = "1" }).ToList();
        var runner = new SearchRunner();
        runner.Initialize();
        Tracker.Centimorgans = CentimorganSteps(64 * n, 0.1f);
        int count = 0;
        // 700 sites for a half segment, 600 for a full one: the half part after the full one is short
        // but complete. The segments count when the pair shares at least 0.1 of its 128 cM.
        runner.ScanTwoSites(0, new List<Tracker>(), bits, 2, n, Enumerable.Range(0, n).Select(s => s * 64).ToList(), Enumerable.Range(0, n).Select(s => s * 64 + 63).ToList(),
            ranges, 700, 1, 600, 1, 700, 1, 0.1f, 0.1f, 0.1f, trackFull, true, true, 0.1f, 0, false, false, new object(), null, null, null, null, 128, 0, ref count);
        Assert.Equal(expected, count);
    }

    static Tracker Seg(int extra, int start, int end) { var t = new Tracker { Kind = extra, Chromosome = 1 }; t.StartAt(start); t.Accumulate(end, 0, 0, 0); return t; }

    [Fact]
    public void LedgerCollectsAndSplitsTheHalfSegmentAroundTheFullOne()
    {
        Tracker.Centimorgans = CentimorganSteps(200, 0.5f);
        var ledger = new ItemLedger();
        var full = Seg(2, 50, 80);
        Assert.True(ledger.TryAddAccumulated(full, 10, 5));
        Assert.False(full.IsActive());
        Assert.False(ledger.TryAddAccumulated(Seg(1, 0, 4), 1, 5));
        Assert.False(ledger.TryAddAccumulated(Seg(1, 0, 20), 10, 5));
        var half = Seg(1, 20, 100);
        Assert.True(ledger.TryShiftAgainstLast(half, 0));
        // The piece after the full segment runs from its end to the package's own end.
        Assert.Equal((80, 100), (half.StartIndex, half.EndIndex));
        Assert.True(ledger.TryAddAccumulated(half, 10, 5));
        Assert.Equal(new[] { "20-50", "50-80", "80-100" }, ledger.Segments().Select(t => t.StartIndex + "-" + t.EndIndex));
        Assert.Equal((25.0, 15.0), (ledger.FirstTotal(), ledger.SecondTotal()));
        Assert.Equal((2, 1, 3), (ledger.SelectKindOne().Count, ledger.SelectKindTwo().Count, ledger.SelectByChromosome(1).Count));
        // A package starting after the last segment only resumes at its end.
        half = Seg(1, 90, 120);
        Assert.False(ledger.TryShiftAgainstLast(half, 0));
        Assert.Equal((100, true), (half.StartIndex, half.IsComplete));
    }

    [Fact]
    public void WeightedLedgerSendsBackwardsSegmentsToTheThirdTotal()
    {
        Tracker.Centimorgans = CentimorganSteps(200, 0.5f);
        var ledger = new WeightedItemLedger();
        Assert.True(ledger.TryAddWeighted(Seg(2, 50, 80), 10, 5));
        var half = Seg(1, 20, 100);
        Assert.True(ledger.TryShiftWeightedAgainstLast(half, 0));
        Assert.Equal((80, 100), (half.StartIndex, half.EndIndex));
        Assert.True(ledger.TryAddWeighted(half, 10, 5, true));
        Assert.Equal((15.0, 15.0, 10.0), (ledger.FirstTotal(), ledger.SecondTotal(), ledger.ThirdTotal()));
    }

    static Tracker Span(int extra, int anchor, int exit) { var t = new Tracker { Kind = extra }; t.Begin(anchor, anchor, anchor); t.Record(exit, exit, exit, 0, 0, 0); return t; }

    [Theory]
    [InlineData(15, "1:0-90 2:35-50")]
    [InlineData(14, "1:0-45 1:60-90 2:35-50")]
    public void RegroupMergesSegmentsOfOneKindWithinTheGap(double gap, string expected)
    {
        var ledger = new ItemLedger();
        foreach (var t in new[] { Span(1, 25, 45), Span(2, 35, 50), Span(1, 60, 90), Span(1, 0, 30) }) ledger.AddAccumulated(t);
        Assert.Equal(expected, string.Join(" ", ledger.Regroup(gap).Select(t => t.Kind + ":" + t.AnchorIndex + "-" + t.ExitIndex)));
        var overlap = Assert.Single(ledger.FindOverlaps());
        Assert.Equal((0, 25), (overlap.edge1.AnchorIndex, overlap.edge2.AnchorIndex));
        Assert.Empty(ItemLedger.RegroupSegments(null, gap));
    }

    [Theory]
    [InlineData(0.5, 0, 2)]
    [InlineData(0.1, 2, 1)]
    [InlineData(0.002762136, -1, 1)]
    [InlineData(0.995, 0, -1)]
    public void DegreeFromSharedAndOverlap(double value, int byShared, int byOverlap)
    {
        Assert.Equal((byShared, byOverlap), (Metrics.FindDegreeByShared(value), Metrics.FindDegreeByOverlap(value)));
    }

    static Record Rec(string chromosome, int position, double cM) => new Record { Chromosome = chromosome, Position = position.ToString(), Centimorgans = cM };

    [Fact]
    public void ScoresGenomeLengthAndChunkBounds()
    {
        Assert.Equal(0.035, Metrics.BlendedScore(100, 20, 1000, 0), 9);
        Assert.Equal(0.7, Metrics.ResidualFraction(300, 1000, 0), 9);
        // Chromosome 1 rises 24 cM in position order; 2 has one marker, 3 falls, 23 is not counted.
        Assert.Equal(24, Metrics.SumAutosomalCentimorgans(new List<Record> { Rec("1", 900, 25), Rec("1", 50, 1), Rec("1", 100, 5), Rec("2", 5, 9), Rec("3", 1, 8), Rec("3", 2, 4), Rec("23", 1, 0), Rec("23", 9, 50) }));
        Assert.Equal(3568, Metrics.SumAutosomalCentimorgans(new List<Record> { Rec("3", 1, 8), Rec("3", 2, 4) }));
        var bounds = Metrics.BuildChunkBounds(Enumerable.Range(0, 130).Select(i => Rec("1", i, 0)).ToList());
        Assert.Equal(new[] { 0, 64, 128 }, bounds.StartIndexes);
        Assert.Equal(new[] { 63, 127, 129 }, bounds.EndIndexes);
    }

    // Homozygous kits, markers 1 to 20 Mb on chromosomes 1 to 22 (1 cM per Mb): the second has the
    // opposite homozygote at 8 and 14 Mb on chromosome 2, and at 19 and 20 Mb on chromosome 3.
    static RecordSet Kit(bool second)
    {
        var kit = new RecordSet();
        for (int c = 1; c <= 22; c++)
            for (int i = 1; i <= 20; i++)
                kit.Entries.Add("rs" + c + "_" + i, Marker(c, i, second && (c == 2 && (i == 8 || i == 14) || c == 3 && i >= 19) ? "GG" : "AA"));
        return kit;
    }

    static Record Marker(int c, int i, string text) => new Record { Rsid = "rs" + c + "_" + i, Chromosome = c.ToString(), Position = (i * 1000000).ToString(), Genotype = text };

    static string[] Spans(List<Segment> spans) => spans.OrderBy(s => s.Chromosome).ThenBy(s => s.Start).Select(s => (int)s.Chromosome + ":" + s.Start / 1000000 + "-" + s.End / 1000000 + ":" + s.Centimorgans + ":" + s.ItemCount).ToArray();

    [Fact]
    public void SharedSegmentsOfTwoKitsThroughBothSegmenters()
    {
        var runs = Spans(new SegmentFinder().FindRuns(Kit(false), Kit(true), 1));
        Assert.Equal(23, runs.Length);
        Assert.Equal(new[] { "1:1-20:19:20", "2:1-8:7:8", "2:9-20:11:12", "3:1-19:18:19", "4:1-20:19:20" }, runs.Take(5));
        // Chromosome 1 of 200 markers, shared only over 51-100 Mb: the run past the limit is carried
        // alone and, being the last, is merged after the loop; it ends at its closing marker.
        var (a, b) = (Kit(false), Kit(false));
        for (int i = 1; i <= 200; i++) { a.Entries["rs1_" + i] = Marker(1, i, "AA"); b.Entries["rs1_" + i] = Marker(1, i, i > 50 && i <= 100 ? "AA" : "GG"); }
        Assert.Equal("1:51-101:50:100", Spans(new SegmentFinder().FindRuns(a, b, 1)).First());
        // Kits with chromosome 1 alone: the other readings have no markers and give no run.
        var one = new RecordSet();
        foreach (var entry in Kit(false).Entries.Where(e => e.Value.Chromosome == "1")) one.Entries.Add(entry.Key, entry.Value);
        Assert.Equal(new[] { "1:1-20:19:20" }, Spans(new SegmentFinder().FindRuns(one, one, 1)));
        Assert.Equal(2.5, new Segment { Start = 1000000, End = 3500000 }.Megabases);
        // Chunks of 5 with no mismatch allowed: a span needs two passing chunks and 6 cM, so
        // chromosome 2 keeps none and chromosome 3 stops before its last chunk.
        var chunks = Spans(new SegmentFinder().FindChunks(Kit(false), Kit(true), 5, 0, 5, 6, 6));
        Assert.Equal(21, chunks.Length);
        Assert.Equal(new[] { "1:1-20:19:20", "3:1-15:14:15", "4:1-20:19:20" }, chunks.Take(3));
    }

    [Fact]
    public void HashRecordsListsEachReadingsChunks()
    {
        var kit = Kit(false);
        for (int i = 21; i <= 700; i++) kit.Entries.Add("rs1_" + i, Marker(1, i, "AA"));
        var hashes = new SegmentFinder().HashRecords(kit);
        // Slot23 and Slot24 are skipped; chromosome 1's 700 markers make chunks of 300, 300 and 100.
        Assert.Equal(Enumerable.Range(1, 22), hashes.Keys);
        Assert.Equal((3, 1), (hashes[1].Count, hashes[2].Count));
        Assert.Equal(hashes[2][0], hashes[22][0]);
    }
}
