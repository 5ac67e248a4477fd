using System.Globalization;
using System.Linq;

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
    /// Writes an if statement; an else branch that is an if again is written as "else if".
    /// </summary>
    public override void Visit(ConditionNode _node, object data)
    {
        Writer2.Append("if ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(_node.Receiver, null);
        Writer2.Append(") ", true);
        EmitEmbeddedStatement(_node.Expression.Target, null);
        if (!_node.Alternative.IsSet) return;

        Writer2.NewLine();
        Writer2.Append("else ", true);
        if (_node.Alternative.Target is ConditionNode)
            _node.Alternative.Target.Accept(this, null);
        else
            EmitEmbeddedStatement(_node.Alternative.Target, null);
    }

    /// <summary>
    /// Writes a for statement: the loop variable (its initial value is kept apart, in Else), the
    /// condition (Then) and the increments; Condition is the body.
    /// </summary>
    public override void Visit(BranchNode _node, object data)
    {
        Writer2.Append("for ", true);
        Writer2.Write("(");
        EmitOptional<ParameterDeclaration>(_node.Guard, null);
        if (_node.Else.IsSet)
        {
            Writer2.Append(" = ", true);
            EmitOptional<CallableSymbol>(_node.Else, null);
        }
        Writer2.Append("; ", true);
        EmitOptional<CallableSymbol>(_node.Then, null);
        Writer2.Append("; ", true);
        EmitDelimitedList<CallableSymbol>(_node.Candidates, true, null);
        Writer2.Append(") ", true);
        EmitEmbeddedStatement(_node.Condition.Target, null);
    }

    /// <summary>
    /// Writes a while statement.
    /// </summary>
    public override void Visit(BlockContainer _node, object data)
    {
        Writer2.Append("while ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(_node.Statements, null);
        Writer2.Append(") ", true);
        EmitEmbeddedStatement(_node.Body.Target, null);
    }

    /// <summary>
    /// Writes a do statement, its condition after the body.
    /// </summary>
    public override void Visit(PairNode2 _node, object data)
    {
        Writer2.Append("do ", true);
        EmitEmbeddedStatement(_node.Statement.Target, null);
        Writer2.Append(" while ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(_node.Expression, null);
        Writer2.Append(");");
    }

    /// <summary>
    /// Writes a switch statement, its sections indented in its braces.
    /// </summary>
    public override void Visit(SwitchNode _node, object data)
    {
        Writer2.Append("switch ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(_node.Selector, null);
        Writer2.Append(") ", true);
        Writer2.Write("{");
        Writer2.Append();
        EmitAll<SwitchSection>(_node.Sections);
        Writer2.Indent();
        Writer2.Write("}");
    }

    /// <summary>
    /// Writes the labels of a switch section, each on its own line, and its statements below them.
    /// </summary>
    public override void Visit(SwitchSection _node, object data)
    {
        foreach (var label in _node.Labels)
        {
            Writer2.NewLine();
            label.Accept(this, null);
        }
        Writer2.Append();
        EmitStatements(_node.Statements, null);
        Writer2.Indent();
    }

    /// <summary>
    /// Writes a case label; one without a value is the default label.
    /// </summary>
    public override void Visit(CaseLabel _node, object data)
    {
        if (!_node.Value.IsSet)
        {
            Writer2.Write("default:");
            return;
        }

        Writer2.Write("case ");
        EmitOptional<CallableSymbol>(_node.Value, null);
        Writer2.Write(":");
    }

    /// <summary>
    /// Writes a break statement.
    /// </summary>
    public override void Visit(EmptyNode2 _node, object data)
    {
        Writer2.Write("break;");
    }

    /// <summary>
    /// Writes a continue statement.
    /// </summary>
    public override void Visit(EmptyNode3 _node, object data)
    {
        Writer2.Write("continue;");
    }

    /// <summary>
    /// Writes a throw statement; one without a value throws the caught exception again.
    /// </summary>
    public override void Visit(lv _node, object data)
    {
        Writer2.Write("throw");
        if (_node.Value.IsSet)
        {
            Writer2.Space();
            EmitOptional<CallableSymbol>(_node.Value, null);
        }
        Writer2.Append(";");
    }

    /// <summary>
    /// Writes a local variable (Second) with its initial value (First).
    /// </summary>
    public override void Visit(PairNode3 _node, object data)
    {
        EmitOptional<ParameterDeclaration>(_node.Second, null);
        if (_node.First.IsSet)
        {
            Writer2.Append(" = ", true);
            EmitOptional<CallableSymbol>(_node.First, null);
        }
        Writer2.Append(";");
    }

    /// <summary>
    /// Writes a comment line, on a line of its own even in minified code.
    /// </summary>
    public override void Visit(NamedNode _node, object data)
    {
        EmitRawLine("// " + _node.Name.Target);
    }

    /// <summary>
    /// Writes a debug block: its statements between "#if DEBUG" and "#endif".
    /// </summary>
    public override void Visit(ListNode3 _node, object data)
    {
        WriteDebugStart();
        EmitStatements(_node.Children.Where(IsEmittable), null);
        WriteDebugEnd();
    }

    /// <summary>
    /// Writes a try statement with its catch clause and finally block, each that it has.
    /// </summary>
    public override void Visit(TryNode _node, object data)
    {
        Writer2.Append("try ", true);
        EmitOptional<ExceptionDocumentation>(_node.TryBody, null);
        if (_node.CatchBody.IsSet)
        {
            Writer2.NewLine();
            Writer2.Append("catch ", true);
            if (_node.CatchVariable.IsSet)
            {
                Writer2.Write("(");
                EmitOptional<ParameterDeclaration>(_node.CatchVariable, null);
                Writer2.Append(") ", true);
            }
            EmitOptional<ExceptionDocumentation>(_node.CatchBody, null);
        }
        if (_node.FinallyBody.IsSet)
        {
            Writer2.NewLine();
            Writer2.Append("finally ", true);
            EmitOptional<ExceptionDocumentation>(_node.FinallyBody, null);
        }
    }

    /// <summary>
    /// Writes a literal.
    /// </summary>
    public override void Visit(ReferenceLeaf _node, object data)
    {
        EmitOptional<ReferenceBase>(_node.target, null);
    }

    /// <summary>
    /// Writes an integer literal, with the U suffix when unsigned (IsReadOnly) and L when long (IsStatic).
    /// </summary>
    public override void Visit(ModifierNode _node, object data)
    {
        Writer2.Write(_node.Timestamp.Value.ToString(CultureInfo.InvariantCulture)
            + (_node.IsReadOnly.Value ? "U" : "") + (_node.IsStatic.Value ? "L" : ""));
    }

    /// <summary>
    /// Writes a real literal in round-trip form: a float with the f suffix, a whole double with ".0".
    /// </summary>
    public override void Visit(RealLiteralNode _node, object data)
    {
        double value = _node.Value.Value;
        if (!_node.IsDouble.Value)
        {
            Writer2.Write(((float)value).ToString("R", CultureInfo.InvariantCulture) + "f");
            return;
        }

        string text = value.ToString("R", CultureInfo.InvariantCulture);
        Writer2.Write(text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text);
    }

    /// <summary>
    /// Writes a string literal; the text is kept escaped as it was written.
    /// </summary>
    public override void Visit(StringLiteralNode _node, object data)
    {
        Writer2.Write("\"" + _node.Text.Target + "\"");
    }

    /// <summary>
    /// Writes a char literal; the text is kept escaped as it was written.
    /// </summary>
    public override void Visit(NameHolder _node, object data)
    {
        Writer2.Write("'" + _node.Names.Target + "'");
    }

    /// <summary>
    /// Writes true or false.
    /// </summary>
    public override void Visit(BoolFlagNode _node, object data)
    {
        Writer2.Write(_node.Enabled.Value ? "true" : "false");
    }

    /// <summary>
    /// Writes null.
    /// </summary>
    public override void Visit(EmptyNode4 _node, object data)
    {
        Writer2.Write("null");
    }

    /// <summary>
    /// Writes a conditional expression; the converter keeps the value when true in ElsePart and the
    /// value when false in ThenPart.
    /// </summary>
    public override void Visit(TernaryOperation _node, object data)
    {
        EmitOptional<CallableSymbol>(_node.Condition, null);
        Writer2.Append(" ? ", true);
        EmitOptional<CallableSymbol>(_node.ElsePart, null);
        Writer2.Append(" : ", true);
        EmitOptional<CallableSymbol>(_node.ThenPart, null);
    }

    /// <summary>
    /// Writes a cast.
    /// </summary>
    public override void Visit(ReferenceExpression _node, object data)
    {
        Writer2.OpenParen();
        EmitOptional<LookupResult>(_node.Reference, null);
        Writer2.Close();
        EmitOptional<CallableSymbol>(_node.Inner, null);
    }

    /// <summary>
    /// Writes a unary operation, the operator before its operand, or behind it for a postfix ++ or --.
    /// </summary>
    public override void Visit(PropertyAccessor _node, object data)
    {
        var kind = _node.AccessorKind.Value;
        var postfix = kind == UnaryOperator.PostIncrement || kind == UnaryOperator.PostDecrement;
        string text;
        switch (kind)
        {
            case UnaryOperator.Negate: text = "-"; break;
            case UnaryOperator.Plus: text = "+"; break;
            case UnaryOperator.Not: text = "!"; break;
            case UnaryOperator.Complement: text = "~"; break;
            case UnaryOperator.PreIncrement: case UnaryOperator.PostIncrement: text = "++"; break;
            case UnaryOperator.PreDecrement: case UnaryOperator.PostDecrement: text = "--"; break;
            default: throw ContextErrors.Unmatched(kind);
        }

        if (!postfix) Writer2.Write(text);
        EmitOptional<CallableSymbol>(_node.Value, null);
        if (postfix) Writer2.Write(text);
    }

    /// <summary>
    /// Writes an indexing: the array (RightOperand), then the index (LeftOperand) in brackets.
    /// </summary>
    public override void Visit(BinaryOperation _node, object data)
    {
        EmitOptional<CallableSymbol>(_node.RightOperand, null);
        Writer2.OpenBracket();
        EmitOptional<CallableSymbol>(_node.LeftOperand, null);
        Writer2.Close();
    }

    /// <summary>
    /// Writes an object creation.
    /// </summary>
    public override void Visit(OverloadSet3 _node, object data)
    {
        Writer2.Write("new ");
        EmitOptional<TypeReference>(_node.Source, null);
        Writer2.OpenParen();
        EmitDelimitedList<CallableSymbol>(_node.Alternatives, true, null);
        Writer2.Close();
    }

    /// <summary>
    /// Writes an array creation: with a length (Receiver) and a "[]" for each further rank (Position),
    /// or with an initializer of the element type Result.
    /// </summary>
    public override void Visit(CompositeExpression _node, object data)
    {
        Writer2.Write("new ");
        EmitOptional<LookupResult>(_node.Result, null);
        if (_node.Receiver.IsSet)
        {
            Writer2.OpenBracket();
            EmitOptional<CallableSymbol>(_node.Receiver, null);
            Writer2.Close();
            for (var i = 0; i < _node.Position.Value; i++)
                Writer2.Write("[]");
            return;
        }

        Writer2.Append("[] { ", true);
        EmitDelimitedList<CallableSymbol>(_node.Arguments, true, null);
        Writer2.Write(" }");
    }

    /// <summary>
    /// Writes an array type.
    /// </summary>
    public override void Visit(ArrayTypeReference _node, object data)
    {
        EmitOptional<LookupResult>(_node.Element, null);
        Writer2.Write("[]");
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
