/// <summary>The short-named GrammarBuilder calls of the documentation and label grammars.</summary>
internal sealed partial class GrammarBuilder
{
    /// <summary>Binds <paramref name="creator"/> to the syntax nodes of the kind <paramref name="name"/> (see Grammar.CreatePsi).</summary>
    public GrammarBuilder Add(string name, PsiCreator creator) => Add(name, new GrammarAction(creator));

    /// <summary>Binds <paramref name="creator"/> to the syntax nodes of the kind <paramref name="name"/> (see Grammar.CreatePsi).</summary>
    public GrammarBuilder Add(string name, GrammarAction creator)
    {
        if (_grammar.PsiCreators == null)
        {
            _grammar.PsiCreators = new ConfigHashMap<string, GrammarAction>(StringUtil.AreEqual, StringUtil.GetHash, 12);
        }
        _grammar.PsiCreators.SetValue(name, creator);
        return this;
    }

    /// <summary>
    /// Builds the grammar and disposes the builder; the references between rules are added to
    /// <paramref name="mapping"/> when it is not null.
    /// </summary>
    public Grammar Complete(IEdgeSink<GrammarSymbol> mapping)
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

/// <summary>
/// The builder calls of the C#, contract, version, path, shader and WKT grammars: a string names the start rule,
/// a symbol adds a rule of another grammar, and the last call (given the graph that receives the
/// references between rules, or null) builds the grammar.
/// </summary>
internal sealed partial class GrammarBuilder
{
    public GrammarBuilder Add(string name) => SetStartSymbol(name);

    public GrammarBuilder Add(GrammarSymbol rule) => AddRule(rule);

    /// <summary>Builds the grammar; the references between rules go to <paramref name="mapping"/> when it is a <see cref="IEdgeSink{T}"/>.</summary>
    public Grammar Add<TGraph>(TGraph mapping) where TGraph : class => Complete(mapping as IEdgeSink<GrammarSymbol>);

    public GrammarBuilder With(string name) => SetStartSymbol(name);

    public GrammarBuilder With(GrammarSymbol rule) => AddRule(rule);

    public Grammar With<TGraph>(TGraph mapping) where TGraph : class => Complete(mapping as IEdgeSink<GrammarSymbol>);

    public GrammarBuilder Bind(string name) => SetStartSymbol(name);

    public GrammarBuilder Bind(string name, GrammarAction creator) => Add(name, creator);

    public Grammar Bind<TGraph>(TGraph mapping) where TGraph : class => Complete(mapping as IEdgeSink<GrammarSymbol>);

    public GrammarBuilder Select(string name) => SetStartSymbol(name);

    public Grammar Select<TGraph>(TGraph mapping) where TGraph : class => Complete(mapping as IEdgeSink<GrammarSymbol>);

    public GrammarBuilder PutData(string name) => SetStartSymbol(name);

    public GrammarBuilder PutData(GrammarSymbol rule) => AddRule(rule);

    public Grammar PutData<TGraph>(TGraph mapping) where TGraph : class => Complete(mapping as IEdgeSink<GrammarSymbol>);
}
