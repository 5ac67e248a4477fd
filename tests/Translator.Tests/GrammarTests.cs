using System;
using Xunit;

public class GrammarTests
{
    private const string Digits = "digit := '0'..'9' ;\nnum := { NUM : digit+ } ;\nlist := { LIST : num .. # ',' # } ;\n";

    [Fact]
    public void BuildsGrammarFromTextAndFindsRules()
    {
        Grammar grammar = Grammar.CreateRef(Digits).Build();
        Assert.Equal("digit", grammar.StartRule().RuleName);
        Assert.NotNull(grammar.GetRule("list"));
        Assert.Null(grammar.FindRule("missing"));
    }

    [Fact]
    public void FirstRuleIsStartEvenWhenItRefersToItself()
    {
        Grammar grammar = Grammar.CreateRef("nest := '(' nest ')' | 'x' ;\nother := 'y' ;").Build();
        Assert.Equal("nest", grammar.StartRule().RuleName);
    }

    [Fact]
    public void ParsesTextIntoSyntaxTree()
    {
        Grammar grammar = Grammar.CreateRef(Digits).Build();
        NameSyntax root = ParserExtensions.ParseToTree(grammar.GetRule("list"), "12 , 3");
        Assert.Equal("LIST", root.Kind);
        Assert.Equal(2, root.Children.Length);
        Assert.Equal("NUM", root.Children.GetAt(1).Kind);
    }

    [Fact]
    public void ParsesTextIntoObjectsOfBoundCreators()
    {
        Grammar grammar = Grammar.CreateRef("num := { NUM : '0'..'9'+ } ;").Bind("num")
            .Bind("NUM", (source, node, settings) => int.Parse(node.GetText(source)) * 2)
            .Bind((GrammarCallback<GrammarSymbol>)null);
        Assert.Equal(84, ParserExtensions.ParseToObject(grammar.GetStartSymbol(), "42"));
    }

    [Fact]
    public void ReportsWhatWasExpectedAtFarthestPoint()
    {
        Grammar grammar = Grammar.CreateRef(Digits).Build();
        ParseResult result = ParserExtensions.Parse(grammar.GetRule("list"), "12,3x");
        Assert.Null(result.root);
        Diagnostic2[] found = result.status.Diagnostics;
        Assert.Equal(2, found.Length);
        var digit = Assert.IsType<ParseDiagnostic>(found[0]);
        Assert.Equal(4, digit.Source.Start);
        Assert.Equal(new[] { "'0'..'9'" }, digit.ExpectedItems);
        Assert.Equal("list", ((ParseDiagnostic)found[1]).Symbol);
        Assert.ThrowsAny<Exception>(() => result.ThrowOnError());
    }

    [Fact]
    public void UndefinedOrMissingRulesAreRefused()
    {
        Assert.ThrowsAny<Exception>(() => Grammar.CreateRef("a := b ;").Build());
        Assert.ThrowsAny<Exception>(() => Grammar.CreateRef("a := 'x' ;;").Build());
        ParseException e = Assert.Throws<ParseException>(() => Grammar.CreateRef("a := 'x' ;").SetStartSymbol("z").Build());
        Assert.Contains("'z'", e.Message);
    }

    [Fact]
    public void LeftRecursionIsRefusedNotLooped()
    {
        GrammarSymbol sum = Grammar.CreateRef("sum := sum '+' '1' | '1' ;").Build().GetRule("sum");
        Assert.NotNull(ParserExtensions.Parse(sum, "1").root);
        // The left-recursive branch is cut, so "1+1" fails, with the whole rule expected at 0.
        ParseResult failed = ParserExtensions.Parse(sum, "1+1");
        Assert.False(failed.status.IsSuccess);
        Assert.Equal("sum", Assert.IsType<ParseDiagnostic>(Assert.Single(failed.status.Diagnostics)).Symbol);
    }

    [Fact]
    public void EscapedCharactersInGrammarText()
    {
        GrammarSymbol t = Grammar.CreateRef("t := { T : '\\x41' '\\n' '\\'' '\\\\' } ;").Build().GetRule("t");
        Assert.NotNull(ParserExtensions.Parse(t, "A\n'\\").root);
        Assert.Equal("a'\n", Grammar.UnquoteCharLiteral("'a\\'\\n'"));
        Assert.Null(Grammar.UnquoteCharLiteral("'a\\'"));
        Assert.Null(Grammar.UnquoteCharLiteral("'abc"));
    }

    [Fact]
    public void ToIdentifierJoinsRunsWithOneSeparator()
    {
        GrammarRule letters = PatternNode.CharRange('a', 'z');
        Assert.Equal("a_b", ParserExtensions.ToIdentifier(letters, " a  b "));
        Assert.Equal("_a_b_", ParserExtensions.ToIdentifier(letters, " a  b ", '_', false));
    }
}
