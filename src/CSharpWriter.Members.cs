internal sealed partial class CSharpWriter
{
    /// <summary>
    /// Passed to an accessor body that is written inline, on the property's line.
    /// </summary>
    private static readonly object InlineBlockContext = new object();

    /// <summary>
    /// Passed to an argument, so that it is written with its out or ref keyword.
    /// </summary>
    private static readonly object ParameterContext = new object();

    private CSharpTokens tokens;

    /// <summary>
    /// The source writer as the C# writer calls it (see <see cref="CSharpTokens"/>).
    /// </summary>
    private new CSharpTokens Writer2 => tokens ??= new CSharpTokens(base.Writer2);

    /// <summary>
    /// Writes a name as a documentation cref takes it: qualified, without the leading "::".
    /// </summary>
    void writeQualifiedName(Context name)
    {
        string text = name.ToString();
        Writer2.Write(text.StartsWith("::") ? text.Substring(2) : text);
    }

    /// <summary>
    /// Writes a return statement; the block around it ends the line.
    /// </summary>
    public override void Visit(ReturnNode _node, object data)
    {
        Writer2.Write("return");
        if (_node.Expression.HasValue)
        {
            Writer2.Space();
            EmitOptional<CallableSymbol>(_node.Expression, null);
        }
        Writer2.Append(";");
    }

    /// <summary>
    /// Writes an expression statement; the block around it ends the line.
    /// </summary>
    public override void Visit(ReferenceNode2 _node, object data)
    {
        EmitOptional<CallableSymbol>(_node.TargetRef, null);
        Writer2.Append(";");
    }

    /// <summary>
    /// Writes a binary operation, the operator between its operands; parentheses are nodes of
    /// their own.
    /// </summary>
    public override void Visit(BinaryExpression2 _node, object data)
    {
        EmitOptional<CallableSymbol>(_node.Left, null);
        Writer2.Append(" " + GetOperatorText(_node.Operator.Value) + " ", true);
        EmitOptional<CallableSymbol>(_node.Right, null);
    }

    /// <summary>
    /// Writes an expression in the parentheses its place needs.
    /// </summary>
    public override void Visit(Forwarder _node, object data)
    {
        Writer2.OpenParen();
        EmitOptional<CallableSymbol>(_node.Target, null);
        Writer2.Close();
    }

    /// <summary>
    /// Writes an assignment.
    /// </summary>
    public override void Visit(MaxSizeExpression _node, object data)
    {
        EmitOptional<CallableSymbol>(_node.Rank, null);
        Writer2.Append(" " + GetOperatorText(_node.Sizes.Value) + " ", true);
        EmitOptional<CallableSymbol>(_node.Bound, null);
    }

    /// <summary>
    /// Writes a call: the called member and its arguments, each with its out or ref keyword.
    /// </summary>
    public override void Visit(MemberGroup2 _node, object data)
    {
        EmitOptional<CallableSymbol>(_node.Members, null);
        Writer2.OpenParen();
        EmitDelimitedList<CallableSymbol>(_node.Children, true, ParameterContext);
        Writer2.Close();
    }

    /// <summary>
    /// The C# writer's calls on the source writer. Write puts a token on the current line (the
    /// C++ header writers' Write ends the line); after an opening brace or a constructor's parameter list,
    /// Append() starts the indented lines of the body or of the ": base(...)" clause, and Indent()
    /// ends them again before the closing brace.
    /// </summary>
    private sealed class CSharpTokens
    {
        private readonly SourceWriter writer;

        public CSharpTokens(SourceWriter writer)
        {
            this.writer = writer;
        }

        public static implicit operator SourceWriter(CSharpTokens tokens) => tokens.writer;

        public int Indentation
        {
            get { return writer.IndentLevel; }
            set { writer.IndentLevel = value; }
        }

        public bool SuppressFormatting => writer.SuppressWrap;

        public void Write(string text) => writer.WriteText(text);

        public void Append(string text, bool breakable = false) => writer.Append(text, breakable);

        public void Append() => writer.Indent();

        public void Append(bool soft) => writer.SpaceIfNeeded(soft);

        public void Append(int level) => writer.MarkBreak(level);

        public void Space() => writer.Space();

        public void NewLine() => writer.FlushPending();

        public void EndLine() => writer.EndLine();

        public void OpenBrace() => writer.BeginBraceGroup();

        public void OpenBracket() => writer.BeginBracketGroup();

        public void OpenParen() => writer.BeginParenGroup();

        public void Close() => writer.EndGroup();

        public void Indent() => writer.Outdent();

        public void Indent(bool spaced) => writer.BeginAngleGroup(spaced);

        public void Indent(string prefix, bool append) => writer.PushPrefix(prefix, append);

        public void Undent() => writer.PopPrefix();

        public void Undent(string text, bool breakable) => writer.Append(text, breakable);
    }
}
