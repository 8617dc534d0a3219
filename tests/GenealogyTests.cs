using System.Reflection;
using App.Strings;
using Definitions;
using Genealogy;
using Xunit;

// The texts are blank here, so each expectation is built from the same StringTable accessors the
// code writes with.
public class GenealogyTests
{
    static string T => StringTable.GetString38();
    static string Dot => StringTable.GetString34();

    class Writer : ModelWriter
    {
        public Writer(VcfHeader map, ModelWriterOptions flag = ModelWriterOptions.None) : base(flag) { currentModel = map; }
        public string Format(VcfRecord row) => FormatRecord(row);
    }

    static VcfHeader Map(params VcfHeaderLine[] lines) => new VcfHeader(lines, new[] { "s1", "s2" });

    static Allele A(string bases) => new Allele(bases);

    static VcfRecord Row() => new VcfRecord { Chromosome = "1", Position = 100, Id = "rs1", Alleles = { A("A"), A("G"), A("T") } };

    static readonly VcfHeaderLine Gt = new Definitions.FormatDefinition(StringTable.GetString62(), 1, FieldType.Item2, "");

    [Fact]
    public void WritesARecordWithGenotypesAsAlleleIndices()
    {
        var row = Row();
        row.Samples.Add(new SampleCall { Name = "s2", Alleles = { A("G"), A("T") }, IsPhased = true });
        // s1 is not in the row: it gets a missing call of the row's ploidy.
        string expected = string.Join(T, "1", "100", "rs1", "A", "G" + StringTable.GetString49() + "T", Dot, Dot, Dot,
            StringTable.GetString62(), Dot + StringTable.GetString117() + Dot, "1" + StringTable.GetString118() + "2") + StringTable.GetString263();
        Assert.Equal(expected, new Writer(Map(Gt)).Format(row));
        // Under a header without samples the row ends at its INFO column.
        Assert.Equal(string.Join(T, "1", "100", "rs1", "A", "G" + StringTable.GetString49() + "T", Dot, Dot, Dot) + StringTable.GetString263(),
            new Writer(new VcfHeader(new[] { Gt })).Format(Row()));
    }

    [Fact]
    public void AnnotationsAndFiltersAreSortedAndCheckedAgainstTheHeader()
    {
        var row = Row();
        row.Info["DB"] = true;
        row.Info["NS"] = false;
        row.Info["AF"] = "0.5";
        row.Filters = new List<string> { "q2", "q1" };
        var map = Map(new Definitions.InfoDefinition("DB", 0, FieldType.Item4, ""), new Definitions.InfoDefinition("AF", FieldCountKind.a, FieldType.Item1, ""),
            new Definitions.InfoDefinition("NS", 1, FieldType.Item0, ""), new VcfHeaderLine(StringTable.GetString210(), "", "q1"), new VcfHeaderLine(StringTable.GetString210(), "", "q2"), Gt);
        string line = new Writer(map).Format(row);
        // A false flag is dropped, a declared Flag of count 0 is written alone.
        string info = StringTable.GetString45() + "AF" + StringTable.GetString24() + "0.5" + StringTable.GetString121() + "DB";
        Assert.Contains("q1" + StringTable.GetString121() + "q2" + T + info, line);

        row.Info["XX"] = "1";
        Assert.Throws<Exception>(() => new Writer(map).Format(row));
        Assert.Contains("XX", new Writer(map, ModelWriterOptions.Secondary).Format(row));
        row.Info.Remove("XX");
        row.Filters.Add("q3");
        Assert.Throws<Exception>(() => new Writer(map).Format(row));
        row.Filters.Clear();
        // An allele the row lacks cannot be written.
        row.Samples.Add(new SampleCall { Name = "s1", Alleles = { A("A"), A("C") } });
        Assert.Throws<Exception>(() => new Writer(map).Format(row));
    }

    [Theory]
    [InlineData(ModelWriterOptions.None)]
    [InlineData(ModelWriterOptions.Primary)]
    public void WritesTheHeaderWithoutTheReservedLine(ModelWriterOptions flag)
    {
        var writer = new Writer(null, flag);
        var stream = new MemoryStream();
        var output = new StreamWriter(stream);
        typeof(ModelWriter).GetField("output", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(writer, output);
        var map = Map(new VcfHeaderLine(FormatVersion.Current.Key, "v"), new VcfHeaderLine("source", "me"));
        typeof(ModelWriter).GetMethod("WriteHeader", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(writer, new object[] { map });
        output.Flush();
        string eol = StringTable.GetString263();
        // Compact output rebuilds the header without samples.
        string samples = flag == ModelWriterOptions.Primary ? "" : T + StringTable.GetString14() + T + "s1" + T + "s2";
        string expected = ModelWriter.Header + eol + StringTable.GetString4() + "source" + StringTable.GetString24() + "me" + eol
            + StringTable.GetString7() + string.Join(T, VcfHeader.ColumnNames) + samples + eol;
        Assert.Equal(expected, System.Text.Encoding.UTF8.GetString(stream.ToArray()));
        Assert.Same(map, writer.currentModel);
    }

    [Fact]
    public void StandardHeaderLinesRegistry()
    {
        // The blank texts make standard IDs coincide, so the registry's first use fails on the
        // duplicate; its store is driven directly below.
        Assert.IsType<VcfException>(Assert.Throws<TypeInitializationException>(() => CacheRegistry.GetFormatDefinition("GT")).InnerException);

        var type = typeof(CacheRegistry).GetNestedType("EntryStore`1", BindingFlags.NonPublic).MakeGenericType(typeof(Definitions.FormatDefinition));
        object store = Activator.CreateInstance(type);
        object Call(string name, params object[] args)
        {
            try { return type.GetMethod(name).Invoke(store, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
        var ad = new Definitions.FormatDefinition("AD", FieldCountKind.b, FieldType.Item0, "");
        var dp = new Definitions.FormatDefinition("DP", 1, FieldType.Item0, "");
        Call("AddEntry", ad);
        Call("AddEntry", dp);
        Assert.Throws<VcfException>(() => Call("AddEntry", new Definitions.FormatDefinition("DP", 2, FieldType.Item0, "")));
        Assert.Same(dp, Call("FindEntry", "DP", true));
        Assert.Null(Call("FindEntry", "XX", false));
        Assert.Throws<VcfException>(() => Call("FindEntry", "XX", true));

        // A line that differs from the stored one in kind, type or fixed count is replaced by it.
        var same = new Definitions.FormatDefinition("DP", 1, FieldType.Item0, "other");
        Assert.Same(same, Call("ReplaceIfChanged", same));
        Assert.Same(dp, Call("ReplaceIfChanged", new Definitions.FormatDefinition("DP", 2, FieldType.Item0, "")));
        Assert.Same(dp, Call("ReplaceIfChanged", new Definitions.FormatDefinition("DP", 1, FieldType.Item1, "")));
        Assert.Same(ad, Call("ReplaceIfChanged", new Definitions.FormatDefinition("AD", 3, FieldType.Item0, "")));
        var unknown = new Definitions.FormatDefinition("ZZ", 1, FieldType.Item0, "");
        Assert.Same(unknown, Call("ReplaceIfChanged", unknown));

        ISet<VcfHeaderLine> set = new ItemSet<VcfHeaderLine>(false);
        Assert.Equal(new[] { "XX" }, (ISet<string>)Call("LoadEntries", set, new[] { "DP", "XX", "DP" }, false));
        Assert.Equal(new VcfHeaderLine[] { dp }, set);
    }

    [Fact]
    public void CountsOfAHeaderLineFollowTheRecord()
    {
        var row = Row();
        Assert.Equal(2, new Definitions.FormatDefinition("AD", FieldCountKind.a, FieldType.Item0, "").Count(row));
        Assert.Equal(3, new Definitions.FormatDefinition("AD", FieldCountKind.b, FieldType.Item0, "").Count(row));
        // 3 alleles at the default ploidy 2 give 6 genotypes, at ploidy 3 give 10.
        Assert.Equal(6, new Definitions.FormatDefinition("PL", FieldCountKind.B, FieldType.Item0, "").Count(row));
        row.Samples.Add(new SampleCall { Name = "s1", Alleles = { A("A"), A("A"), A("G") } });
        Assert.Equal(10, new Definitions.FormatDefinition("PL", FieldCountKind.B, FieldType.Item0, "").Count(row));
        Assert.Equal(4, new Definitions.FormatDefinition("XY", 4, FieldType.Item0, "").Count(row));
    }

    [Fact]
    public void GenotypeIntegerFields()
    {
        var call = new SampleCall { ReadDepth = 7, GenotypeQuality = 120, AlleleDepths = new[] { 3, 4 } };
        Assert.Equal(new[] { 7 }, new StrategyMap.ReadDepthStrategy().GetIndices(call));
        Assert.Equal(new[] { 99 }, new StrategyMap.GenotypeQualityStrategy().GetIndices(call));
        Assert.Same(call.AlleleDepths, new StrategyMap.AlleleDepthStrategy().GetIndices(call));
        Assert.Equal(0, new StrategyMap.LikelihoodStrategy().CountItems(call));
        call.ReadDepth = -1;
        Assert.Null(new StrategyMap.ReadDepthStrategy().GetIndices(call));
        Assert.Equal(0, new StrategyMap.ReadDepthStrategy().CountItems(call));
        Assert.Null(new StrategyMap().Find("XX"));
        Assert.Throws<KeyNotFoundException>(() => new StrategyMap().GetStrategy("XX"));
    }

    [Fact]
    public void FilterCacheSharesEqualNameSets()
    {
        var registry = new GroupRegistry(new NameResolver());
        Assert.Null(registry[StringTable.GetString34()]);
        Assert.False(registry.Contains("q10"));
        var group = registry["q10"];
        Assert.Same(group, registry["q10"]);
        Assert.True(registry.Contains("q10"));
        Assert.Equal(new[] { "q10" }, group.Names);
        Assert.Throws<Exception>(() => group.Members.Add("x"));
        string sep = StringTable.GetString121();
        var ba = registry["b" + sep + sep + "a"];
        Assert.Equal(new[] { "b", "a" }, ba.Names);
        Assert.Same(registry["a" + sep + "b"].Members, ba.Members);
    }

    [Fact]
    public void ItemSetKeepsInsertionOrder()
    {
        var set = new ItemSet<int>();
        set.AddRange(new[] { 3, 1, 3, 2 });
        Assert.False(set.Add(1));
        Assert.Equal(new[] { 3, 1, 2 }, set);
        set.ExceptWith(new[] { 1 });
        Assert.Equal(new[] { 3, 2 }, set);
        Assert.Throws<Exception>(() => set.RemoveRange(new[] { 2, 9 }));
        Assert.Equal(new[] { 3 }, set);
        Assert.Throws<NotSupportedException>(() => set.UnionWith(new[] { 4 }));
        Assert.Throws<Exception>(() => new ItemSet<int>(true).Add(1));
        var copy = new ItemSet<int>(new[] { 5, 4 });
        Assert.True(copy.Add(1));
        Assert.Equal(new[] { 5, 4, 1 }, copy);
        var readOnly = new ItemSet<int>(new[] { 5, 4 }, true);
        Assert.Throws<Exception>(() => readOnly.Add(1));
        readOnly.Clear();
        Assert.Equal(new[] { 5, 4 }, readOnly);
    }

    [Fact]
    public void DictionariesKeepOrderOrRefuseChanges()
    {
        var ordered = new InsertionOrderedDictionary<string, int> { { "b", 1 }, { "a", 2 }, { "c", 3 } };
        Assert.Equal(new[] { "b", "a", "c" }, ordered.Keys);
        Assert.Equal(new[] { 1, 2, 3 }, ordered.Values);
        Assert.Throws<ArgumentException>(() => ordered["a"] = 5);
        Assert.False(ordered.Remove(new KeyValuePair<string, int>("a", 5)));
        Assert.True(ordered.Remove(new KeyValuePair<string, int>("a", 2)));
        Assert.Equal(new[] { "b", "c" }, ordered.Select(pair => pair.Key));

        var map = new ReadOnlyMap<string, int>(ordered);
        Assert.Equal(3, map["c"]);
        Assert.Throws<Exception>(() => map.Add("d", 4));
        Assert.Throws<Exception>(() => map["b"] = 4);
        Assert.Throws<Exception>(() => map.Remove("b"));
        Assert.Throws<Exception>(() => map.Clear());
        Assert.Equal(2, map.Count);
    }

    [Theory]
    [InlineData("a,b,c", false, "a|b")]
    [InlineData("a,b,c", true, "a|b,c")]
    [InlineData(",a,,b", false, "a|")]
    [InlineData(",a", false, ",a")]
    [InlineData("a", false, "a")]
    [InlineData(",", false, "")]
    public void SplitFillsAtMostTheParts(string text, bool keepRest, string expected)
    {
        var parts = new string[2];
        int count = CollectionHelper.Split(text, parts, ',', keepRest);
        Assert.Equal(expected, string.Join("|", parts.Take(count)));
    }

    [Fact]
    public void CollectionHelpers()
    {
        var parts = new string[3];
        Assert.Equal(3, CollectionHelper.SplitOnWhitespace("a  b\tc d", parts));
        Assert.Equal(new[] { "a", "b", "c" }, parts);
        Assert.Equal(3, CollectionHelper.SplitOnWhitespace("a\t\tb", parts));
        Assert.Equal(new[] { "a", "", "b" }, parts);
        Assert.True(CollectionHelper.IsSorted(new[] { 1, 1, 2 }));
        Assert.False(CollectionHelper.IsSorted(new[] { 2, 1 }));
        var source = new List<int> { 3, 1, 2 };
        Assert.Equal(new[] { 1, 2, 3 }, CollectionHelper.Sorted(source));
        Assert.Equal(new[] { 3, 1, 2 }, source);
        var dict = new Dictionary<string, int> { { "k", 1 } };
        Assert.Equal(0, dict.GetValueOrNull("x"));
        Assert.Equal("bb", new[] { "a", "bb", "cc" }.MaxBy(s => s.Length));
        Assert.Throws<InvalidOperationException>(() => new string[0].MaxBy(s => s.Length));
    }
}
