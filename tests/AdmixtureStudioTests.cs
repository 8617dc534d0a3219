using System.Xml.Serialization;
using AdmixtureStudio;
using TelviLorGui;
using Xunit;

public class AdmixtureStudioTests
{
    [Fact]
    public void RawDataReportTotalsAndSex()
    {
        var byChromosome = new int[25];
        for (int i = 0; i < 25; i++) byChromosome[i] = i + 1;
        var report = new RawDataReport
        {
            TotalSnpsByChromosome = byChromosome,
            TotalSnpsHeterozygous1to22 = 70,
            TotalSnpsHomozygous1to22 = 30,
            TotalSnpsHeterozygousX = 1,
            TotalSnpsHomozygousX = 10,
        };
        Assert.Equal(253, report.TotalSnps1to22);
        Assert.Equal(23, report.TotalSnpsX);
        Assert.Equal(100, report.TotalSnps1to22HetHom);
        Assert.True(report.IsMale);
    }

    [Theory]
    [InlineData(1, 9, false)]   // exactly one tenth heterozygous is not below 0.1
    [InlineData(0, 0, false)]   // no X calls at all
    [InlineData(0, 5, true)]
    public void IsMaleNeedsFewerThanOneTenthHeterozygousX(int het, int hom, bool male)
    {
        var report = new RawDataReport { TotalSnpsHeterozygousX = het, TotalSnpsHomozygousX = hom };
        Assert.Equal(male, report.IsMale);
    }

    // The list property Calculator wraps its items, which are elements named Calculator too.
    [Fact]
    public void CatalogueReadsFromXml()
    {
        const string xml = "<AdmixtureStoreRoot><AdmixtureStore><Calculators><Calculator>" +
            "<Calculator><ID>k12</ID><Name>K12</Name><Enabled>true</Enabled><NumberOfComponents>12</NumberOfComponents>" +
            "<ReleaseDate>2020-01-02T00:00:00</ReleaseDate></Calculator>" +
            "<Calculator><ID>k7</ID><Name>K7</Name><Enabled>false</Enabled></Calculator>" +
            "</Calculator></Calculators></AdmixtureStore></AdmixtureStoreRoot>";
        var root = (AdmixtureStoreRoot)new XmlSerializer(typeof(AdmixtureStoreRoot)).Deserialize(new StringReader(xml));
        var calculators = root.AdmixtureStore.Calculators.Calculator;
        Assert.Equal(new[] { "k12", "k7" }, calculators.Select(c => c.ID));
        Assert.True(calculators[0].Enabled);
        Assert.Equal(12, calculators[0].NumberOfComponents);
        Assert.Equal(new DateTime(2020, 1, 2), calculators[0].ReleaseDate);
        Assert.False(calculators[1].Enabled);
    }
}
