internal partial struct Edge
{
    // ParserContext keeps the sizes of a grammar's index tables in an Edge: token types, rules
    // and grammars, used to pack node ids.
    public int TokenCount => X;
    public int RuleCount => Y;
    public int GrammarCount => Z;
}
