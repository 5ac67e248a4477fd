/// <summary>The short-named GrammarBuilder calls of the documentation and label grammars.</summary>
internal sealed partial class GrammarBuilder
{
    /// <summary>Same as <see cref="SetStartSymbol"/>.</summary>
    public GrammarBuilder lpu(string name) => SetStartSymbol(name);

    /// <summary>Same as <see cref="AddRule"/>.</summary>
    public GrammarBuilder lpu(GrammarSymbol rule) => AddRule(rule);

    /// <summary>Binds <paramref name="creator"/> to the syntax nodes of the kind <paramref name="name"/> (see Grammar.CreatePsi).</summary>
    public GrammarBuilder lpu(string name, afb creator)
    {
        if (_grammar.PsiCreators == null)
        {
            _grammar.PsiCreators = new ConfigHashMap<string, GrammarAction>(StringUtil.AreEqual, StringUtil.GetHash, 12);
        }
        _grammar.PsiCreators.SetValue(name, new GrammarAction(creator));
        return this;
    }

    /// <summary>
    /// Builds the grammar and disposes the builder; the references between rules are added to
    /// <paramref name="mapping"/> when it is not null.
    /// </summary>
    public Grammar lpu(bbo<GrammarSymbol> mapping)
    {
        if (mapping == null)
        {
            return Build();
        }
        DirectedGraph<GrammarSymbol> graph = new DirectedGraph<GrammarSymbol>(new Equality<GrammarSymbol>(Comparers<GrammarSymbol>.Identity));
        try
        {
            Grammar grammar = Build(graph);
            foreach (GraphEdge<GrammarSymbol> edge in graph.Edges)
            {
                mapping.AddEdge(edge.From.Value, edge.To.Value);
            }
            return grammar;
        }
        finally
        {
            graph.Dispose();
        }
    }
}
