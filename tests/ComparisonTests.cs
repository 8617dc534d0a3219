using System.IO.Compression;
using System.Reflection;
using Analysis;
using App.Strings;
using Xunit;
using Record = Analysis.Record;

// Kit files give no records here: the blank column-header texts make the format detector take every
// file for DecodeMe, whose reader then skips every line. So the kit jobs are driven at the in-memory
// steps they hand their kits to, on kits built here; texts come from the accessors the code uses.
public class ComparisonTests : IDisposable
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cmp-" + Guid.NewGuid())).FullName;

    public void Dispose() => Directory.Delete(dir, true);

    static object Call(object target, string name, params object[] args) =>
        (target as Type ?? target.GetType()).GetMethod(name, Any).Invoke(target is Type ? null : target, args);

    static void Set(object target, string name, object value) => target.GetType().GetField(name, Any).SetValue(target, value);

    static Record R(string symbol, string name, string input, string text = "") => new Record { Rsid = symbol, Chromosome = name, Position = input, Genotype = text };

    // Rows "RS1 1 100 AG", keyed by symbol.
    static RecordSet Kit(params string[] rows)
    {
        var kit = new RecordSet { Header = "h" };
        foreach (var f in rows.Select(row => row.Split(' ')))
            kit.Entries.Add(f[0], R(f[0], f[1], f[2], f.Length > 3 ? f[3] : ""));
        return kit;
    }

    static string Texts(RecordSet kit) => string.Join(" ", kit.Entries.Select(e => e.Key + "=" + e.Value.Genotype));

    string Write(string name, params string[] lines)
    {
        var path = Path.Combine(dir, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    [Theory]
    [InlineData(false, "RS1=CC RS2=AG")]
    [InlineData(true, "RS1=CC RS2=AG RS3=TT")]
    public void MergeFillsBlankCallsAndAddsMissingRecordsOnRequest(bool addMissing, string expected)
    {
        var reference = Kit("RS1 1 100", "RS2 1 200 AG");
        var statuses = new List<string>();
        var combined = new FileComparer { StatusReporter = statuses.Add }.CombineRecords(reference, Kit("RS1 1 100 CC", "RS2 1 200 GG", "RS3 2 5 TT"), addMissing);
        Assert.Equal(expected, Texts(combined));
        Assert.Equal("RS1=CC RS2=AG", Texts(reference));
        Assert.Equal("h", combined.Header);
        Assert.Equal(addMissing ? 1 : 0, statuses.Count);
    }

    // Only the streaming merge reports progress; both paths write the output.
    [Theory]
    [InlineData(-1L, true)]
    [InlineData(500L, false)]
    public void MergeStreamsWhenTheFilesPassTheThreshold(long megabytes, bool streams)
    {
        var kit = Write("kit.txt", "rs1\t1\t100\tAG");
        var progress = new List<int>();
        new FileComparer { ProgressReporter = (p, m) => progress.Add(p) }.CompareLargeFiles(kit, kit, Path.Combine(dir, "out.txt"), true, ImportFormat.TwentyThreeAndMe, true, megabytes);
        Assert.Equal(streams, progress.Contains(100));
        Assert.True(File.Exists(Path.Combine(dir, "out.txt")));
    }

    [Theory]
    [InlineData("7", 7)]
    [InlineData("x", 23)]
    [InlineData("Y", 24)]
    [InlineData("m", 26)]
    [InlineData("", int.MaxValue)]
    [InlineData("Q", int.MaxValue)]
    public void StreamingMergeOrdersChromosomes(string name, int order) => Assert.Equal(order, Call(new FileComparer(), "ComputeChromosomeOrder", name));

    [Theory]
    [InlineData(null, "RS2=CC RS3=TT")]
    [InlineData("RS3", "RS3=TT")]
    public void ChromosomeExtractionKeepsListedChromosomesAndKeys(string key, string expected)
    {
        var keys = key == null ? null : new Dictionary<string, string> { [key] = "" };
        var columns = new Dictionary<Column, int> { [Column.Slot02] = 0, [Column.Slot03] = 0 };
        Assert.Equal(expected, Texts((RecordSet)Call(new FileComparer2(), "FilterByColumns", Kit("RS1 1 1 AG", "RS2 2 2 CC", "RS3 3 3 TT", "RS4 X 4 GG"), columns, keys)));
    }

    // A blank call counts as a no-call.
    [Theory]
    [InlineData(true, false, "RS1=AG+GA")]
    [InlineData(true, true, "RS1=AG+GA RS4=AG+")]
    [InlineData(false, false, "RS2=CC+CT RS4=AG+ RS5=+AG")]
    [InlineData(false, true, "RS2=CC+CT RS4=AG+")]
    public void ComparisonKeepsSharedCallsThatMatchOrDiffer(bool matching, bool skipNoCalls, string expected)
    {
        var result = Call(new FileComparer2(), "CompareRecords", Kit("RS1 1 1 AG", "RS2 1 2 CC", "RS3 1 3 TT", "RS4 1 4 AG", "RS5 1 5"), Kit("RS1 1 1 GA", "RS2 1 2 CT", "RS4 1 4", "RS5 1 5 AG"), matching, skipNoCalls, true);
        Assert.Equal(expected.Replace("+", StringTable.GetString38()), Texts((RecordSet)result));
    }

    [Fact]
    public void SharedOneSidedAndMarkedIntersections()
    {
        RecordSet Run(string name, params object[] flags) => (RecordSet)Call(new FileComparer2(), name,
            new object[] { Kit("RS1 1 1 AG", "RS2 1 2 CC", "RS3 1 3 TT", "RS5 1 5 AG"), Kit("RS1 1 1 GA", "RS2 1 2 CT", "RS4 1 4 GG", "RS5 1 5") }.Concat(flags).ToArray());
        Assert.Equal("RS1=AG RS2=CC RS5=AG", Texts(Run("SelectByPresence", true, false)));
        Assert.Equal("RS1=AG RS2=CC", Texts(Run("SelectByPresence", true, true)));
        Assert.Equal("RS3=TT", Texts(Run("SelectByPresence", false, true)));
        string mismatch = NameRules.MismatchMarker;
        Assert.Equal($"RS1=AG RS2={mismatch} RS3=TT RS5={mismatch}", Texts(Run("MarkDifferences", false)));
        Assert.Equal($"RS1=AG RS2={mismatch} RS3=TT RS5=AG", Texts(Run("MarkDifferences", true)));
    }

    [Fact]
    public void FiltersByKeyListAndByOverlappingSpans()
    {
        var kit = Kit("RS1 1 100 AG", "RS2 1 200 CC", "RS3 1 201 TT", "RS4 2 150 GG", "RS5 25 150 AA");
        Assert.Equal("RS2=CC RS4=GG", Texts(new FileComparer2().FilterByKeys(kit, true, new Dictionary<string, int> { ["RS2"] = 0, ["RS4"] = 9, ["RS9"] = 0 })));
        var spans = new List<Segment>
        {
            new Segment { Chromosome = Column.Slot01, Start = 100, End = 200 },
            new Segment { Chromosome = Column.Slot01, Start = 150, End = 250 },
            new Segment { Chromosome = Column.Slot25, Start = 0, End = 999 }
        };
        Assert.Equal("RS1=AG RS2=CC RS3=TT", Texts(new FileComparer2().FilterByRules(kit, true, spans)));
    }

    [Fact]
    public void ListDifferencesPutSharedItemsFirst()
    {
        Assert.Equal(new[] { 2, 1, 3 }, FileComparer2.SymmetricDifference(new List<int> { 1, 1, 2 }, new List<int> { 2, 3 }));
        var pairs = FileComparer2.DictionaryDifference(new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 }, new Dictionary<string, int> { ["b"] = 9, ["c"] = 3 });
        Assert.Equal("b2 a1 c3", string.Join(" ", pairs.Select(p => p.Key + p.Value)));
    }

    [Theory]
    [InlineData(" rs1 ", "1", "5", "rs1", false)]
    [InlineData(" ", "1", "5", "1+5", true)]
    [InlineData(null, "1", " ", "", false)]
    public void IdListLineIsTheSymbolElseNameAndPosition(string symbol, string name, string input, string expected, bool combined)
    {
        var args = new object[] { R(symbol, name, input), false };
        Assert.Equal(expected.Replace("+", StringTable.GetString78()), typeof(FileComparer2).GetMethod("FormatLine", Any).Invoke(null, args));
        Assert.Equal(combined, args[1]);
    }

    [Fact]
    public void PhasedSplitDoublesEachAllele()
    {
        var (first, second) = ((RecordSet, RecordSet))Call(new FileComparer2(), "SplitRecords", Kit("RS1 1 100 AG", "RS2 X 5 T"));
        Assert.Equal("RS1=AA RS2=TT", Texts(first));
        Assert.Equal("RS1=GG RS2=", Texts(second));
        Assert.Equal("X 5 RS2", string.Join(" ", second.Entries["RS2"].Chromosome, second.Entries["RS2"].Position, second.Entries["RS2"].Rsid));
    }

    [Fact]
    public void RecombinesTwoHalvesByKeyInTheFirstFilesOrder()
    {
        var first = Write("a.txt", "rs1 1 100 A", "rs2  1\t200 Gx", "rs3 2 5 C", "rs1 1 100 T", "too short");
        var second = Write("b.txt", "rs2 1 200 T", "rs1 1 100 G", "rs9 1 1 A");
        var output = Path.Combine(dir, "sub", "out.txt");
        var tally = new Exporter().Export(first, second, output);
        Assert.Equal((4, 3, 2, 1), (tally.FirstRowCount(), tally.SecondRowCount(), tally.MatchedCount(), tally.UnmatchedCount()));
        Assert.Equal(new[] { StringTable.PR(), "rs1\t1\t100\tTG", "rs2\t1\t200\tGT" }, File.ReadAllLines(output));
        Assert.Throws<FileNotFoundException>(() => new Exporter().Export(first, Path.Combine(dir, "none"), output));
        Assert.Throws<ArgumentException>(() => new Exporter().Export(first, second, " "));
    }

    // ApplyUpdates loads the base kit into these fields, then marks each row of the new kit.
    [Fact]
    public void UpdateFillsBaseCallsFromTheNewKitAndWritesEveryBaseRecord()
    {
        var output = Path.Combine(dir, "out.txt");
        var merger = new RecordMerger();
        var kit = new[] { R("rs1", "1", "100", "AA"), R("rs2", "1", "200", "CC"), R("rs3", "2", "5") };
        Set(merger, "baseRecordsByKey", kit.ToDictionary(r => r.Rsid.ToUpper(), StringComparer.OrdinalIgnoreCase));
        Set(merger, "baseRecords", kit.ToList());
        Set(merger, "matchedKeys", kit.ToDictionary(r => r.Rsid.ToUpper(), r => false, StringComparer.OrdinalIgnoreCase));
        Set(merger, "matchBySymbol", true);
        Set(merger, "writer", new RecordWriter(output, ImportFormat.TwentyThreeAndMe));
        Assert.Equal(new object[] { true, true, false }, new[] { R("RS1", "1", "100", "AG"), R("rs2", "1", "200", " "), R("rs9", "1", "1", "TT") }.Select(r => Call(merger, "MarkMatchedRow", r)));
        Call(merger, "CompleteUnmatchedRecords", true);
        merger.Dispose();
        Assert.Equal(new[] { "rs1\t1\t100\tAG", "rs2\t1\t200\t" + NameRules.NoCall, "rs3\t2\t5\t" + NameRules.NoCall }, File.ReadAllLines(output));

        var messages = new List<string>();
        merger = new RecordMerger();
        merger.AddProgressListener((done, total, text) => messages.Add(text));
        var error = Assert.Throws<FileNotFoundException>(() => merger.ImportRecords(Path.Combine(dir, "none"), output, true, ImportFormat.TwentyThreeAndMe));
        Assert.Equal(new[] { StringTable.OperationFailed() + error.Message }, messages);
    }

    // The column header line comes first: the comment mark is hidden, so lines before it would end
    // the header search.
    [Fact]
    public void VcfSamplesReadAsKits()
    {
        var vcf = Path.Combine(dir, "s.vcf.gz");
        using (var writer = new StreamWriter(new GZipStream(File.Create(vcf), CompressionMode.Compress)))
            writer.Write("#CHROM\tPOS\tID\tREF\tALT\tQUAL\tFILTER\tINFO\tFORMAT\tS1\tS2\n1\t100\trs1\ta\tG\t.\tPASS\t.\tGT\t0/1\t1|1\n" +
                "1\t200\trs2\tC\tT\t.\tPASS\t.\tDP:GT\t3:./.\t4:0/0\n1\t300\t.\tC\tT\t.\t.\t.\tGT\t1/1\t1/1\n1\t400\trs4\tCA\tT\t.\t.\t.\tGT\t1/1\t1/1\n");
        var reader = new VariantReader();
        Assert.Equal(new[] { "S1", "S2" }, reader.ReadSampleNames(vcf));
        var kits = reader.ReadVariants(vcf, null);
        Assert.Equal(new[] { "S1 RS1=AG", "S2 RS1=GG RS2=CC" }, kits.Select(k => k.Name + " " + Texts(k)));
        Assert.Equal((StringTable.GetString304() + "S2", RawDataFormat.Vcf), (kits[1].Header, kits[1].Format));
        Assert.Equal("1 100 rs1", string.Join(" ", kits[0].Entries["RS1"].Chromosome, kits[0].Entries["RS1"].Position, kits[0].Entries["RS1"].Rsid));
        var one = reader.ReadVariants(vcf, new Dictionary<string, string> { ["RS2"] = "" }, "s2").Single();
        Assert.Equal("s2 RS2=CC", one.Name + " " + Texts(one));
        Assert.Equal("S1 RS1=AG", string.Join(" ", reader.ReadVariantMap(vcf, new[] { "s1" }).Select(s => s.Key + " " + string.Join(" ", s.Value.Select(e => e.Key + "=" + e.Value.Genotype)))));
    }

    // ConvertFile can't run here: its three output names end in hidden suffixes. This drives the
    // step that turns a sample field (and the index of its genotype key) into a 2-bit PLINK code.
    [Theory]
    [InlineData("0/0", -1, false, 0)]
    [InlineData("0/0", -1, true, 3)]
    [InlineData("1|1", -1, false, 3)]
    [InlineData("1/0", -1, false, 2)]
    [InlineData("0/2", -1, false, 1)]
    [InlineData("./1", -1, false, 1)]
    [InlineData("1", -1, false, 3)]
    [InlineData("9:0/1", 1, false, 2)]
    [InlineData("0/1", 1, false, 1)]
    public void VcfGenotypesBecomePlinkCodes(string field, int index, bool swapped, byte code) =>
        Assert.Equal(code, Call(typeof(StrandAligner), "EncodeGenotype", Call(typeof(StrandAligner), "ParseGenotypeField", field, index), swapped));
}
