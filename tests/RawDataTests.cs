using Analysis;
using App.Strings;
using Genealogy;
using Xunit;
using Record = Analysis.Record;

// Texts that the string table hides (separators, marks, chromosome names) are taken from the
// table's own accessors, so these tests assert what the code computes whatever the table holds.
public class RawDataTests
{
    static string TempFile(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return path;
    }

    static Record R(string symbol, string name, string input, string text) => new Record { Rsid = symbol, Chromosome = name, Position = input, Genotype = text };

    static List<string> Lines(string path) => CompressionUtils.ReadLinesFromFile(path).ToList();

    static string Q(string field) => StringTable.GetString217() + field + StringTable.GetString217();

    [Fact]
    public void ReadKitThroughLineReaderLineParserAndLoader()
    {
        string path = TempFile(
            string.Join(",", "rs1", Q("1"), Q("100"), Q("ag")),
            "rs2,2,200,CC",
            "RS1,1,150,GG",
            "rs3,9",
            "rs4,3,300,A");
        using (LineReader reader = new LineReader(path, RawDataFormat.Ftdna20))
        {
            // The short line is dropped; LineReader keeps repeats and upper-cases genotypes.
            Assert.Equal(new[] { "rs1:AG", "rs2:CC", "RS1:GG", "rs4:A" }, reader.ReadEntries().Select(r => r.Rsid + ":" + r.Genotype));
        }
        RecordSet kit = new Loader().Load(path, RawDataFormat.Ftdna20, true, null);
        Assert.Equal(new[] { "RS1", "RS2", "RS4" }, kit.Entries.Keys);
        Assert.Equal("ag", kit.Entries["RS1"].Genotype);
        Assert.Equal(RawDataFormat.Ftdna20, kit.Format);
        // By position the keys are built as RecordMerger's BuildKey builds them.
        RecordSet byPosition = new Loader().Load(path, RawDataFormat.Ftdna20, false, null);
        Assert.Contains(("1" + StringTable.GetString352() + "150").ToUpper(), byPosition.Entries.Keys);
        Assert.Equal(4, byPosition.Entries.Count);
        Assert.Equal(new[] { "RS2" }, new Loader().Load(path, RawDataFormat.Ftdna20, true, new Dictionary<string, string> { { "RS2", "" } }).Entries.Keys);
    }

    [Theory]
    [InlineData("a,b", false, null)]
    [InlineData("a,b,c", true, "")]
    [InlineData("a,b,c,GT,x", true, "GT")]
    public void FtdnaFieldsNeedThreeColumns(string line, bool ok, string genotype)
    {
        Assert.Equal(ok, LineFilter.TryParseFields(line, out string rsid, out _, out _, out string text));
        Assert.Equal("a", rsid);
        if (ok)
        {
            Assert.Equal(genotype, text);
        }
    }

    [Fact]
    public void RecordNeedsLookupOnlyWithPlaceholders()
    {
        Assert.True(LineFilter.IsComplete(R("rs1", "1", "5", "AA")));
        Assert.False(LineFilter.IsComplete(R("rs1", StringTable.GetString289(), "5", "AA")));
        Assert.False(LineFilter.IsComplete(R("rs1", "1", StringTable.GetString41(), "AA")));
    }

    [Fact]
    public void RecordWriterLayouts()
    {
        string tsv = Path.GetTempFileName();
        using (RecordWriter writer = new RecordWriter(tsv, ImportFormat.TwentyThreeAndMe, true, true, false))
        {
            writer.WriteHeader();
            foreach (Record record in new[] { R("rs1", "1", "100", "A0"), R("rs2", "3", "5", "G"), R("rs3", StringTable.GetString287(), "7", "CT"), R("rs5", "1", "10", "") })
            {
                writer.Write(record);
            }
        }
        // Empty genotypes are no-calls and dropped; one allele is doubled except on a haploid
        // chromosome, where two are cut to one.
        Assert.Equal(new[] { StringTable.GetTwentyThreeAndMeHeader(), "rs1\t1\t100\tA-", "rs2\t3\t5\tGG", "rs3\t" + NameRules.NormalizeChromosome(StringTable.GetString287()) + "\t7\tC" }, Lines(tsv));

        string ancestry = Path.GetTempFileName();
        string csv = Path.GetTempFileName();
        using (RecordWriter a = new RecordWriter(ancestry, ImportFormat.Ancestry, false))
        using (RecordWriter c = new RecordWriter(csv, ImportFormat.Ftdna, false))
        {
            a.Write(R("rs1", StringTable.GetString285(), "100", "A-"));
            a.Write(R("rs2", "2", "5", "G"));
            c.Write(R("rs1", "1", "100", "A0"));
        }
        Assert.Equal(new[] { "rs1\t" + StringTable.GetString286() + "\t100\tA\t0", "rs2\t2\t5\tG\t" }, Lines(ancestry));
        Assert.Equal(new[] { "rs1,1,100,A-" }, Lines(csv));
    }

    [Fact]
    public void ReportWriterWritesPreambleHeaderAndNormalizedEntries()
    {
        string path = Path.GetTempFileName();
        ReportWriter writer = new ReportWriter();
        writer.Open(path, RawDataFormat.TwentyThreeAndMe, true, "pre\r\n\n");
        Record entry = R("rs1", StringTable.GetString286(), "100", "");
        writer.WriteEntry(entry);
        writer.Close();
        // The record itself is changed: its name normalized, its empty genotype filled.
        Assert.Equal(StringTable.GetString285(), entry.Chromosome);
        Assert.Equal(NameRules.NoCall, entry.Genotype);
        string sep = StringTable.GetString38();
        Assert.Equal(new[] { "pre", StringTable.GetTwentyThreeAndMeHeader(), "rs1" + sep + entry.Chromosome + sep + "100" + sep + entry.Genotype.Replace(StringTable.GetString41(), StringTable.GetString96()) }, Lines(path));
    }

    static RecordSet Kit(RawDataFormat format, params Record[] records)
    {
        RecordSet kit = new RecordSet { Format = format, Header = "preamble\n" };
        foreach (Record record in records)
        {
            kit.Entries.Add(record.Rsid.ToUpper(), record);
        }
        return kit;
    }

    [Fact]
    public void ExportWriterSortsAndDropsNoCalls()
    {
        string path = Path.GetTempFileName();
        ExportWriter.WriteRecords(Kit(RawDataFormat.TwentyThreeAndMe, R("rs1", "2", "5", "AG"), R("rs2", "Q", "1", "C"), R("rs3", "1", "20", "TT"), R("rs4", "1", "3", ""), R("rs5", "1", "9", "GG")), path, false, true, false);
        // By chromosome rank (an unknown name ranks 0) and position; the no-call is dropped and
        // one allele is doubled.
        string sep = StringTable.GetString38();
        Assert.Equal(new[] { "preamble", "rs2" + sep + "Q" + sep + "1" + sep + "CC", "rs5" + sep + "1" + sep + "9" + sep + "GG", "rs3" + sep + "1" + sep + "20" + sep + "TT", "rs1" + sep + "2" + sep + "5" + sep + "AG" }, Lines(path));
        ExportWriter.WriteRecords(Kit(RawDataFormat.DiyDodecad, R("rs9", "1", "1", "AA"), R("rs10", "1", "2", "AA")), path, true);
        Assert.Equal(new[] { "preamble", "rs10", "rs9" }, Lines(path).Select(l => l.Split(sep[0])[0]));
    }

    [Fact]
    public void MergeFillsTargetCallsFromSource()
    {
        string path = Path.GetTempFileName();
        RecordSet source = Kit(RawDataFormat.TwentyThreeAndMe, R("rs1", "1", "1", "AG"), R("rs2", "1", "2", ""));
        RecordSet target = new RecordSet { Format = RawDataFormat.TwentyThreeAndMe };
        target.Entries.Add("a", R("rs1", "1", "1", ""));
        target.Entries.Add("b", R("rs2", "1", "2", "CC"));
        target.Entries.Add("c", R("rs3", "1", "3", "TT"));
        target.Entries.Add("d", R("RS3", "1", "4", "GG"));
        ExportWriter.MergeByName(source, target, path, false);
        Assert.Equal(new[] { "AG", NameRules.NoCall, "TT", "GG" }, target.Entries.Values.Select(r => r.Genotype));
        Assert.Equal(4, Lines(path).Count);
        // MergeAndWrite also re-keys the target by symbol, keeping the first of each.
        target.Entries["a"].Genotype = "";
        ExportWriter.MergeAndWrite(source, target, path, false);
        Assert.Equal(new[] { "RS1", "RS2", "RS3" }, target.Entries.Keys);
        Assert.Equal("AG", target.Entries["RS1"].Genotype);
        Assert.Equal("TT", target.Entries["RS3"].Genotype);
        // By position the source is keyed by name, separator and position.
        RecordSet byPosition = new RecordSet();
        byPosition.Entries.Add("1" + StringTable.GetString352() + "3", R("x", "1", "3", "CA"));
        ExportWriter.MergeAndWrite(byPosition, target, path, false, false);
        Assert.Equal("CA", target.Entries["RS3"].Genotype);
    }

    [Theory]
    [InlineData("AA", 130, true, false)]
    [InlineData("AG", 0, false, true)]
    [InlineData("A", 65, false, true)]
    [InlineData("ATG", 149, false, true)]
    public void RecordTextSetsCodeAndFlags(string text, int code, bool combined, bool simple)
    {
        Record record = R("rs1", "7", "12x", text);
        Assert.Equal(code, record.GenotypeCode);
        Assert.Equal(combined, record.IsHomozygous);
        Assert.Equal(simple, record.IsNotHomozygous);
        Assert.False(record.IsNoCall);
        Assert.True(record.IsCalled);
        Assert.Equal(0, record.PositionNumber);
        Assert.Equal(Column.Slot07, record.Column);
        Assert.Equal(text.Substring(0, 1), record.FirstAllele);
    }

    [Fact]
    public void NoCallTextIsSpecialAndClearsFlags()
    {
        Record record = R("rs1", "x", "42", "AA");
        record.Genotype = NameRules.NoCall;
        Assert.True(record.IsNoCall);
        Assert.False(record.IsHomozygous);
        record.Genotype = "";
        Assert.Equal(int.MinValue, record.GenotypeCode);
        Assert.False(record.IsCalled);
        // IsCalled is computed once and kept.
        record.Genotype = "AG";
        Assert.False(record.IsCalled);
        Assert.Equal(42, record.PositionNumber);
        Assert.Equal((Column)0, record.Column);
        Assert.Equal("G", record.SecondAllele);
    }

    [Fact]
    public void KeyTokenComparerMatchesSymbolsIgnoringCase()
    {
        RsidComparer comparer = new RsidComparer();
        Assert.True(comparer.Equals(R("RS1", "1", "1", "AA"), R("rs1", "2", "2", "GG")));
        Assert.Equal(comparer.GetHashCode(R("RS1", "1", "1", "AA")), comparer.GetHashCode(R("rs1", "1", "1", "AA")));
        Assert.True(comparer.Equals(new Record(), new Record()));
        Assert.False(comparer.Equals(R("rs1", "1", "1", "AA"), null));
        Assert.Equal(2, new[] { R("rs1", "", "", ""), R("RS1", "", "", ""), R("rs2", "", "", "") }.Distinct(comparer).Count());
    }

    [Theory]
    [InlineData("AG", "GA", true)]
    [InlineData("AG", "AG", true)]
    [InlineData("AG", "AA", false)]
    [InlineData("A", "AA", false)]
    public void GenotypesAreTheSameInEitherOrder(string first, string second, bool same)
    {
        Assert.Equal(same, NameRules.IsSame(first, second));
    }

    [Fact]
    public void NameRulesForNoCallsAndChromosomes()
    {
        Assert.True(NameRules.IsNoCall(" "));
        Assert.True(NameRules.IsNoCall("A" + StringTable.GetString41()));
        Assert.True(NameRules.IsNoCall(NameRules.NoCall));
        Assert.False(NameRules.IsNoCall("AG"));
        Assert.Equal(StringTable.GetString287(), NameRules.NormalizeChromosome(StringTable.GetString288()));
        Assert.Equal(StringTable.GetString282(), NameRules.NormalizeChromosome(StringTable.GetString283()));
        Assert.Equal("7", NameRules.NormalizeChromosome("7"));
        Assert.Equal(Column.Slot22, NameRules.ToColumn("22"));
        Assert.Equal(Column.Slot25, NameRules.ToColumn(StringTable.GetString289()));
        Assert.Equal(RawDataFormat.Ftdna20, ColumnMap.ForFormat(ImportFormat.Ftdna));
        Assert.Equal(RawDataFormat.Geno20, ColumnMap.ForFormat(ImportFormat.Genographic20));
        Assert.Equal(RawDataFormat.Unknown, ColumnMap.ForFormat(ImportFormat.PLink));
    }

    [Fact]
    public void PositionCacheFindsRecordsIgnoringCase()
    {
        string path = TempFile("rs1\t1\t100\tAA", "RS1 2 200 CC", "rs2 3 300");
        RecordIndex index = new RecordIndex(path);
        // A later line with the same symbol replaces the earlier one; short lines are skipped.
        Assert.Equal("2", index.Find("rs1").Chromosome);
        Assert.Null(index.Find("rs2"));
        Assert.Null(new RecordIndex(path + ".missing").Find("rs1"));
    }

    [Fact]
    public void SequenceStatistics()
    {
        Sequence sequence = new Sequence(new IndexRecord("1 rs1 0 100 A G", 0), new[] { GenotypeCode.Item3, GenotypeCode.Item0, GenotypeCode.Item0, GenotypeCode.Item1 });
        Assert.Equal(1.0 / 3, sequence.MinorAlleleFrequency, 9);
        Assert.Equal(0.25, sequence.MissingRate, 9);
        Assert.Equal(new[] { "GG", "AA", "AA", "" }, Enumerable.Range(0, 4).Select(sequence.GenotypeString));
        Sequence folded = new Sequence(new IndexRecord("1 rs2 0 100 A 0", 0), new[] { GenotypeCode.Item3, GenotypeCode.Item3, GenotypeCode.Item2 });
        Assert.Equal(1 - 2.5 / 3, folded.MinorAlleleFrequency, 9);
        Assert.Equal(new[] { "AA", "A0" }, new[] { 0, 2 }.Select(folded.GenotypeString));
    }

    [Fact]
    public void SampleStatsTotals()
    {
        SampleStats stats = new SampleStats();
        stats.Samples(Enumerable.Range(1, 23).ToArray());
        stats.Opened(5);
        stats.Closed(3);
        Assert.Equal(253, stats.HeadTotal());
        Assert.Equal(23, stats.TailValue());
        Assert.Equal(8, stats.Activity());
        Assert.False(stats.IsLowFailureRate());
        stats.Failed(1);
        stats.Cancelled(19);
        Assert.True(stats.IsLowFailureRate());
        stats.Samples(new[] { 4, 5 });
        Assert.Equal(9, stats.HeadTotal());
        Assert.Throws<IndexOutOfRangeException>(() => stats.TailValue());
    }
}
