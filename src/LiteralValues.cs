/// <summary>The keyword literals of Cx expressions: true, false, null, this, base and value. There is one instance of each.</summary>
internal sealed class LiteralValues : Literal
{
    public static readonly LiteralValues True = new LiteralValues("true", PredefinedType.Bool);
    public static readonly LiteralValues False = new LiteralValues("false", PredefinedType.Bool);
    public static readonly LiteralValues Null = new LiteralValues("null", PredefinedType.Object);
    public static readonly LiteralValues This = new LiteralValues("this", PredefinedType.Unknown);
    public static readonly LiteralValues Base = new LiteralValues("base", PredefinedType.Unknown);
    public static readonly LiteralValues Value = new LiteralValues("value", PredefinedType.Unknown);

    private readonly string keyword;
    private readonly PredefinedType kind;

    private LiteralValues(string keyword, PredefinedType kind)
    {
        this.keyword = keyword;
        this.kind = kind;
    }

    public string Keyword => keyword;

    public override PredefinedType Kind => kind;

    /// <summary>The literal written as <paramref name="keyword"/>, or null for another word.</summary>
    public static LiteralValues FromKeyword(string keyword)
    {
        foreach (LiteralValues literal in new[] { True, False, Null, This, Base, Value })
            if (literal.keyword == keyword)
                return literal;
        return null;
    }

    public override void Accept(IVisitor visitor, object state = null) => visitor.Visit(this, state);

    public override void Emit(CodeWriter writer, ScopedSettings settings) => writer.Write(keyword, false);

    public override string ToString() => keyword;
}
