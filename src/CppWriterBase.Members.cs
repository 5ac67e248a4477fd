using System;
using System.Collections.Generic;
using System.Linq;

internal abstract partial class CppWriterBase
{
    /// <summary>
    /// Passed to the type of a declared variable, which is then written as T::ptr.
    /// </summary>
    protected static readonly object DeclarationContext = new object();

    private readonly Stack<NameProvider> renamingStyles = new Stack<NameProvider>();

    private CppTokens tokens;

    /// <summary>
    /// The source writer as the C++ writer calls it (see <see cref="CppTokens"/>); the header
    /// writers deriving from it call the source writer itself.
    /// </summary>
    private new CppTokens Writer2 => tokens ??= new CppTokens(base.Writer2);

    /// <summary>
    /// Turns renaming off: names come from the naming style of their own project
    /// (<see cref="DefaultNameProvider"/>) until the matching <see cref="ExitNoRename"/>. Calls nest.
    /// </summary>
    protected void EnterNoRename()
    {
        renamingStyles.Push(Style);
        Style = new DefaultNameProvider();
    }

    protected void ExitNoRename()
    {
        if (renamingStyles.Count > 0)
            Style = renamingStyles.Pop();
    }

    /// <summary>
    /// The documentation of a getter describes its return value, that of a setter its parameter.
    /// </summary>
    protected static object GetterTypeHint => ReturnContext;

    protected static object SetterTypeHint => ParameterContext;

    /// <summary>
    /// A static field with a computed initializer is held lazily.
    /// </summary>
    protected static object StaticFieldTypeHint => LazyContext;

    /// <summary>
    /// The type of a constant is written in its constant form (a string constant as String).
    /// </summary>
    protected static object ConstantTypeHint => StringContext;

    protected static object ConstTypeContext => StringContext;

    /// <summary>
    /// What a type is written for: a return value or a parameter.
    /// </summary>
    protected static class TypeUsage
    {
        public static object Return => ReturnContext;

        public static object Parameter => ParameterContext;
    }

    /// <summary>
    /// Writes the attribute macros of a member; the C++ header writers call it under these names.
    /// </summary>
    protected void EmitAttributes(IEnumerable<AttributedSymbol> attributes, bool newLine, Func<AttributedSymbol, bool> filter = null)
    {
        WriteAttributeMacros(attributes, newLine, filter);
    }

    protected void WriteAttributes(IEnumerable<AttributedSymbol> attributes, bool newLine, Func<AttributedSymbol, bool> filter = null)
    {
        WriteAttributeMacros(attributes, newLine, filter);
    }

    /// <summary>
    /// Writes what follows a member's parameter list: const, noexcept, override or final, "= 0".
    /// </summary>
    protected void EmitMemberSuffix(Symbol member, bool specifier = true, bool? accessor = null)
    {
        WriteSignatureSuffix(member, specifier, accessor);
    }

    protected void WriteTrailingQualifiers(Symbol member, bool specifier = true, bool? accessor = null)
    {
        WriteSignatureSuffix(member, specifier, accessor);
    }

    /// <summary>
    /// Writes the native code block of a declaration; compact output gets no banner comment.
    /// </summary>
    protected void EmitCustomCode(Guid id, NativeBlockPlacement kind, bool compact)
    {
        WriteNativeBlock(id, kind, compact);
    }

    protected void WriteGuid(Guid id, NativeBlockPlacement kind, bool compact)
    {
        WriteNativeBlock(id, kind, compact);
    }

    protected void EmitTemplateParameters(ItemList<NamespaceNode2> parameters)
    {
        WriteTemplateHeader(parameters);
    }

    /// <summary>
    /// Writes the copy constructor and copy assignment operator of a struct.
    /// </summary>
    protected void EmitStructOperators(StructDeclaration type)
    {
        WriteCopyMembers(type);
    }

    protected List<TypeReference> GetBaseTypes(TypeSymbol2 type)
    {
        return GetEmittedBaseTypes(type);
    }

    protected void WriteConstructorBody(ConstructorInitializer constructor)
    {
        WriteConstructor(constructor);
    }

    /// <summary>
    /// The name of the value parameter of a property setter.
    /// </summary>
    protected string GetSetterParameterName(ValueNode2 property)
    {
        return "value";
    }

    /// <summary>
    /// Closes the section the last member opened, ending the minified Internals section; runs after
    /// the members of a type.
    /// </summary>
    protected void EmitPendingMembers()
    {
        EndInternalSection();
        currentSection = null;
    }

    protected void WriteDeferredMembers()
    {
        EmitPendingMembers();
    }

    /// <summary>
    /// The static fields that get a static initializer function: those whose initializer runs at
    /// start-up.
    /// </summary>
    protected List<OwnerScope> GetStaticInitFields(DeclarationBase type)
    {
        return GetFields(type).Where(field => field.IsStatic && CodeExtensions.GetInitializerKind(field) == InitializerKind.Computed).ToList();
    }

    protected List<OwnerScope> CollectStaticInitializers(DeclarationBase type)
    {
        return GetStaticInitFields(type);
    }

    /// <summary>
    /// Visits each item with the same state, as documentation parameters get their common width.
    /// </summary>
    protected void EmitEach<T>(IEnumerable<T> items, object state) where T : VisitableNode
    {
        foreach (T item in items)
            item.Accept(this, state);
    }

    /// <summary>
    /// Writes a preformatted documentation block between its opening and closing command lines.
    /// </summary>
    protected void EmitDocLines(TextFilterNode node, string begin, string end)
    {
        Writer2.EnsureNewLine();
        Writer2.WriteLine(begin);
        foreach (string line in SourceWriter.SplitLines(node.Text.RawValue ?? ""))
            Writer2.WriteLine(FormatToken(line, true));
        Writer2.WriteLine(end);
    }

    /// <summary>
    /// Writes an integer literal. A 64-bit value gets the long suffix. The most negative value has
    /// no positive literal of its width: a 64-bit one is written as the negated unsigned literal
    /// (wrapping to the same bits), a 32-bit one as one more than it, minus one.
    /// </summary>
    protected void EmitIntegerWithSuffix(ModifierNode node, string minValueSuffix, string longSuffix, bool isMinValue, bool isLong)
    {
        long value = node.Timestamp.StoredValue;
        string text = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (isMinValue && isLong)
            Writer2.Write(text + minValueSuffix);
        else if (isMinValue)
            Writer2.Write("(" + (value + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + " - 1)");
        else
            Writer2.Write(isLong ? text + longSuffix : text);
    }

    /// <summary>
    /// Writes a real literal in invariant round-trip form: a float with <paramref name="floatSuffix"/>,
    /// a double with <paramref name="doubleSuffix"/> (null for none). With <paramref name="needsPoint"/>,
    /// a whole number gets ".0", as C++ reads 1f as no number.
    /// </summary>
    protected void EmitDoubleWithSuffix(RealLiteralNode node, string floatSuffix, string doubleSuffix, bool needsPoint)
    {
        bool isDouble = node.IsDouble.StoredValue;
        double value = node.Value.StoredValue;
        string text = isDouble ? value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)
                               : ((float)value).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        if (needsPoint && text.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0)
            text += ".0";
        Writer2.Write(text + (isDouble ? doubleSuffix : floatSuffix));
    }

    /// <summary>
    /// The text of a string literal as it is written. The model carries no setting that hides
    /// literal text, so the escaped text is written as it stands.
    /// </summary>
    protected string MaybeObfuscateName(string text)
    {
        return text;
    }

    /// <summary>
    /// Writes a value passed where <paramref name="type"/> is expected (an argument, a returned
    /// value). A primitive value of another primitive type is converted with static_cast, as the
    /// writer does for sizes and indexes; <paramref name="forceCast"/> casts to any target type,
    /// written in the form a value of it is held in (a class through its pointer, Ptr&lt;T&gt;).
    /// </summary>
    protected void WriteOperand(CallableSymbol value, LookupResult type, bool parenthesize, bool forceCast)
    {
        LookupResult actual = value.ReturnType;
        bool cast = type != null && (forceCast || type is Defaults && actual is Defaults && !actual.Matches(type));
        if (parenthesize)
            Writer2.OpenParen();
        if (cast)
        {
            Writer2.Write("static_cast");
            Writer2.OpenAngle(true);
            type.Accept(this, PassingMode.Out);
            Writer2.CloseBracket();
            Writer2.OpenParen();
        }
        value.Accept(this, null);
        if (cast)
            Writer2.CloseBracket();
        if (parenthesize)
            Writer2.CloseBracket();
    }

    /// <summary>
    /// Writes a simple name: a parameter or local by its name, a member of the enclosing type by
    /// its field name, a type by its class name, a property by its accessor; a called name's type
    /// arguments after it.
    /// </summary>
    public override void Visit(TypeArgument node, object options)
    {
        Writer2.Write(GetAccessName(node, NameFormatting.Format<DeferredMember>(Style, node.Argument)));
        WriteTypeArgs(node.Arguments);
    }

    /// <summary>
    /// The name by which a body uses a member. A property is declared as its accessors, so it is
    /// assigned through Set{Name}, to which the assignment passes the value, and read through
    /// Get{Name}() ({Name}() for a plain one), as the header writers declare them.
    /// </summary>
    private string GetAccessName(CallableSymbol node, string name)
    {
        var property = node.Owner2 as ValueNode2;
        if (property == null)
            return name;
        if (IsSetterCall(node) && node != rereadProperty)
            return "Set" + name;
        return (property.IsSimple ? name : "Get" + name) + "()";
    }

    /// <summary>
    /// True for a property that an assignment, an increment or a decrement sets: it is written as
    /// the setter's call.
    /// </summary>
    private static bool IsSetterCall(CallableSymbol target)
    {
        return (target.IsExported || target.Parent is PropertyAccessor unary && unary.AccessorKind.StoredValue >= UnaryOperator.PreIncrement) && target.Owner2 is ValueNode2;
    }

    /// <summary>
    /// The property that <see cref="WriteSetterValue"/> writes again, read through its getter.
    /// </summary>
    private CallableSymbol rereadProperty;

    /// <summary>
    /// Writes, in parentheses, the value that a compound assignment, an increment or a decrement
    /// passes to the setter of <paramref name="property"/>: its getter's value, the operator, then
    /// the operand (in parentheses where it binds more loosely) or, for none, 1. Size += 3 is
    /// written SetSize(GetSize() + 3), Size++ SetSize(GetSize() + 1).
    /// </summary>
    private void WriteSetterValue(CallableSymbol property, string operatorText, CallableSymbol operand)
    {
        Writer2.OpenParen();
        rereadProperty = property;
        property.Accept(this, null);
        rereadProperty = null;
        Writer2.Write(" " + operatorText + " ", true);
        if (operand == null)
            Writer2.Write("1");
        else
            WriteOperand(operand, null, operand is BinaryExpression2 || operand is TernaryOperation || operand is MaxSizeExpression || operand is ForwardingSymbol, false);
        Writer2.CloseBracket();
    }

    /// <summary>
    /// Writes an expression statement on a line of its own.
    /// </summary>
    public override void Visit(ReferenceNode2 node, object options)
    {
        EmitOptional<CallableSymbol>(node.TargetRef, null);
        Writer2.WriteLine(";");
    }

    /// <summary>
    /// Writes a binary operation, the operator between its operands; parentheses are nodes of
    /// their own.
    /// </summary>
    public override void Visit(BinaryExpression2 node, object options)
    {
        EmitOptional<CallableSymbol>(node.Left, null);
        Writer2.Write(" " + GetOperatorText(node.Operator.Data) + " ", true);
        EmitOptional<CallableSymbol>(node.Right, null);
    }

    /// <summary>
    /// Writes an expression in the parentheses its place needs.
    /// </summary>
    public override void Visit(Forwarder node, object options)
    {
        Writer2.OpenParen();
        EmitOptional<CallableSymbol>(node.Target, null);
        Writer2.CloseBracket();
    }

    /// <summary>
    /// Writes an assignment; the value is written as one passed where the target's type is expected,
    /// in parentheses after the setter of a property, with the getter's value for a compound one.
    /// </summary>
    public override void Visit(MaxSizeExpression node, object options)
    {
        EmitOptional<CallableSymbol>(node.Rank, null);
        bool setter = IsSetterCall(node.Rank.Value);
        if (setter && node.Sizes.Data != AssignOperator.Assign)
        {
            WriteSetterValue(node.Rank.Value, GetOperatorText(node.Sizes.Data).TrimEnd('='), node.Bound.Value);
            return;
        }
        if (!setter)
            Writer2.Write(" " + GetOperatorText(node.Sizes.Data) + " ", true);
        WriteOperand(node.Bound.Value, node.Rank.Value.ReturnType, setter, false);
    }

    /// <summary>
    /// Writes a call: the called member, then each argument against the parameter of the chosen
    /// overload at its place (after an extension method's receiver), as a constructor call does.
    /// </summary>
    public override void Visit(MemberGroup2 node, object options)
    {
        EmitOptional<CallableSymbol>(node.Members, null);
        Writer2.OpenParen();
        IContainer container = node.Scope5.Container;
        int offset = container != null && container.HasImplicitParameter ? 1 : 0;
        for (int i = 0; i < node.Children.Count; i++)
        {
            if (i > 0)
            {
                Writer2.Write(",");
                Writer2.BreakHint(600);
                Writer2.WriteSpaceIf(true);
            }
            else
                Writer2.BreakHint(600);

            LookupResult parameterType = container != null && i + offset < container.Parameters.Count ? container.Parameters[i + offset].Type.Value : null;
            WriteOperand(node.Children[i], parameterType, false, false);
        }
        Writer2.CloseBracket();
    }

    /// <summary>
    /// Writes a member access: the qualifier with its type arguments, then a static member and a
    /// member of the base type through "::", an instance member through the qualifier type's
    /// operator ("->" on the pointer to a class, "." on a value), with the declaring type before
    /// the name where <see cref="WriteQualifier"/> needs it; a property by its accessor; a called
    /// member's type arguments after the name.
    /// </summary>
    public override void Visit(NamedReference node, object options)
    {
        EmitOptional<CallableSymbol>(node.Qualifier, null);
        WriteTypeArgs(node.Arguments);
        Symbol member = node.namedMembers.OptionalItem;
        Writer2.Write(member != null && member.IsStatic || node.Qualifier.Value is LazyEvaluatedExpression ? "::" : CodeExtensions.GetMemberAccessOperator(node.Qualifier.Value.ReturnType));
        WriteQualifier(node);
        Writer2.Write(GetAccessName(node, NameFormatting.Format<Symbol>(Style, node.namedMembers)));
        WriteTypeArgs(node.MemberArguments);
    }

    /// <summary>
    /// Writes an if statement; an else branch that is an if statement again continues the chain
    /// on the same line, as "else if".
    /// </summary>
    public override void Visit(ConditionNode node, object options)
    {
        Writer2.Write("if ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(node.Receiver, null);
        Writer2.WriteLine(")");
        EmitEmbeddedStatement(node.Expression.Value, null);
        if (!node.Alternative.HasValue)
            return;
        Writer2.NewLine();
        if (node.Alternative.Value is ConditionNode)
        {
            Writer2.Write("else ", true);
            node.Alternative.Value.Accept(this, null);
            return;
        }
        Writer2.WriteLine("else");
        EmitEmbeddedStatement(node.Alternative.Value, null);
    }

    /// <summary>
    /// Writes a for statement: the loop variable with its initial value, the condition and the
    /// increments.
    /// </summary>
    public override void Visit(BranchNode node, object options)
    {
        Writer2.Write("for ", true);
        Writer2.Write("(");
        EmitOptional<ParameterDeclaration>(node.Guard, DeclarationContext);
        if (node.Else.HasValue)
        {
            Writer2.Write(" = ", true);
            WriteOperand(node.Else.Value, node.Guard.Value.Type.Value, false, false);
        }
        Writer2.Write("; ", true);
        EmitOptional<CallableSymbol>(node.Then, null);
        Writer2.Write("; ", true);
        for (int i = 0; i < node.Candidates.Count; i++)
        {
            if (i > 0)
                Writer2.Write(", ", true);
            node.Candidates[i].Accept(this, null);
        }
        Writer2.WriteLine(")");
        EmitEmbeddedStatement(node.Condition.Value, null);
    }

    /// <summary>
    /// Writes a while statement.
    /// </summary>
    public override void Visit(BlockContainer node, object options)
    {
        Writer2.Write("while ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(node.Statements, null);
        Writer2.WriteLine(")");
        EmitEmbeddedStatement(node.Body.Value, null);
    }

    /// <summary>
    /// Writes a do statement, its condition after the body.
    /// </summary>
    public override void Visit(PairNode2 node, object options)
    {
        Writer2.WriteLine("do");
        EmitEmbeddedStatement(node.Statement.Value, null);
        Writer2.NewLine();
        Writer2.Write("while ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(node.Expression, null);
        Writer2.WriteLine(");");
    }

    /// <summary>
    /// Writes a switch statement: each section's labels, then its statements indented below them.
    /// </summary>
    public override void Visit(SwitchNode node, object options)
    {
        Writer2.Write("switch ", true);
        Writer2.Write("(");
        EmitOptional<CallableSymbol>(node.Selector, null);
        Writer2.WriteLine(")");
        Writer2.Write("{");
        Writer2.Indent();
        EmitAll<SwitchSection>(node.Sections);
        Writer2.Unindent();
        Writer2.WriteLine("}");
    }

    public override void Visit(SwitchSection node, object options)
    {
        EmitAll<CaseLabel>(node.Labels);
        Writer2.Indent();
        EmitStatements(node.Statements.Where(IsEmittable), null);
        Writer2.Unindent();
    }

    /// <summary>
    /// Writes a case label; a label without a value is the default label.
    /// </summary>
    public override void Visit(CaseLabel node, object options)
    {
        if (node.Value.HasValue)
        {
            Writer2.Write("case ", true);
            node.Value.Value.Accept(this, null);
            Writer2.WriteLine(":");
        }
        else
            Writer2.WriteLine("default:");
    }

    /// <summary>
    /// Writes a break statement.
    /// </summary>
    public override void Visit(EmptyNode2 node, object options)
    {
        Writer2.WriteLine("break;");
    }

    /// <summary>
    /// Writes a continue statement.
    /// </summary>
    public override void Visit(EmptyNode3 node, object options)
    {
        Writer2.WriteLine("continue;");
    }

    /// <summary>
    /// Writes a throw statement; one without a value throws the caught exception again. A new
    /// object is thrown by value (its creation is written without CODEX_NEW), as the catch takes
    /// it by reference.
    /// </summary>
    public override void Visit(lv node, object options)
    {
        Writer2.Write("throw");
        if (node.Value.HasValue)
        {
            Writer2.WriteSpace();
            node.Value.Value.Accept(this, null);
        }
        Writer2.WriteLine(";");
    }

    /// <summary>
    /// Writes a local variable, declared as a foreach variable is, with its initial value.
    /// </summary>
    public override void Visit(PairNode3 node, object options)
    {
        EmitOptional<ParameterDeclaration>(node.Second, DeclarationContext);
        if (node.First.HasValue)
        {
            Writer2.Write(" = ", true);
            WriteOperand(node.First.Value, node.Second.Value.Type.Value, false, false);
        }
        Writer2.WriteLine(";");
    }

    /// <summary>
    /// Writes a comment line of a body.
    /// </summary>
    public override void Visit(NamedNode node, object options)
    {
        EmitRawLine("// " + node.Name.Value);
    }

    /// <summary>
    /// Writes a block of debug-only code between the debug markers.
    /// </summary>
    public override void Visit(ListNode3 node, object options)
    {
        WriteDebugStart();
        EmitStatements(node.Children.Where(IsEmittable), null);
        WriteDebugEnd();
    }

    /// <summary>
    /// Writes a literal: the literal node it wraps.
    /// </summary>
    public override void Visit(ReferenceLeaf node, object options)
    {
        EmitOptional<ReferenceBase>(node.target, null);
    }

    public override void Visit(BoolFlagNode node, object options)
    {
        Writer2.Write(node.Enabled.StoredValue ? "true" : "false");
    }

    /// <summary>
    /// Writes "this"; it has no visitor of its own and is visited as a callable.
    /// </summary>
    public override void Visit(CallableSymbol node, object options)
    {
        if (node is ThisExpression)
            Writer2.Write("this");
    }

    /// <summary>
    /// Writes "base" as the name of the base type, which the member access qualifies with "::".
    /// </summary>
    public override void Visit(LazyEvaluatedExpression node, object options)
    {
        WriteTypeName((TypeReference)node.ReturnType);
    }

    /// <summary>
    /// Writes a conditional expression; the converter holds the value if true in ElsePart.
    /// </summary>
    public override void Visit(TernaryOperation node, object options)
    {
        EmitOptional<CallableSymbol>(node.Condition, null);
        Writer2.Write(" ? ", true);
        EmitOptional<CallableSymbol>(node.ElsePart, null);
        Writer2.Write(" : ", true);
        EmitOptional<CallableSymbol>(node.ThenPart, null);
    }

    /// <summary>
    /// Writes a cast as a static_cast to the target type.
    /// </summary>
    public override void Visit(ReferenceExpression node, object options)
    {
        WriteOperand(node.Inner.Value, node.Reference.Value, false, true);
    }

    /// <summary>
    /// Writes a unary operation, the operator before its operand or, for a post-increment or
    /// post-decrement, after it; the increment or decrement of a property as its setter's call.
    /// </summary>
    public override void Visit(PropertyAccessor node, object options)
    {
        string text = node.AccessorKind.StoredValue switch
        {
            UnaryOperator.Negate => "-",
            UnaryOperator.Plus => "+",
            UnaryOperator.Not => "!",
            UnaryOperator.Complement => "~",
            UnaryOperator.PreIncrement or UnaryOperator.PostIncrement => "++",
            _ => "--",
        };
        if (IsSetterCall(node.Value.Value))
        {
            node.Value.Value.Accept(this, null);
            WriteSetterValue(node.Value.Value, text.Substring(1), null);
            return;
        }
        if (!node.IsSetterOrInit)
            Writer2.Write(text);
        EmitOptional<CallableSymbol>(node.Value, null);
        if (node.IsSetterOrInit)
            Writer2.Write(text);
    }

    /// <summary>
    /// Writes an array created from an initializer list: the array type, then its items in braces.
    /// </summary>
    protected void WriteArrayInitializer(CompositeExpression node)
    {
        Writer2.Write(MapRuntimeTypeName("Array"));
        Writer2.OpenAngle(true);
        EmitOptional<LookupResult>(node.Result, null);
        Writer2.CloseBracket();
        Writer2.Write("{");
        for (int i = 0; i < node.Arguments.Count; i++)
        {
            if (i > 0)
                Writer2.Write(", ", true);
            node.Arguments[i].Accept(this, null);
        }
        Writer2.Write("}");
    }

    /// <summary>
    /// Writes what opens the braces of a try statement placed in a block of its own. For a finally
    /// body (C++ has none) that is a guard holding the body in a lambda, which runs it when the
    /// braces are left, normally or by an exception. The guard is not named finally: a variable is
    /// in scope in its own initializer, where it would hide the function.
    /// </summary>
    protected void WriteBlockPrologue(BlockContext placement, TryNode node)
    {
        if (placement != BlockContext.Finally)
            return;
        Writer2.Write("auto finally_ = ");
        Writer2.Write(MapRuntimeTypeName("finally"));
        Writer2.WriteLine("([&]()");
        Writer2.WriteLine("{");
        Writer2.Indent();
        EmitStatements(node.Cleanup.Value.Children.Where(IsEmittable), null);
        Writer2.Unindent();
        Writer2.WriteLine("});");
    }

    /// <summary>
    /// The C++ writer's calls on the source writer: Write puts a token on the current line and
    /// WriteLine ends the line after it (the header writers' Write ends the line).
    /// </summary>
    private sealed class CppTokens
    {
        private readonly SourceWriter writer;

        public CppTokens(SourceWriter writer)
        {
            this.writer = writer;
        }

        public string LinePrefix
        {
            get { return writer.CurrentLine; }
            set { writer.CurrentLine = value; }
        }

        public bool IsMinified => writer.SuppressWrap;

        public int LineCount => writer.LineCount;

        public void Write(string text) => writer.WriteText(text);

        public void Write(string text, bool breakable) => writer.Append(text, breakable);

        public void WriteLine(string text) => writer.WriteLine(text, false);

        public void WriteFormat(string text, params object[] value) => writer.WriteFormat(text, value);

        public void WriteSpace() => writer.Space();

        public void WriteSpaceIf(bool soft) => writer.SpaceIfNeeded(soft);

        public void NewLine() => writer.FlushPending();

        public void EnsureNewLine() => writer.FlushPending();

        public void EnsureBlankLines(int count) => writer.WriteBlankLines(count);

        public void WriteRule(char ch) => writer.PadToWidth(ch);

        public void BreakHint(int level) => writer.MarkBreak(level);

        public void OpenParen() => writer.BeginParenGroup();

        public void OpenAngle(bool spaced) => writer.BeginAngleGroup(spaced);

        public void OpenSquare() => writer.BeginBracketGroup();

        public void CloseBracket() => writer.EndGroup();

        public void Indent() => writer.Indent();

        public void Unindent() => writer.Outdent();
    }
}
