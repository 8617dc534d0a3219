using SymeVel.Genome.Common;
using Xunit;

public class GenomeCommonTests
{
    [Fact]
    public void ChromosomeLengthsComeFromTheTable()
    {
        Assert.Equal(51304566, ChromosomeMasterDataCollection.GetChromosome(ChromosomeType.Chr22).Length);
        Assert.Equal(17075353, ChromosomeMasterDataCollection.GetChromosome(ChromosomeType.Chr22).Start);
        Assert.Null(ChromosomeMasterDataCollection.GetChromosome(ChromosomeType.ChrMT));
    }

    [Fact]
    public void CentimorgansFromTheShippedMaps()
    {
        GenomeCompareUtil.LoadReference();
        Assert.Equal(22, GenomeCompareUtil.ChromoMap.Count);
        // The shipped maps rise 1 cM per whole megabase.
        Assert.Equal(9.0, GenomeCompareUtil.CalculateCentimorgans(1, 1000000, 10000000, 'M', 'F'), 6);
        // Positions between rows snap to the nearest mapped position.
        Assert.Equal(3.0, GenomeCompareUtil.CalculateCentimorgans(22, 17400000, 19600000, 'F', 'F'), 6);
        Assert.Equal(-3.0, GenomeCompareUtil.CalculateCentimorgans(22, 19600000, 17400000, 'F', 'F'), 6);
        Assert.Throws<KeyNotFoundException>(() => GenomeCompareUtil.CalculateCentimorgans(23, 1, 2, 'F', 'F'));
    }

    [Fact]
    public void FindNearestPrefersTheLargerOnATieAndZeroWhenEmpty()
    {
        Assert.Equal(110, GenomeCompareUtil.FindNearest(100, new[] { 90, 110 }));
        Assert.Equal(90, GenomeCompareUtil.FindNearest(99, new[] { 90, 110 }));
        Assert.Equal(100, GenomeCompareUtil.FindNearest(100, new[] { 110, 100, 90 }));
        Assert.Equal(90, GenomeCompareUtil.FindNearest(500, new[] { 90 }));
        Assert.Equal(0, GenomeCompareUtil.FindNearest(5, new int[0]));
    }

    [Fact]
    public void ZipRoundTripsThroughGzip()
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes("chr1\t1000000\t1.0\n");
        var zipped = ZipCommon.Zip(bytes);
        Assert.Equal(new byte[] { 0x1f, 0x8b }, zipped.Take(2));
        Assert.Equal(bytes, ZipCommon.Unzip(zipped));
    }
}
