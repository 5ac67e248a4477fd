using System;
using System.IO;
using Xunit;

public class TextTests
{
    [Fact]
    public void TemplateChainFillsSlotsInOrder()
    {
        Assert.Equal("a 5 b x!", TextBuilder.CreateEncoder("a # b #!").Append(5L).Render("x"));
        // A doubled marker is a literal '#'.
        Assert.Equal("a#bXc", TextBuilder.CreateParser("a##b#c").Render("X"));
    }

    [Fact]
    public void FormatsIntegersInStyles()
    {
        Assert.Equal("FF", TextBuilder.FormatLong(255, NumberStyle.Hex));
        Assert.Equal("000000FF", TextBuilder.FormatLong(255, NumberStyle.Hex32));
        Assert.Equal("0005", TextBuilder.FormatLong(5, NumberStyle.FourDigits));
        Assert.Equal("-9223372036854775808", TextBuilder.FormatLong(long.MinValue));
        // A minimum of 40 digits, and 5 scaled by 10^50 with a minimum of 60, outgrow the fixed reserve.
        Assert.Equal(new string('0', 39) + "5", TextBuilder.FormatLong(5, (NumberStyle)39));
        Assert.Equal("5" + new string('0', 50), TextBuilder.FormatLong(5, (NumberStyle)(((0x8000L + 50) << 10) | 59)));
    }

    // The top octal digit holds the sign bit alone.
    [Fact]
    public void FormatsNegativeOctal()
    {
        Assert.Equal(Convert.ToString(-1L, 8), new CharArrayBuilder(32).Append(-1L, NumberStyle.Oct).ToString());
    }

    // Bits 10 to 25 of the style hold the scale exponent biased by 0x8000: 5 scaled by 10^-3.
    [Fact]
    public void FormatsAScaledNumberWithANegativePowerPlain()
    {
        NumberStyle milli = (NumberStyle)((0x8000L - 3) << 10);
        Assert.Equal("0.005", new CharArrayBuilder(32).Append(5L, milli).ToString());
        Assert.Equal("-0.005", new CharArrayBuilder(32).Append(-5L, milli).ToString());
    }

    [Fact]
    public void CountsDigitsOfPowersOfTen()
    {
        Assert.Equal(3, TextBuilder.CountDigits(100));
        Assert.Equal(4, TextBuilder.CountDigits(-1000));
    }

    [Fact]
    public void ControlEscaperRoundTrips()
    {
        var escaped = TextEscaper.ControlEscaper.Escape("a'b\n\\");
        Assert.Equal("a\\'b\\n\\\\", escaped);
        Assert.Equal("a'b\n\\", TextEscaper.ControlEscaper.EscapeRaw(escaped));
    }

    [Fact]
    public void EscapeRulesApplyInOrderAndInvert()
    {
        // '€' is kept by the char rule before the literal rule could escape it; '✓' is escaped.
        var escaper = TextEscaper.Empty.WithRule(FormatRule.ForChar('€')).WithRule(FormatRule.ForLiteral("\\u"));
        Assert.Equal("aé€\\u2713", escaper.Escape("aé€✓"));
        Assert.Equal("aé€✓", escaper.EscapeRaw("aé€\\u2713"));
        // An empty replacement has no inverse.
        Assert.Null(FormatRule.ForReplacement("ab", "").Inverse());
    }

    [Fact]
    public void ParsesNumbers()
    {
        Assert.Equal(255L, NumberParser.ParseInteger("ff", NumberStyle.Hex));
        Assert.Equal(-42L, NumberParser.ParseInteger("-42"));
        Assert.Throws<ParseException>(() => NumberParser.ParseInteger("1.5"));
        Assert.Equal(1500d, NumberParser.ParseDouble("1.5e3"));
        // The later of '.' and ',' is the decimal mark.
        Assert.Equal(1234.5d, NumberParser.ParseDoubleOrDefault("1.234,5"));
        Assert.Equal(7d, NumberParser.ParseDoubleOrDefault("x", 7d));
    }

    [Fact]
    public void FormatsShortestRoundTripDouble()
    {
        var output = new CharArrayBuilder(32);
        DoubleFormatter.FormatDouble(0.1, output);
        Assert.Equal("0.1", output.ToString());
        output.Clear();
        DoubleFormatter.FormatDouble(1.0 / 3, output, 3);
        Assert.Equal("0.333", output.ToString());
        Assert.Equal(5e-324, DoubleFormatter.ParseDouble("5e-324"));
        Assert.True(double.IsNaN(DoubleFormatter.ParseDouble("")));
        Assert.True(double.IsNaN(DoubleFormatter.ParseDouble("1e")));
        Assert.True(double.IsNaN(DoubleFormatter.ParseDouble("1e5x")));
        Assert.Equal(double.PositiveInfinity, DoubleFormatter.ParseDouble("1e400"));
    }

    [Fact]
    public void FindsEncodingsByLooseName()
    {
        Assert.Same(TextEncoding.Utf8, TextEncoding.FindEncoding("utf_8"));
        Assert.Same(SingleByteEncoding.Windows1252, TextEncoding.FindEncoding("latin1"));
        Assert.Same(SingleByteEncoding.Cp437, TextEncoding.FindEncoding("IBM437"));
        Assert.Same(TextEncoding.Utf8, TextEncoding.FindEncoding("UTF-8"));
        Assert.Null(TextEncoding.FindEncoding("EBCDIC"));
    }

    [Fact]
    public void EncodingsRoundTrip()
    {
        foreach (var encoding in new[] { TextEncoding.Utf8, TextEncoding.Unicode, TextEncoding.BigEndianUnicode, SingleByteEncoding.Cp437 })
            Assert.Equal("Ç░x", encoding.GetString(encoding.GetBytes("Ç░x")));
        Assert.Equal("?", SingleByteEncoding.UsAscii.GetString(SingleByteEncoding.UsAscii.GetBytes("é")));
    }

    [Fact]
    public void CharsetsReportShortBuffers()
    {
        ByteBuffer euro = TextEncoding.Utf8.GetBytes("€");
        Assert.Equal(-3, TextEncoding.Utf8.WriteChar('€', ByteBuffer.Allocate(2)));
        euro.SetWindow(0, 2);
        Assert.Equal(-1, TextEncoding.Utf8.ReadChar(euro));
        ByteBuffer half = TextEncoding.BigEndianUnicode.GetBytes("é");
        half.SetWindow(0, 1);
        Assert.Equal(-1, TextEncoding.BigEndianUnicode.ReadChar(half));
    }

    [Fact]
    public void SplitsRowsWithQuotesAndComments()
    {
        using var splitter = new CommandLineSplitter(FilePath.Empty, new StringReader("# note\n a , \"b\"\"c\" ,d\r\n\ne"));
        Assert.Equal(new[] { "a", "b\"c", "d" }, splitter.SplitArguments());
        Assert.Equal(new[] { "e" }, splitter.SplitArguments());
        Assert.Null(splitter.SplitArguments());
        // A comment character inside the first field is text.
        using var inner = new CommandLineSplitter(FilePath.Empty, new StringReader("a#b,c\nd"));
        Assert.Equal(new[] { "a#b", "c" }, inner.SplitArguments());
        Assert.Equal(new[] { "d" }, inner.SplitArguments());
    }

    [Fact]
    public void FormatsLabels()
    {
        var label = Label.Compile("{0} file{0?s|}");
        Assert.Equal("1 file", label.Session.SetArgument(0, 1L).Render());
        Assert.Equal("3 files", label.Session.SetArgument(0, 3L).Render());
        // A session renders again after an argument changes.
        var session = label.Session;
        Assert.Equal("1 file", session.SetArgument(0, 1L).Render());
        Assert.Equal("2 files", session.SetArgument(0, 2L).Render());
        // Choice counts are clamped to the alternatives; '#' is the count, "\\|" a literal bar, "{{" a brace.
        var choice = Label.Compile("{{{0>a\\|b|one|# many}");
        Assert.Equal("{a|b", choice.Session.SetArgument(0, -1L).Render());
        Assert.Equal("{7 many", choice.Session.SetArgument(0, 7L).Render());
    }

    [Fact]
    public void FillsBlockTemplate()
    {
        var template = new BlockTemplate(new DocCommentParser("head\n// BEGIN: Row(x)\nv=$x$\n// END: Row\ntail"));
        template.Reset();
        template.Block("Row").SetValue("x", "1").Repeat();
        template.SetValue("x", "2").Emit();
        template.Emit();
        Assert.Equal("head\nv=1\nv=2\ntail\n", template.ToString());
        Assert.ThrowsAny<System.Exception>(() => template.SetValue("x", "3"));
        // A new template works without a first Reset.
        var fresh = new BlockTemplate(new DocCommentParser("head\n// BEGIN: Row(x)\nv=$x$\n// END: Row"));
        fresh.Block("Row").SetValue("x", "1").Emit();
        Assert.Equal("head\nv=1\n", fresh.ToString());
    }
}
