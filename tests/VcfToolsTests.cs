using System.Reflection;
using System.Text;
using Analysis;
using App.Utilities;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class VcfToolsTests : IDisposable
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vcf-" + Guid.NewGuid())).FullName;

    public void Dispose() => Directory.Delete(dir, true);

    static object Call(Type type, object target, string name, params object[] args) => type.GetMethod(name, Any).Invoke(target, args);

    string Write(string name, params string[] lines)
    {
        var path = Path.Combine(dir, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    string Zip(string name, params string[] entries)
    {
        var path = Path.Combine(dir, name);
        using (var zip = new ZipOutputStream(File.Create(path)))
            foreach (var entry in entries)
            {
                zip.PutNextEntry(new ZipEntry(entry));
                zip.Write(Encoding.UTF8.GetBytes(entry), 0, entry.EndsWith("/") ? 0 : entry.Length);
            }
        return path;
    }

    // Run finds the header lines through hidden texts, so it can't find the column header here:
    // this drives the header and row steps that Run hands each line to.
    [Fact]
    public void ColumnProjectorDropsExcludedSampleColumns()
    {
        var input = Write("in.vcf");
        var progress = new List<int>();
        using (var projector = new ColumnProjector(input, Path.Combine(dir, "out.vcf"), new[] { "b", "B", "Z" }))
        {
            projector.AddProgressHandler((percent, max, message) => progress.Add(percent));
            typeof(ColumnProjector).GetField("writer", Any).SetValue(projector, new StreamWriter(Path.Combine(dir, "out.vcf")));
            Call(typeof(ColumnProjector), projector, "ProcessColumnHeader", "#CHROM\tPOS\tID\tREF\tALT\tQUAL\tFILTER\tINFO\tFORMAT\tA\t \tB\t C");
            var buffer = new StringBuilder();
            foreach (var row in new[] { "1\t5\trs1\tA\tG\t.\tPASS\t.\tGT\t0/0\t./.\t1/1\t0|1", "1\t6\trs2\tA\tG\t.\tPASS\t.\tGT\t0/1", "1\t7\trs3" })
                Call(typeof(ColumnProjector), projector, "ProcessDataLine", row, buffer);
            Assert.Equal(new[] { "A", "C" }, projector.GetKeptColumns());
            Assert.Equal((4, 2, 2), projector.GetCounts());
        }
        Assert.Equal(new[] { 5 }, progress);
        Assert.Equal(new[] { "#CHROM\tPOS\tID\tREF\tALT\tQUAL\tFILTER\tINFO\tFORMAT\tA\tC", "1\t5\trs1\tA\tG\t.\tPASS\t.\tGT\t0/0\t0|1", "1\t6\trs2\tA\tG\t.\tPASS\t.\tGT\t0/1" },
            File.ReadAllLines(Path.Combine(dir, "out.vcf")));
        Assert.Throws<FileNotFoundException>(() => new ColumnProjector(Path.Combine(dir, "none"), "out", new string[0]));
        Assert.Throws<ArgumentNullException>(() => new ColumnProjector(input, "out", null));
    }

    // Merge names its temp folder with a hidden format text, so it stops there: this drives the
    // sort it hands each chromosome's file to.
    [Fact]
    public void TsvMergerSortsAChromosomeByPosition()
    {
        var file = Write("1", "1\t300\tc", "1\tx\tbad", "1\t20", "1\t100\tb");
        var output = Path.Combine(dir, "sorted.vcf");
        using (var writer = new StreamWriter(output))
            Call(typeof(TsvMerger), null, "WriteSortedChromosome", file, writer);
        Assert.Equal(new[] { "1\t20", "1\t100\tb", "1\t300\tc", "1\tx\tbad" }, File.ReadAllLines(output));
        Assert.Equal(new[] { output }, Directory.GetFiles(dir));
    }

    [Fact]
    public void TsvMergerKeepsTheLinesOfAnEvictedChromosome()
    {
        var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var cache = (IDisposable)Activator.CreateInstance(typeof(TsvMerger).GetNestedType("WriterCache", Any), Any, null, new object[] { dir, files, 0 }, null);
        // At most 8 writers stay open: the ninth chromosome closes the first one's writer.
        var order = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "1" };
        for (int i = 0; i < order.Length; i++)
            ((StreamWriter)Call(cache.GetType(), cache, "GetWriter", order[i])).WriteLine(order[i] + " " + i);
        cache.Dispose();
        Assert.Equal(new[] { "1 0", "1 9" }, File.ReadAllLines(files["1"]));
        Assert.Equal(new[] { "9 8" }, File.ReadAllLines(files["9"]));
    }

    [Fact]
    public void GzipIsDetectedMeasuredAndReadAsText()
    {
        const string text = "rs1\t1\t5\tAA\nrs2\t1\t9\tCT\n";
        var gz = Path.Combine(dir, "kit.txt.gz");
        using (var stream = new GZipOutputStream(File.Create(gz)))
            stream.Write(Encoding.UTF8.GetBytes(text), 0, text.Length);
        Assert.True(CompressionUtils.IsGzipFile(gz));
        Assert.False(CompressionUtils.IsZipFile(gz));
        Assert.Equal(text.TrimEnd().Split('\n'), CompressionUtils.ReadLinesFromFile(gz));
        Assert.Equal(text.Length, CompressionUtils.GetGzipSize(gz));
        Assert.Equal(text.Length, CompressionUtils.GetUncompressedLength(gz));
        string temp;
        using (var copy = CompressionUtils.ResolveToTempCopy(gz))
            Assert.Equal(text, File.ReadAllText(temp = copy.GetPath()));
        Assert.False(File.Exists(temp));
        Assert.Equal(Path.Combine(dir, "kit.txt"), CompressionUtils.DecompressGzipFile(gz));
        Assert.Equal(text, File.ReadAllText(Path.Combine(dir, "kit.txt")));
        Assert.False(CompressionUtils.ExtractZipArchive(gz, dir));
    }

    // Picking a zip's text entry hinges on hidden extensions; the first-file extraction does not.
    [Fact]
    public void ZipFirstFileIsExtracted()
    {
        var zip = Zip("kit.zip", "folder/", "folder/a.csv", "b.csv");
        Assert.True(CompressionUtils.IsZipFile(zip));
        Assert.False(CompressionUtils.IsGzipFile(zip));
        var temp = CompressionUtils.ExtractZipToTemp(zip);
        Assert.Equal("folder/a.csv", File.ReadAllText(temp));
        File.Delete(temp);
        Assert.True(CompressionUtils.ExtractZipArchive(zip, Path.Combine(dir, "out")));
        Assert.Equal("b.csv", File.ReadAllText(Path.Combine(dir, "out", "b.csv")));
        Assert.Throws<InvalidDataException>(() => CompressionUtils.ExtractZipToTemp(Zip("empty.zip", "folder/")));
    }

    // The .gz and .zip output suffixes are hidden texts, so every path is written as plain text.
    [Fact]
    public void PlainTextIsWrittenAndReadAsItIs()
    {
        var path = Path.Combine(dir, "new", "kit.txt");
        using (var writer = CompressionUtils.CreateTextWriter(path))
            writer.Write("a\nb");
        Assert.Equal(new[] { "a", "b" }, CompressionUtils.ReadLinesFromFile(path));
        using (var copy = CompressionUtils.ResolveToTempCopy(path))
            Assert.Equal(path, copy.GetPath());
        Assert.True(File.Exists(path));
        Assert.Equal(-1, CompressionUtils.GetGzipSize(path));
        Assert.Throws<FileNotFoundException>(() => CompressionUtils.OpenTextReader(Path.Combine(dir, "none")));
        // A stream that cannot seek (here a gzip being inflated) is read from its first byte.
        var gzipped = new MemoryStream();
        using (var gzip = new GZipOutputStream(gzipped))
            gzip.Write(Encoding.UTF8.GetBytes("rs1\nrs2"), 0, 7);
        Assert.Equal(new[] { "rs1", "rs2" }, CompressionUtils.ReadLinesFromStream(new GZipInputStream(new MemoryStream(gzipped.ToArray()))));
    }

    [Theory]
    [InlineData("1f8b0800000000000000", true, false)]
    [InlineData("1f8b081f000000000400", true, false)]
    [InlineData("1f8b0700000000000000", false, false)]
    [InlineData("1f8b0821000000000000", false, false)]
    [InlineData("1f8b0800000000000100", false, false)]
    [InlineData("1f8b08000000000000", false, false)]
    [InlineData("504b0304", false, true)]
    [InlineData("504b0506", false, true)]
    [InlineData("504b0102", false, false)]
    [InlineData("504b03", false, false)]
    public void ArchiveHeadersAreTold(string hex, bool gzip, bool zip)
    {
        var stream = new MemoryStream(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray());
        Assert.Equal(gzip, CompressionUtils.IsGzipStream(stream));
        Assert.Equal(zip, CompressionUtils.HasZipHeader(stream));
        Assert.Equal(0, stream.Position);
    }
}
