using System.Reflection;
using App.Strings;
using Genealogy;
using Xunit;

// The PLINK readers add hidden suffixes to a base path, blank here, so they find none of their
// three files apart; the .bim and .fam indexes are read here from files the tests write.
public class IndexTests
{
    static string Write(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return path;
    }

    static string Fam(string family, string id, string father, string mother) => string.Join(" ", family, id, father, mother, "1", "-9");

    [Fact]
    public void FamiliesFromTheFam()
    {
        string none = StringTable.GetString41();
        var index = new global::Index.SampleIndex(Write(
            Fam("F1", "kid1", "dad", "mom"), Fam("F1", "dad", none, none), Fam("F2", "x", "p", "q"), Fam("F1", "mom", none, none),
            "F1  kid2\t\tdad mom 1 -9", Fam("F3", "a", "b", none), Fam("F3", "b", none, none), Fam("F3", "c", "d", none)));
        Assert.Equal(8, index.Count);
        // Runs of blanks separate fields as one blank does.
        Assert.Equal("kid2", index.Samples[4].IndividualId);
        Assert.Equal(new[] { "F1", "F2", "F3" }, index.Families.Select(family => family.FamilyId));
        var f1 = index.Families[0];
        Assert.False(f1.IsAmbiguous);
        Assert.Equal("dad", f1.FirstParent.IndividualId);
        Assert.Equal("mom", f1.SecondParent.IndividualId);
        Assert.Equal(new[] { "kid1", "kid2" }, f1.Others.Select(sample => sample.IndividualId));
        // F2's parents are not members; F3 names two fathers and no mother.
        Assert.True(index.Families[1].IsAmbiguous);
        Assert.True(index.Families[2].IsAmbiguous);
        Assert.Null(index.Families[2].FirstParent);
    }

    [Fact]
    public void NameIndexFindsSnpsByLowercaseKey()
    {
        var index = new global::Index.NameIndex(Write("2 rs3 0 500 G A", "1 RS10 0 1000 A G", "1 rs2 0 2000 C 0"));
        // Sorted by key for the binary search; Offset keeps the line in the file.
        Assert.Equal(new[] { "rs10", "rs2", "rs3" }, index.Records.Select(record => record.Key));
        Assert.Equal(2, index.IndexOf("rs3"));
        Assert.Equal(0, index.Records[2].Offset);
        Assert.Null(index.IndexOf("RS3"));
        Assert.Null(index.IndexOf("rs4"));
        var rs10 = index.Find("rs10");
        Assert.Equal(new object[] { (byte)1, 1000, 'A', 'G', 1, true }, new object[] { rs10.Chromosome, rs10.Start, rs10.ReferenceChar, rs10.AlternateChar, rs10.Offset, rs10.IsValid });
        Assert.Null(index.Find("rs4").Key);
        Assert.Throws<ArgumentException>(() => new global::Index.NameIndex(Write("1 rs1 0 1 A G", "1 RS1 0 2 A G")));
    }

    [Theory]
    [InlineData("1 rs1 0 100 AT G", typeof(ArgumentException))]
    [InlineData("1 rs1 0 100 A", typeof(Exception))]
    [InlineData("1 rs1 0 100 A G x", typeof(Exception))]
    [InlineData("X rs1 0 100 A G", typeof(FormatException))]
    public void BadBimLinesThrow(string line, Type error)
    {
        Assert.IsType(error, Xunit.Record.Exception(() => new IndexRecord(line, 0)));
    }

    // VariantIndex gets its records through the reader, which finds no files here; its key is
    // driven directly.
    [Fact]
    public void VariantIndexKeysTellPositionsApart()
    {
        var key = typeof(VariantIndex).GetMethod("CombineKey", BindingFlags.NonPublic | BindingFlags.Static);
        object Key(int chromosome, int start) => key.Invoke(null, new object[] { chromosome, start });
        Assert.NotEqual(Key(1, 1000), Key(1, 1001));
        Assert.NotEqual(Key(1, 2), Key(2, 1));
    }

    [Fact]
    public void ReadersNeedTheirFiles()
    {
        string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Assert.Throws<FileNotFoundException>(() => new global::Index.BinaryGenotypeReader(missing));
        Assert.Throws<FileNotFoundException>(() => new global::Index.PackedSequenceReader(missing));
    }
}
