using System.Collections;
using System.Windows.Forms;
using Analysis;
using App.Strings;
using App.Utilities;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void ListViewIsCopiedToTheClipboard()
    {
        string text = null;
        var thread = new Thread(() =>
        {
            try
            {
                var view = new ListView();
                view.Columns.Add("Name");
                view.Columns.Add("Kit");
                view.Items.Add(new ListViewItem(new[] { "a", "1" }));
                view.Items.Add(new ListViewItem(new[] { "b", "2" }));
                ListViewExporter.CopyListViewToClipboard(view);
                text = Clipboard.GetText();
            }
            catch (Exception e) { text = e.ToString(); }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(20000));
        // The separator is a hidden text: read from the table, not written here.
        string s = StringTable.GetString38(), n = Environment.NewLine;
        Assert.Equal("Name" + s + "Kit" + s + n + "a" + s + "1" + s + n + "b" + s + "2" + s + n, text);
    }

    [Fact]
    public void RegexHelperMatchesIgnoringCaseAndTrims()
    {
        const string text = "chr1 pos 100\nCHR2 pos  200 ";
        Assert.Equal("200", RegexHelper.MatchGroup(@"^chr2 pos(.+)$", text));
        // false means Singleline: ^ holds only at the start, and . crosses the line break.
        Assert.Equal("", RegexHelper.MatchGroup(@"^chr2 pos(.+)$", text, 1, false));
        Assert.Equal("100\nCHR2 pos  200", RegexHelper.MatchGroup(@"^chr1 pos(.+)$", text, 1, false));
        Assert.Equal("", RegexHelper.MatchGroup(@"chr1", text, 3));
        Assert.Equal(new ArrayList { "100", "200" }, RegexHelper.CollectMatches(@"pos(\s+\d+)", text));
        Assert.Equal(new[] { "1", "100", "2", "200" }, RegexHelper.CollectGroups(@"chr(\d) pos\s+(\d+)(x)?", text));
    }

    [Theory]
    [InlineData("", true)]
    [InlineData("1.2.3", true)]
    [InlineData("12a", false)]
    [InlineData("-1", false)]
    public void IsNumericTakesDigitsAndDots(string value, bool numeric)
    {
        Assert.Equal(numeric, value.IsNumeric());
    }

    [Theory]
    [InlineData(-2, "abc")]
    [InlineData(1, "bc")]
    [InlineData(3, "")]
    [InlineData(9, "")]
    public void GetTailFromClampsTheStart(int start, string tail)
    {
        Assert.Equal(tail, string.Concat(new List<char>("abc").GetTailFrom(start)));
    }

    [Fact]
    public void SmallHelpers()
    {
        Assert.Throws<NullReferenceException>(() => ((List<int>)null).GetTailFrom(0));
        Assert.Equal("23andme", ImportFormat.TwentyThreeAndMe.GetDescription());
        Assert.Null(((ImportFormat)99).GetDescription());
        Assert.Null(FileAccess.Read.GetDescription());
        Assert.True(File.Exists(Path.Combine(AppPaths.GetAppDirectory(), "Analysis.exe")));
        Assert.Equal(StringTable.GetCultureName(), Culture.Formatting.Name);
    }
}
