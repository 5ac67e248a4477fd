/// <summary>The builder calls of the config-script and contract grammars that bind node kinds to their makers.</summary>
internal sealed partial class GrammarBuilder
{
    public GrammarBuilder AddOption(string name, SyntaxHandler creator) => Add(name, new GrammarAction(creator));

    public GrammarBuilder With(string name, ConsumeCallback creator) => Add(name, new GrammarAction(creator));
}
