using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Archiving;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

#pragma warning disable CS0618 // the blocking download calls are part of the API under test

public class ArchivingTests : IDisposable
{
    const string Kit = "rs1\t1\t100\tAA\nrs2\t1\t200\tAG\n";
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose() => Directory.Delete(dir, true);

    string At(string name) => Path.Combine(dir, name);

    static byte[] Gzip(string text)
    {
        var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionMode.Compress))
            gzip.Write(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));
        return output.ToArray();
    }

    static byte[] Zip(params string[] namesAndTexts)
    {
        var output = new MemoryStream();
        using (var zip = new ZipOutputStream(output))
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                zip.PutNextEntry(new ZipEntry(namesAndTexts[i]));
                var bytes = Encoding.UTF8.GetBytes(namesAndTexts[i + 1]);
                zip.Write(bytes, 0, bytes.Length);
            }
        return output.ToArray();
    }

    [Fact]
    public void GzipIsDetectedAndExtracted()
    {
        File.WriteAllBytes(At("kit.txt.gz"), Gzip(Kit));
        File.WriteAllText(At("plain.txt"), Kit);
        Assert.True(ArchiveHelper.IsGzipFile(At("kit.txt.gz")));
        Assert.False(ArchiveHelper.IsGzipFile(At("plain.txt")));
        Assert.False(ArchiveHelper.IsGzipFile(At("missing.gz")));
        Assert.False(ArchiveHelper.IsGzipStream(null));
        Assert.False(ArchiveHelper.IsGzipStream(new MemoryStream(Gzip(Kit), 0, 9))); // shorter than a header
        using (var stream = File.OpenRead(At("kit.txt.gz")))
        {
            Assert.True(ArchiveHelper.IsGzipStream(stream));
            Assert.Equal(0, stream.Position); // detection leaves the stream where it was
            Assert.Equal(Kit, new StreamReader(ArchiveHelper.GunzipStream(stream)).ReadToEnd());
        }
        Assert.Equal(Kit.Length, ArchiveHelper.GetUncompressedSize(At("kit.txt.gz")));
        Assert.Equal(-1, ArchiveHelper.GetUncompressedSize(At("plain.txt")));
        Assert.Equal(-1, ArchiveHelper.GetUncompressedSize(At("missing.gz")));
        Assert.Equal(Kit.Length, ArchiveHelper.GetDecompressedSize(At("kit.txt.gz")));
        Assert.Equal(At("kit.txt"), ArchiveHelper.DecompressFile(At("kit.txt.gz")));
        Assert.Equal(Kit, File.ReadAllText(At("kit.txt")));
    }

    [Fact]
    public void ZipIsDetectedAndItsFirstEntryExtracted()
    {
        // An entry that would land outside the temp folder is skipped.
        File.WriteAllBytes(At("kit.zip"), Zip("../../outside.txt", "no", "kit.txt", Kit, "other.txt", "x"));
        File.WriteAllText(At("plain.txt"), Kit);
        Assert.True(ArchiveHelper.IsZipFile(At("kit.zip")));
        Assert.False(ArchiveHelper.IsZipFile(At("plain.txt")));
        using (var plain = File.OpenRead(At("plain.txt")))
        {
            Assert.False(ArchiveHelper.IsZipStream(plain));
            Assert.True(plain.CanRead); // left open for the next try
            Assert.Null(ArchiveHelper.ExtractFirstZipEntry(plain));
        }
        using (var zip = File.OpenRead(At("kit.zip")))
            Assert.True(ArchiveHelper.IsZipStream(zip));
        var first = ArchiveHelper.DecompressToTempFile(At("kit.zip"));
        Assert.Equal(Kit, File.ReadAllText(first));
        File.Delete(first);
        File.WriteAllBytes(At("empty.zip"), Zip()); // no entry to extract
        Assert.Throws<InvalidDataException>(() => ArchiveHelper.DecompressToTempFile(At("empty.zip")));
        using (var empty = File.OpenRead(At("empty.zip")))
            Assert.Throws<InvalidDataException>(() => ArchiveHelper.ExtractFirstZipEntryToFile(empty, At("none.txt")));
        Assert.False(File.Exists(At("none.txt")));
        using (var zip = File.OpenRead(At("kit.zip")))
            ArchiveHelper.ExtractFirstZipEntryToFile(zip, At("first.txt"));
        Assert.Equal(Kit, File.ReadAllText(At("first.txt")));
        File.WriteAllBytes(At("two.zip"), Zip("kit.txt", Kit, "other.txt", "x"));
        Assert.True(ArchiveHelper.ExtractZipFile(At("two.zip"), At("all")));
        Assert.Equal("x", File.ReadAllText(Path.Combine(At("all"), "other.txt")));
        Assert.False(ArchiveHelper.ExtractZipFile(At("plain.txt"), At("none")));
    }

    [Fact]
    public void TextCompressorRoundTrips()
    {
        var packed = TextCompressor.CompressToBase64(Kit);
        Assert.Equal(Kit, TextCompressor.DecompressFromBase64(packed));
        Assert.Equal(Kit, TextCompressor.DecompressStreamToText(TextCompressor.CompressToStream(Kit)));
        Assert.Equal(Kit, TextCompressor.GunzipFromBase64(Convert.ToBase64String(Gzip(Kit))));
        File.WriteAllBytes(At("kit.gz"), Gzip(Kit));
        TextCompressor.GunzipFileToFile(At("kit.gz"), At("kit.txt"));
        Assert.Equal(Kit, File.ReadAllText(At("kit.txt")));
        var zlib = new MemoryStream();
        using (var deflater = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream(zlib))
            deflater.Write(Encoding.UTF8.GetBytes(Kit), 0, Kit.Length);
        Assert.Equal(Kit, TextCompressor.InflateToText(zlib.ToArray()));
        Assert.Equal(Kit, new StreamReader(TextCompressor.InflateToStream(zlib.ToArray())).ReadToEnd());
        Assert.Equal(Kit, TextCompressor.InflateFromBase64(Convert.ToBase64String(zlib.ToArray())));
    }

    [Theory]
    [InlineData("Md5", "900150983CD24FB0D6963F7D28E17F72")]
    [InlineData("Sha1", "A9993E364706816ABA3E25717850C26C9CD0D89D")]
    [InlineData("Sha256", "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD")]
    public void FileHashMatchesTheStandardVectors(string algorithm, string digest)
    {
        File.WriteAllText(At("abc"), "abc");
        var hash = (System.Security.Cryptography.HashAlgorithm)typeof(HashUtils.HashAlgorithms).GetField(algorithm).GetValue(null);
        Assert.Equal(digest, HashUtils.ComputeFileHash(At("abc"), hash));
    }

    [Fact]
    public void FileHelpers()
    {
        Assert.Equal("kit_1.txt", FileUtils.GetSafeFileName("C:\\kits/raw\\kit\01.txt"));
        Assert.Equal(Path.Combine(Path.GetTempPath(), "kit.txt"), FileUtils.GetTempFilePath("/a/kit.txt"));
        Assert.Throws<ArgumentNullException>(() => FileUtils.GetSafeFileName(null));
        Directory.CreateDirectory(At("tree/sub"));
        File.WriteAllText(At("tree/sub/locked.txt"), "x");
        File.SetAttributes(At("tree/sub/locked.txt"), FileAttributes.ReadOnly);
        FileUtils.DeleteDirectoryRecursive(At("tree"));
        Assert.False(Directory.Exists(At("tree")));
        FileUtils.DeleteDirectoryRecursive(At("tree")); // missing: no exception
        File.WriteAllText(At("f"), "x");
        FileUtils.TryDeleteFile(At("f"));
        FileUtils.TryDeleteFile(At("f"));
        Assert.False(File.Exists(At("f")));
    }

    [Theory]
    [InlineData(0.0, 1.0)]
    [InlineData(0.25, 1.75)]
    [InlineData(0.5, 2.5)]
    [InlineData(1.0, 4.0)]
    public void PercentileInterpolatesBetweenSortedValues(double p, double expected)
    {
        var values = new[] { 4.0, 1, 3, 2 };
        Assert.Equal(expected, Statistics.Percentile(values, p), 12);
        Assert.Equal(new[] { 4.0, 1, 3, 2 }, values); // the caller's array is left as it was
        Assert.Equal(expected, Statistics.Percentile(new List<double> { 4, 1, 3, 2 }, p), 12);
    }

    [Fact]
    public void RankDeviationAndNormalDistribution()
    {
        var sorted = new List<double> { 40, 10, 30, 20 };
        Assert.Equal(75, Statistics.PercentileRank(30, sorted));
        Assert.Equal(60, Statistics.PercentileRank(25, sorted)); // ranked as if added to the list
        Assert.Equal(new List<double> { 40, 10, 30, 20 }, sorted); // the caller's list is left as it was
        Assert.Equal(2, new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }.StandardDeviation(), 12);
        Assert.Equal(0, new double[] { 3 }.StandardDeviation());
        Assert.Equal(0.5, Statistics.NormalCdf(0), 7);
        Assert.Equal(0.975, Statistics.NormalCdf(1.959964), 6);
        Assert.Equal(1 - Statistics.NormalCdf(1.3), Statistics.NormalCdf(-1.3), 12);
        Assert.Equal(1.959964, Statistics.InverseStandardNormal(0.975), 6);
        Assert.Equal(-6.361341, Statistics.InverseStandardNormal(1e-10), 6); // far tail
        Assert.Equal(1.959964, Statistics.NormalQuantile(0.025, 0, 1, false, false), 6);
        Assert.Equal(1.959964, Statistics.NormalQuantile(Math.Log(0.975), 0, 1, true, true), 6);
        Assert.Equal(13.919928, Statistics.NormalQuantile(0.975, 10, 2, true, false), 5);
        Assert.Equal(double.NegativeInfinity, Statistics.InverseStandardNormal(0));
        Assert.Equal(double.PositiveInfinity, Statistics.InverseStandardNormal(1));
        Assert.True(double.IsNaN(Statistics.InverseStandardNormal(1.5)));
        Assert.True(double.IsNaN(Statistics.NormalQuantile(0.3, 0, -1, true, false)));
        Assert.Equal(7, Statistics.NormalQuantile(0.3, 7, 0, true, false));
        Assert.Equal(1.96, Statistics.InverseNormalSearch(0.975, 1e-4), 2);
        Assert.Equal(0.5, Statistics.Logistic(0));
    }

    // A tiny HTTP server on 127.0.0.1 that serves the given paths and answers 404 otherwise.
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public Server(Dictionary<string, byte[]> files)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    static Server Serve() => new Server(new Dictionary<string, byte[]>
    {
        ["/kit.txt"] = Encoding.UTF8.GetBytes(Kit),
        ["/kit.gz"] = Gzip(Kit),
        ["/kit.zip"] = Zip("kit.txt", Kit),
        ["/empty.zip"] = Zip(),
    });

    [Fact]
    public async Task DownloadsTextMemoryAndFiles()
    {
        using var server = Serve();
        var url = server.Url + "kit.txt";
        Assert.Equal(Kit, await FileDownloader.DownloadTextAsync(url));
        Assert.Equal(Kit, FileDownloader.DownloadText(url, 1));
        Assert.Equal(Kit, FileDownloader.DownloadString(url));
        var progress = new List<float>();
        using (var memory = await FileDownloader.DownloadMemoryAsync(url, p => progress.Add(p)))
            Assert.Equal(Encoding.UTF8.GetBytes(Kit), memory.ToArray());
        Assert.Equal(100f, progress.Last());
        Assert.True(await FileDownloader.DownloadFileAsync(url, At("kit.txt"), FileDownloader.IgnoreProgress));
        Assert.Equal(Kit, File.ReadAllText(At("kit.txt")));
        Assert.Equal(Kit, await FileDownloader.DownloadGzipStringAsync(server.Url + "kit.gz"));
        Assert.Equal(Kit, FileDownloader.DownloadGzipString(server.Url + "kit.gz"));
        foreach (var temp in new[] { await FileDownloader.DownloadTextToTempFileAsync(url), await FileDownloader.DownloadFileToTempFileAsync(url),
            FileDownloader.DownloadToTempFile(url), await FileDownloader.DownloadDecompressedToTempAsync(server.Url + "kit.gz") })
        {
            Assert.Equal(Kit, File.ReadAllText(temp));
            File.Delete(temp);
        }
    }

    [Theory]
    [InlineData("kit.gz")]
    [InlineData("kit.zip")]
    [InlineData("kit.txt")]
    public async Task DownloadsDecompressedToAFile(string name)
    {
        using var server = Serve();
        Assert.Equal(At("a.txt"), await FileDownloader.DownloadDecompressedAsync(server.Url + name, At("a.txt")));
        Assert.Equal(At("b.txt"), await FileDownloader.DownloadFileDecompressedAsync(server.Url + name, At("b.txt")));
        Assert.Equal(Kit, File.ReadAllText(At("a.txt")));
        Assert.Equal(Kit, File.ReadAllText(At("b.txt")));
    }

    [Fact]
    public async Task AMissingUrlGivesFalseNullOrEmpty()
    {
        using var server = Serve();
        var url = server.Url + "missing";
        Assert.Equal(string.Empty, await FileDownloader.DownloadTextAsync(url));
        Assert.Null(await FileDownloader.DownloadMemoryAsync(url, FileDownloader.IgnoreProgress));
        Assert.False(await FileDownloader.DownloadFileAsync(url, At("f"), FileDownloader.IgnoreProgress));
        Assert.Equal(string.Empty, await FileDownloader.DownloadGzipStringAsync(url));
        Assert.Equal(At("d"), await FileDownloader.DownloadDecompressedAsync(url, At("d")));
        Assert.False(File.Exists(At("d")));
        await Assert.ThrowsAsync<IOException>(() => FileDownloader.DownloadFileDecompressedAsync(url, At("e")));
        Assert.False(File.Exists(At("e")));
        // An archive with no entry to extract is an error, and nothing is written.
        await Assert.ThrowsAsync<InvalidDataException>(() => FileDownloader.DownloadDecompressedAsync(server.Url + "empty.zip", At("c.txt")));
        Assert.False(File.Exists(At("c.txt")));
        var temp = await FileDownloader.DownloadTextToTempFileAsync(url);
        Assert.Equal(string.Empty, File.ReadAllText(temp));
        File.Delete(temp);
        // The blocking text download tries three times and then rethrows the null stream's failure.
        Assert.Throws<NullReferenceException>(() => FileDownloader.DownloadText(url, 1));
    }

    [Fact]
    public void RetryRethrowsTheLastFailureAndRunsNothingWithNoRetries()
    {
        int calls = 0;
        Assert.Equal(3, FileDownloader.Retry(() => ++calls < 3 ? throw new IOException() : calls, 3, 1));
        calls = 0;
        Assert.Throws<IOException>(() => FileDownloader.Retry<int>(() => { calls++; throw new IOException(); }, 2, 1));
        Assert.Equal(2, calls);
        Assert.Null(FileDownloader.Retry<string>(() => throw new IOException(), 0, 1));
    }
}
