using Xunit;

public class AnalysisTests
{
    [Fact]
    public void CaseInsensitiveSet_MatchesAcronymsInAnyCaseButKeywordsOnlyExactly()
    {
        var set = new CaseInsensitiveSet(new[] { "Xml" }, new[] { "iOS" });

        Assert.True(set.ContainsIgnoreCase("XML"));
        Assert.True(set.ContainsIgnoreCase("xml"));
        Assert.True(set.ContainsIgnoreCase("iOS"));
        Assert.False(set.ContainsIgnoreCase("IOS"));
    }
}
