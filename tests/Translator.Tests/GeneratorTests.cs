using System;
using Xunit;

public class GeneratorTests
{
    [Fact]
    public void NativeRegionParser_FindsRegionAndItsGuid()
    {
        var parser = new NativeRegionParser();
        var id = Guid.NewGuid();

        Assert.Equal(LineState.Outside, parser.ParseLine("int x;"));
        Assert.Equal(LineState.Begin, parser.ParseLine("  #region Native {" + id + "}  "));
        Assert.Equal(id, parser.NativeGuid);
        Assert.Equal(LineState.Inside, parser.ParseLine("x = 1;"));
        Assert.Equal(LineState.End, parser.ParseLine("#endregion"));
        Assert.Equal(LineState.Outside, parser.ParseLine("#endregion"));
    }

    [Fact]
    public void NativeRegionParser_MarkerWithExtraTextDoesNotOpen()
    {
        var parser = new NativeRegionParser();

        Assert.Equal(LineState.Outside, parser.ParseLine("#region Native {" + Guid.Empty + "} x"));
        Assert.Equal(LineState.Outside, parser.ParseLine("#region Other {" + Guid.Empty + "}"));
    }
}
