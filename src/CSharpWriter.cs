/*
 * Renders a tree of declaration, expression and documentation nodes as C# source text, with one
 * Visit overload per node kind writing keywords, names and punctuation to Writer2. The
 * type-declaration visitors set currentScope while they write their body and clear it afterwards.
 * Member visitors do the same through startNewLine and endLine, so writeTypeCref can resolve names
 * against the declaration being written. Passing VisitedToken as data to a type visitor writes
 * only that node's header. Members for which IsStyledNode holds are kept out of the ordinary
 * regions and written together in a trailing minified region.
 */
using System;
using System.IO;
using System.Linq;

internal sealed partial class CSharpWriter : SourceWriterBase
{
    /// <summary>
    /// Sentinel compared by reference. When the class, delegate, enum, interface or struct visitor
    /// receives it as data, that visitor writes only the node's Header and returns without writing
    /// the declaration.
    /// </summary>
    public static readonly object VisitedToken = new object();

    /// <summary>
    /// Set by the HeaderNode visitor. Until then, startNewLine passes every member to
    /// EmitUnwrapped, whatever that member's root is.
    /// </summary>
    private bool headerWritten;
    /// <summary>
    /// Declaration being written, used by writeTypeCref to search for a shorter name that still
    /// resolves to the same node. It is reset to null when a type declaration or a member finishes.
    /// </summary>
    private ContextBase currentScope;

    #region Constructor

    internal CSharpWriter(TextWriter tw, GenerationContext conf)
        : base(tw, conf)
    {
    }

    #endregion

    #region Serialization

    public override void Visit(AttributedSymbol _node, object data)
    {
        // A resolved attribute type is written by its styled name; otherwise the raw target text
        // is used as it stands.
        var type = _node.AttributeTable.Resolved;
        var name = type == null ? _node.AttributeTable.Target : Style.GetName(type, false);

        // Drops the nine-character Attribute suffix, so ObsoleteAttribute is written as Obsolete;
        // a name that is exactly Attribute becomes empty.
        if (name.EndsWith("Attribute")) name = name.Substring(0, name.Length - 9);

        Writer2.Write(name);

        // Parentheses and arguments appear only when arguments were set, so an attribute without
        // them is written bare.
        if (_node.Members.IsSet)
        {
            Writer2.OpenParen();
            EmitDelimitedList<CallableSymbol>(_node.Members, true, null);
            Writer2.Close();
        }
    }

    public override void Visit(ClassSymbol2 _node, object data)
    {
        // Header-only pass: the HeaderNode visitor writes the header and the class itself is
        // skipped.
        if (data == VisitedToken)
        {
            _node.Header.Accept(this, null);
            return;
        }

        // The scope stays set while attributes, base types and members are written, so name
        // lookups inside them see this class; it is cleared at the end.
        currentScope = _node;
        EmitNode(_node.ImplementsList);
        writeAttributes(_node.Attributes, false);
        writeModifiers(_node.Modifiers.Value);
        writePartial(_node);

        var termName = Style.GetName(_node, false);
        // When every method is flagged, Extensions is appended to the name, so a class styled as
        // String is written as StringExtensions.
        if (_node.AllMethodsFlagged)
            termName += "Extensions";

        Writer2.Write("class ");
        Writer2.Write(termName);

        // Order follows C# syntax: type parameters, then the base list, then where clauses, all
        // before the opening brace.
        writeTypeParameters(_node.ChildNodes);
        writeBaseTypes(_node.BaseTypes);
        writeConstraints(_node);
        Writer2.EndLine();
        Writer2.OpenBrace();
        Writer2.Append();
        // Sections holding unstyled members are written first, followed by one Internals region
        // for styled members; see writeRegions.
        writeRegions(_node.AttributeLists);
        Writer2.Indent();
        Writer2.Close();
        currentScope = null;
    }

    public override void Visit(HeaderNode _node, object data)
    {
        // Set before anything is written, so later startNewLine calls stop routing members through
        // EmitUnwrapped.
        headerWritten = true;
        // The header comment comes first, then a using directive for each parameter, then the
        // optional namespace block.
        WriteHeaderComment(Writer2, "// ");
        EmitAll<TypeOperand>(_node.Parameters);
        EmitOptional<NameSet>(_node.Modifiers, null);
    }

    public override void Visit(EmptyMember _node, object data)
    {
        // startNewLine has already written the separator, attributes and modifiers; this adds
        // const Type Name = value;.
        startNewLine(_node);

        Writer2.Write("const ");
        EmitOptional<LookupResult>(_node.Scope4, null);
        Writer2.Space();
        Writer2.Write(Style.GetName(_node));
        Writer2.Append(" = ", true);
        EmitOptional<CallableSymbol>(_node.Arguments, null);
        Writer2.Append(";");

        // endLine also clears currentScope, so no member leaves a scope behind for the next one.
        endLine();
    }

    public override void Visit(ConstructorInitializer _node, object data)
    {
        startNewLine(_node);
        var owner = _node.Owner;
        // The constructor takes its owner's styled name when the owner is known; otherwise the raw
        // name text is written.
        Writer2.Write(
            owner == null
                ? _node.Name.Target
                : Style.GetName(owner, false));
        Writer2.OpenParen();
        EmitDelimitedList<ParameterDeclaration>(_node.MemberSet, true, null);
        Writer2.Close();
        Writer2.NewLine();

        // With styling on, the initializer and body are written minified. BeginMinify and
        // EndMinify must stay paired across both steps.
        if (HasStyle)
            BeginMinify();

        // None writes no initializer. This and Base write : this(...) or : base(...) with the base
        // arguments, and any other value throws.
        if (_node.Initializer.Value != InitializerKind.None)
        {
            Writer2.Append();
            Writer2.Append(": ", true);
            switch (_node.Initializer.Value)
            {
                case InitializerKind.This: Writer2.Write("this"); break;
                case InitializerKind.Base: Writer2.Write("base"); break;
                default: throw ContextErrors.Unmatched(_node.Initializer.Value);
            }

            Writer2.OpenParen();
            EmitDelimitedList<CallableSymbol>(_node.BaseArguments, true, null);
            Writer2.Close();
            Writer2.Indent();
        }

        EmitOptional<ExceptionDocumentation>(_node.Attributes2, null);

        if (HasStyle)
            EndMinify();

        endLine();
    }

    public override void Visit(TypeSymbol3 _node, object data)
    {
        if (data == VisitedToken)
        {
            _node.Header.Accept(this, null);
            return;
        }

        currentScope = _node;
        EmitNode(_node.ImplementsList);
        writeAttributes(_node.Attributes, false);
        writeModifiers(_node.Modifiers.Value);

        // Delegate declaration: return type, name, type parameters and parameter list, closed by a
        // semicolon with no body. Unlike the other type visitors, it writes no partial keyword.
        Writer2.Write("delegate ");

        EmitOptional<LookupResult>(_node.lookup, null);
        Writer2.Space();
        Writer2.Write(Style.GetName(_node, false));
        writeTypeParameters(_node.ChildNodes);

        Writer2.OpenParen();
        EmitDelimitedList<ParameterDeclaration>(_node.modifiers, true, null);
        Writer2.Close();
        Writer2.Append(";");
        currentScope = null;
    }

    public override void Visit(OverloadSet2 _node, object data)
    {
        if (data == VisitedToken)
        {
            _node.Header.Accept(this, null);
            return;
        }

        currentScope = _node;
        EmitNode(_node.ImplementsList);
        writeAttributes(_node.Attributes, false);
        writeModifiers(_node.Modifiers.Value);
        writePartial(_node);

        // An enum takes no type parameters, base list or constraints. Each ConstantExpression in
        // Overloads writes one member line.
        Writer2.Write("enum ");
        Writer2.Append(Style.GetName(_node, false));
        Writer2.OpenBrace();
        Writer2.Append();
        EmitAll<ConstantExpression>(_node.Overloads);
        Writer2.Indent();
        Writer2.Close();
        Writer2.EndLine();
        currentScope = null;
    }

    public override void Visit(ConstantExpression _node, object data)
    {
        startNewLine(_node);

        Writer2.Write(Style.GetName(_node));
        Writer2.Append(" = ", true);
        // The value is written with the integer's ToString. A comma follows every member except
        // the last, so members A = 1 and B = 2 give A = 1, followed by B = 2 with no trailing
        // comma.
        Writer2.Write(_node.IntValue.Value.ToString());
        if (!ObjectTreeUtil.IsLast(_node, null))
            Writer2.Append(",");

        endLine();
    }

    public override void Visit(OwnerScope _node, object data)
    {
        startNewLine(_node);

        EmitOptional<LookupResult>(_node.Scope4, null);
        Writer2.Space();
        Writer2.Write(Style.GetName(_node));

        // The initializer is optional; without it the field is written as Type Name;.
        if (_node.CallableRef.IsSet)
        {
            Writer2.Append(" = ", true);
            EmitOptional<CallableSymbol>(_node.CallableRef, null);
        }

        Writer2.Append(";");
        endLine();
    }

    public override void Visit(AnnotatedNode _node, object data)
    {
        if (data == VisitedToken)
        {
            _node.Header.Accept(this, null);
            return;
        }

        currentScope = _node;
        EmitNode(_node.ImplementsList);
        writeAttributes(_node.Attributes, false);
        writeModifiers(_node.Modifiers.Value);
        writePartial(_node);

        // Interface declaration, built in the same order as a class but without the Extensions
        // suffix.
        Writer2.Write("interface ");
        Writer2.Write(Style.GetName(_node, false));
        writeTypeParameters(_node.ChildNodes);
        writeBaseTypes(_node.BaseTypes);
        writeConstraints(_node);
        Writer2.EndLine();
        Writer2.OpenBrace();
        Writer2.Append();
        writeRegions(_node.AttributeLists);
        Writer2.Indent();
        Writer2.Close();
        Writer2.EndLine();
        currentScope = null;
    }

    public override void Visit(ClassSymbol3 _node, object data)
    {
        // A constructor arrives here too; its own overload writes it.
        if (_node is ConstructorInitializer) return;
        startNewLine(_node);

        EmitOptional<LookupResult>(_node.Scope4, null);
        Writer2.Space();
        Writer2.Write(Style.GetName(_node));
        writeTypeParameters(_node.TypeParameters2);

        Writer2.OpenParen();
        EmitDelimitedList<ParameterDeclaration>(_node.MemberSet, true, null);
        Writer2.Close();

        // A target marked as documented gets a semicolon and no body; otherwise the body is
        // written from the next line.
        if (_node.Attributes2.Target.IsDocumented.Value)
        {
            Writer2.Append(";");
        }
        else
        {
            // Minified only when styling is on and the body has children, so an empty body is
            // always written in normal form.
            var minify = HasStyle && _node.Attributes2.Target.Children.IsSet;
            Writer2.NewLine();
            if (minify) BeginMinify();
            EmitOptional<ExceptionDocumentation>(_node.Attributes2, null);
            if (minify) EndMinify();
        }

        endLine();
    }

    public override void Visit(NameSet _node, object data)
    {
        Writer2.EndLine();
        Writer2.Write("namespace ");
        // The namespace name is normalized before it is written.
        Writer2.Append(_node.Names.Target.Normalize().ToString());
        Writer2.OpenBrace();
        Writer2.Append();

        // Partial items are skipped. Each other item is minified on its own when it is styled, and
        // it receives this call's data unchanged, so a VisitedToken given to the namespace also
        // reaches each type in it.
        foreach (var item in _node.Items.Where(e => !e.IsPartial))
        {
            var minify = IsStyledNode(item);
            if (minify) BeginMinify();
            item.Accept(this, data);
            if (minify) EndMinify();
        }

        Writer2.Indent();
        Writer2.Close();
    }

    public override void Visit(ValueNode2 _node, object data)
    {
        startNewLine(_node);

        EmitOptional<LookupResult>(_node.Scope4, null);
        Writer2.Space();
        Writer2.Write(Style.GetName(_node));

        // An indexer parameter is written in brackets when the property has a value binding.
        if (_node.HasValue)
        {
            Writer2.OpenBracket();
            EmitOptional<ParameterDeclaration>(_node.ValueBinding, null);
            Writer2.Close();
        }

        // An accessor counts as simple when its target is marked as documented; a simple accessor
        // has no body.
        var get = _node.LeftBinding.IsSet;
        var set = _node.RightBinding.IsSet;
        var getIsSimple = get && _node.LeftBinding.Target.IsDocumented.Value;
        var setIsSimple = set && _node.RightBinding.Target.IsDocumented.Value;

        // Compact form when every present accessor is simple. A getter only gives { get; } on the
        // same line, and a property with neither accessor gives { }.
        if ((!get || getIsSimple) && (!set || setIsSimple))
        {
            Writer2.Append(" { ", true);
            if (get) Writer2.Append("get; ", true);
            if (set) Writer2.Append("set; ", true);
            Writer2.Append("}");
        }
        else
        {
            // Otherwise a braced block is written, with accessor bodies emitted through
            // InlineBlockContext.
            Writer2.EndLine();
            Writer2.OpenBrace();
            Writer2.Append();

            if (get)
                if (getIsSimple) Writer2.Undent("get; ", true);
                else
                {
                    Writer2.Write("get");

                    // Under styling, a getter body with more than one child is minified on a new
                    // line; otherwise it stays on the get line.
                    var minify = HasStyle && _node.LeftBinding.Target.Children.Count > 1;
                    if (minify)
                    {
                        Writer2.EndLine();
                        BeginMinify();
                    }
                    else Writer2.Append(true);

                    EmitOptional<ExceptionDocumentation>(_node.LeftBinding, InlineBlockContext);
                    if (minify) EndMinify();
                    Writer2.EndLine();
                }

            if (set)
                if (setIsSimple) Writer2.Append("set;");
                else
                {
                    Writer2.Write("set");

                    // The same rule as for the getter: minify only a multi-child body when styling
                    // is on.
                    var minify = HasStyle && _node.RightBinding.Target.Children.Count > 1;
                    if (minify)
                    {
                        Writer2.EndLine();
                        BeginMinify();
                    }
                    else Writer2.Append(true);

                    EmitOptional<ExceptionDocumentation>(_node.RightBinding, InlineBlockContext);
                    if (minify) EndMinify();
                }

            Writer2.Indent();
            Writer2.Close();
            Writer2.EndLine();
        }

        endLine();
    }

    public override void Visit(AttributeSection _node, object data)
    {
        // With formatting suppressed, every member is written directly: no region markers and no
        // separation of styled members.
        if (Writer2.SuppressFormatting)
        {
            EmitAll<Symbol>(_node.Members);
            return;
        }

        // Styled members are left out here because writeRegions writes them later in the Internals
        // region. A section with no other members writes nothing, not even an empty region.
        var members = _node.Members.Where(isUnstyled).ToArray();
        if (members.Length == 0) return;

        // Every section after the first gets an extra blank line before its region marker.
        if (!ObjectTreeUtil.IsFirst(_node))
        {
            Writer2.NewLine();
            Writer2.EndLine();
        }

        Writer2.NewLine();
        Writer2.Write("#region ");
        Writer2.Append(_node.Name.Target);
        Writer2.EndLine();
        EmitAll<Symbol>(members);
        Writer2.NewLine();
        Writer2.EndLine();
        Writer2.Append("#endregion");
    }

    public override void Visit(StructDeclaration _node, object data)
    {
        if (data == VisitedToken)
        {
            _node.Header.Accept(this, null);
            return;
        }

        currentScope = _node;
        EmitNode(_node.ImplementsList);
        writeAttributes(_node.Attributes, false);
        writeModifiers(_node.Modifiers.Value);
        writePartial(_node);

        Writer2.Write("struct ");
        Writer2.Write(Style.GetName(_node, false));
        writeTypeParameters(_node.ChildNodes);
        writeBaseTypes(_node.BaseTypes);
        writeConstraints(_node);
        Writer2.EndLine();
        Writer2.OpenBrace();
        Writer2.Append();
        // Struct sections come from Regions, whereas the class and interface visitors use
        // AttributeLists.
        writeRegions(_node.Regions);
        Writer2.Indent();
        Writer2.Close();
    }

    public override void Visit(NamespaceNode2 _node, object data)
    {
        // Type parameter with variance: In and Out prefix the keyword, None writes the bare label,
        // and any other value throws.
        switch (_node.Entries.Value)
        {
            case Variance.In: Writer2.Write("in "); break;
            case Variance.Out: Writer2.Write("out "); break;
            case Variance.None: break;
            default: throw ContextErrors.Unmatched(_node.Entries.Value);
        }

        Writer2.Write(_node.Label.Target);
    }

    public override void Visit(TypeOperand _node, object data)
    {
        Writer2.Write("using");
        Writer2.Space();
        // The operand target is cast to string and written as using Name;.
        Writer2.Write((string)_node.Operand.Target);
        Writer2.Append(";");
    }

    public override void Visit(ParameterDeclaration _node, object data)
    {
        // The flag keeps the parameter's attributes on the same line as the parameter.
        writeAttributes(_node.Attributes, true);

        // Value mode writes no keyword; any mode other than the four listed throws.
        switch (_node.ParameterKind.Value)
        {
            case ParameterMode.Out: Writer2.Write("out "); break;
            case ParameterMode.Ref: Writer2.Write("ref "); break;
            case ParameterMode.This: Writer2.Write("this "); break;
            case ParameterMode.Value: break;
            default: throw ContextErrors.Unmatched(_node.ParameterKind.Value);
        }

        EmitOptional<LookupResult>(_node.Type, null);
        // The name may be unset, in which case only the type is written.
        if (_node.Name.IsSet)
        {
            Writer2.Space();
            Writer2.Write(Style.GetName(_node));
        }

        // When set, Modifiers supplies the default value, written as = value.
        if (_node.Modifiers.IsSet)
        {
            Writer2.Append(" = ", true);
            EmitOptional<CallableSymbol>(_node.Modifiers, null);
        }
    }

    public override void Visit(LazyEvaluatedExpression _node, object data)
    {
        // The keyword base is written whatever the node holds.
        Writer2.Write("base");
    }

    public override void Visit(WrappedExpression _node, object data)
    {
        // Writes a conversion of the form expression as Type.
        EmitOptional<CallableSymbol>(_node.Inner, null);
        Writer2.Write(" as ");
        EmitOptional<LookupResult>(_node.Reference, null);
    }

    public override void Visit(LeafNode _node, object data)
    {
        // NoWrap keeps default(Type) from being split across lines.
        BeginNoWrap();
        Writer2.Write("default(");
        EmitOptional<LookupResult>(_node.Reference, null);
        Writer2.Write(")");
        EndNoWrap();
    }

    public override void Visit(CallableSymbol _node, object data)
    {
        // Only as an argument in ParameterContext is the bound parameter's out or ref mode
        // repeated at the call site. Other modes, or an unbound argument, add nothing.
        if (data == ParameterContext)
        {
            var parameter = _node.Parameter;
            if (parameter != null)
            {
                switch (parameter.ParameterKind.Value)
                {
                    case ParameterMode.Out: Writer2.Write("out "); break;
                    case ParameterMode.Ref: Writer2.Write("ref "); break;
                }
            }
        }

        // "this" has no visitor of its own and is visited as a callable only.
        if (_node is ThisExpression) Writer2.Write("this");
        // After any prefix, the rest of the output is left to the base visitor.
        base.Visit(_node, data);
    }

    public override void Visit(ForwardingSymbol _node, object data)
    {
        // Writes a type test of the form expression is Type.
        EmitOptional<CallableSymbol>(_node.Inner, null);
        Writer2.Write(" is ");
        EmitOptional<LookupResult>(_node.TypeMap, null);
    }

    public override void Visit(NamedReference _node, object data)
    {
        // Shortcut for this.Member when the member is a styled node: only the styled member name
        // is written, with no qualifier or dot. The shortcut is not taken when data is a
        // TypeSymbol3.
        if (_node.Qualifier.Target is ThisExpression && !(data is TypeSymbol3))
        {
            var member = _node.namedMembers.Resolved;
            if (member != null && IsStyledNode(member))
            {
                Writer2.Write(Style.GetName(member));
                return;
            }
        }

        // Otherwise the qualifier is written, followed by its type arguments when there are any.
        EmitOptional<CallableSymbol>(_node.Qualifier, null);
        if (!_node.Arguments.IsEmpty)
        {
            Writer2.Indent(true);
            EmitDelimitedList<LookupResult>(_node.Arguments, false, null);
            Writer2.Close();
        }

        Writer2.Append(300);
        Writer2.Write(".");

        // When a scope is passed as data, its formatted name takes the place of the member name,
        // and member type arguments are not written.
        if (data is ContextBase scope)
        {
            Writer2.Write(NameFormatting.Format(Style, scope));
            return;
        }

        Writer2.Write(NameFormatting.Format<Symbol>(Style, _node.namedMembers));
        if (!_node.MemberArguments.IsEmpty)
        {
            Writer2.Indent(true);
            EmitDelimitedList<LookupResult>(_node.MemberArguments, false, null);
            Writer2.Close();
        }
    }

    public override void Visit(TypeArgument _node, object data)
    {
        // A scope passed as data, other than a delegate, is written by its formatted name instead
        // of the argument.
        if (data is ContextBase scope && !(scope is TypeSymbol3))
        {
            Writer2.Write(NameFormatting.Format(Style, scope));
            return;
        }

        var parameter = _node.Argument.Resolved as ParameterDeclaration;
        // A parameter that IsLocalMember reports on is written as value, and its type arguments
        // are skipped.
        if (parameter != null && TypeTestExtensions.IsLocalMember(parameter))
        {
            Writer2.Write("value");
            return;
        }

        Writer2.Write(NameFormatting.Format<DeferredMember>(Style, _node.Argument));
        if (!_node.Arguments.IsEmpty)
        {
            Writer2.Indent(true);
            EmitDelimitedList<LookupResult>(_node.Arguments, false, null);
            Writer2.Close();
        }
    }

    public override void Visit(IdentifiedNode _node, object data)
    {
        // EmitGuidTag receives the region opening and closing markers and a placeholder body line.
        EmitGuidTag(
            _node,
            $"#region {_node.Name} {{{{{{0}}}}}}",
            "#endregion",
            "// TODO: Implement!");
    }

    public override void Visit(CompositeNode _node, object data)
    {
        // Writes foreach (declaration in expression) followed by the embedded statement.
        Writer2.Append("foreach ", true);
        Writer2.Write("(");
        EmitOptional<ParameterDeclaration>(_node.Argument, null);
        Writer2.Write(" in ");
        EmitOptional<CallableSymbol>(_node.Callee, null);
        Writer2.Append(") ", true);
        EmitEmbeddedStatement(_node.Body.Target, null);
    }

    public override void Visit(TypeReference _node, object data)
    {
        // Error and generic-parameter references are written as their raw text, with no type
        // arguments.
        if (_node.IsError || _node.IsGenericParameter)
        {
            Writer2.Write(_node.Reference.Target.ToString());
            return;
        }

        var path = _node.Reference.Target;
        var binftype = _node.Reference.Resolved;

        // Unresolved path: raw text. Global path: global plus the qualified formatted name. Path
        // with more than one part: built from Tail and Slice around the styled name. A single part
        // is just the styled name.
        if (binftype == null)
        {
            Writer2.Write((string)_node.Reference.Target);
        }
        else if (path.IsGlobal)
        {
            Writer2.Write(string.Format("global{0}", NameFormatting.Format(Style, binftype).Qualify()));
        }
        else if (path.Length > 1)
        {
            Writer2.Write((string)path.Tail().Slice(Style.GetName(binftype, false)));
        }
        else
        {
            Writer2.Write(Style.GetName(binftype, false));
        }

        // Type arguments follow only when the reference has elements.
        if (!_node.Elements.IsEmpty)
        {
            Writer2.Indent(true);
            EmitDelimitedList<LookupResult>(_node.Elements, true, null);
            Writer2.Close();
        }
    }

    public override void Visit(Defaults _node, object data)
    {
        // Maps each of the nine listed kinds to its keyword; any other kind throws.
        switch (_node.Kind.Value)
        {
            case PrimitiveKind.Bool: Writer2.Write("bool"); break;
            case PrimitiveKind.Char: Writer2.Write("char"); break;
            case PrimitiveKind.Double: Writer2.Write("double"); break;
            case PrimitiveKind.Float: Writer2.Write("float"); break;
            case PrimitiveKind.Int: Writer2.Write("int"); break;
            case PrimitiveKind.Long: Writer2.Write("long"); break;
            case PrimitiveKind.SByte: Writer2.Write("sbyte"); break;
            case PrimitiveKind.Short: Writer2.Write("short"); break;
            case PrimitiveKind.Void: Writer2.Write("void"); break;
            default: throw ContextErrors.Unmatched(_node.Kind.Value);
        }
    }

    #endregion

    #region XmlDoc

    public override void Visit(TextFilterNode _node, object data)
    {
        EmitTaggedDoc(_node, "code");
    }

    public override void Visit(FilterGroupNode _node, object data)
    {
        // An unset group writes nothing. Otherwise /// is prefixed to each line while summary,
        // remarks, named items, returns, exceptions and seealso entries are written in that order.
        if (!_node.IsUnset)
        {
            Writer2.Indent("/// ", false);
            if (!_node.Secondary.IsEmpty)
            {
                Writer2.NewLine();
                Writer2.Append("<summary>");
                Writer2.Indent("  ", true);
                EmitAll<SingleChildNode>(_node.Secondary);
                Writer2.Undent();
                Writer2.NewLine();
                Writer2.Append("</summary>");
            }

            if (!_node.Primary.IsEmpty)
            {
                Writer2.NewLine();
                Writer2.Append("<remarks>");
                Writer2.Indent("  ", true);
                EmitAll<SingleChildNode>(_node.Primary);
                Writer2.Undent();
                Writer2.NewLine();
                Writer2.Append("</remarks>");
            }

            EmitAll<NamedItemNode>(_node.NamedItems);
            EmitOptional<PairNode>(_node.Pair, null);
            EmitAll<MemberSourceNode>(_node.Members);
            EmitAll<TypeLookupNode>(_node.Types);

            // This Undent pairs with the Indent that added the /// prefix, and must follow every
            // entry.
            Writer2.Undent();
            Writer2.NewLine();
        }
    }

    public override void Visit(MemberSourceNode _node, object data)
    {
        Writer2.NewLine();
        // NoWrap keeps the opening exception tag and its cref on one line; the nested text after
        // it may wrap.
        BeginNoWrap();
        Writer2.Write("<exception cref=\"");
        writeQualifiedName(_node.Members.Target);
        Writer2.Write("\">");
        EndNoWrap();
        EmitAll<FilterNodeBase>(_node.Nested);
        Writer2.Append("</exception>");
    }

    public override void Visit(TextStyleNode _node, object data)
    {
        string tag;
        // Monospaced, Bold, Italic and Underline map to c, b, i and u; any other style throws.
        switch (_node.Style.Value)
        {
            case TextStyle.Monospaced: tag = "c"; break;
            case TextStyle.Bold: tag = "b"; break;
            case TextStyle.Italic: tag = "i"; break;
            case TextStyle.Underline: tag = "u"; break;
            default: throw ContextErrors.Unmatched(_node.Style.Value);
        }

        EmitAttributes(_node.Child, tag);
    }

    public override void Visit(EmptyNode _node, object data)
    {
        Writer2.Append("");
    }

    public override void Visit(ContextNode _node, object data)
    {
        // A list item: its nested nodes are written indented two spaces inside item tags.
        Writer2.NewLine();
        Writer2.Write("<item>");
        Writer2.Indent("  ", true);
        EmitAll<FilterNodeBase>(_node.Scope2);
        Writer2.Undent();
        Writer2.Append("</item>");
    }

    public override void Visit(ScopeNode _node, object data)
    {
        string type;
        switch (_node.ContextValue.Value)
        {
            // Numbered and Bullet become the list type number or bullet; any other value throws.
            case ListStyle.Numbered: type = "number"; break;
            case ListStyle.Bullet: type = "bullet"; break;
            default: throw ContextErrors.Unmatched(_node.ContextValue.Value);
        }

        Writer2.NewLine();
        Writer2.Write($"<list type=\"{type}\">");
        Writer2.Indent("  ", true);
        EmitAll<ContextNode>(_node.Contexts);
        Writer2.Undent();
        Writer2.NewLine();
        Writer2.Append("</list>");
    }

    public override void Visit(SingleChildNode _node, object data)
    {
        // A node that is both first and last is the only paragraph, so it is written inline
        // without para tags. When there are several, each one gets its own para block.
        if (ObjectTreeUtil.IsFirst(_node) && ObjectTreeUtil.IsLast(_node, null))
        {
            EmitAll<FilterNodeBase>(_node.Child);
            return;
        }

        Writer2.NewLine();
        Writer2.Append("<para>");
        Writer2.Indent("  ", true);
        EmitAll<FilterNodeBase>(_node.Child);
        Writer2.Undent();
        Writer2.NewLine();
        Writer2.Append("</para>");
    }

    public override void Visit(NameLookupNode _node, object data)
    {
        // Writes a paramref tag with the parameter's formatted name.
        Writer2.Write("<paramref name=\"" + NameFormatting.Format<ParameterDeclaration>(Style, _node.Lookup) + "\"/>");
    }

    public override void Visit(PairNode _node, object data)
    {
        Writer2.NewLine();
        Writer2.Write("<returns>");
        Writer2.Indent("  ", true);
        // The optional first part and then the second part are written indented inside returns
        // tags.
        EmitOptional<ItemListNode>(_node.First, null);
        EmitAll<FilterNodeBase>(_node.Second);
        Writer2.Undent();
        Writer2.Append("</returns>");
    }

    public override void Visit(TypeLookupNode _node, object data)
    {
        Writer2.NewLine();
        BeginNoWrap();
        // Writes a seealso tag whose cref is the target's qualified name, kept on one line.
        Writer2.Write("<seealso cref=\"");
        writeQualifiedName(_node.Lookup.Target);
        Writer2.Append("\"/>");
        EndNoWrap();
    }

    public override void Visit(TypeFilterNode _node, object data)
    {
        BeginNoWrap();
        // Writes an inline see tag whose cref is the target's qualified name, kept on one line.
        Writer2.Write("<see cref=\"");
        writeQualifiedName(_node.TypeFilter.Target);
        Writer2.Write("\"/>");
        EndNoWrap();
        Writer2.Append(100);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Picks a short name for a type. Types with children and the two well-known enumerator names
    /// use their last part. Other types try suffixes of growing length until one, looked up from
    /// currentScope, resolves to exactly this node. The full name is kept when none does; a
    /// three-part name tries at most two shorter forms.
    /// </summary>
    void writeTypeCref(DeclarationBase _node)
    {
        var fullName = _node.FullName;
        var name = fullName;

        if (_node.HasChildren || fullName == WellKnownNames.EnumerableName || fullName == WellKnownNames.EnumeratorName)
        {
            name = fullName.LastPart;
        }
        else
        {
            for (var i = 1; i < fullName.Length; i++)
            {
                var part = fullName.Slice(fullName.Length - i, -1);
                if (ReferenceEquals(FilterQueries.SingleOrNull<DeferredMember>(FilterQueries.EnumerateNodes(currentScope, part)), _node))
                {
                    name = part;
                    break;
                }
            }
        }

        Writer2.Write((string)name);

        // Type parameter labels follow in braces, comma-separated, except for the array type.
        if (_node.HasChildren && fullName != WellKnownNames.ArrayType)
        {
            Writer2.OpenBrace();
            for (var i = 0; i < _node.ChildNodes.Count; i++)
            {
                if (i > 0) Writer2.Write(",");
                Writer2.Write(_node.ChildNodes[i].Label.Target);
            }

            Writer2.Close();
        }
    }

    /// <summary>
    /// Selects the members that go into the ordinary regions rather than Internals.
    /// </summary>
    bool isUnstyled(Symbol _node) => !IsStyledNode(_node);

    #endregion

    #region Formatting

    /// <summary>
    /// The ampersand is replaced first so the entities added afterwards are not escaped again:
    /// a&lt;b becomes a&amp;lt;b, not a&amp;amp;lt;b.
    /// </summary>
    protected override string EscapeText(string expression, bool verbatim = false) =>
        expression.Replace("&", "&amp;").Replace("<", "&lt;").Replace("]]>", "]]&gt;");

    protected override void WriteDebugStart() => EmitRawLine("#if DEBUG");

    protected override void WriteDebugEnd() => EmitRawLine("#endif");

    protected override void WriteFormatterOff() => csformat(false);

    protected override void WriteFormatterOn() => csformat(true);

    void csformat(bool on)
    {
        // Indentation is zeroed so the formatter marker starts at column 0, then restored.
        var orgIndentation = Writer2.Indentation;
        Writer2.Indentation = 0;
        Writer2.Append("// @formatter:" + (on ? "on" : "off"));
        Writer2.Indentation = orgIndentation;
    }

    void startNewLine(Symbol _node)
    {
        // Members are separated by a line ending, except the first in its list.
        if (!ObjectTreeUtil.IsFirst(_node))
            Writer2.EndLine();

        // currentScope becomes the member's root. EmitUnwrapped runs when the member is its own
        // root or no header has been written yet.
        currentScope = _node.Root;
        if (ReferenceEquals(currentScope, _node) || !headerWritten)
            EmitUnwrapped(_node, null);

        writeAttributes(_node.Attributes, false);

        var flags = _node.Modifiers.Value;
        writeModifiers(flags);
    }

    void endLine()
    {
        Writer2.NewLine();
        currentScope = null;
    }

    void writeModifiers(Modifiers mods)
    {
        // Each flag is tested separately and written in a fixed order with a trailing space, so
        // Public | Static | Readonly gives public static readonly with the type following.
        if ((mods & Modifiers.Public) != 0)
            Writer2.Write("public ");

        if ((mods & Modifiers.Protected) != 0)
            Writer2.Write("protected ");

        if ((mods & Modifiers.Internal) != 0)
            Writer2.Write("internal ");

        if ((mods & Modifiers.Static) != 0)
            Writer2.Write("static ");

        if ((mods & Modifiers.Volatile) != 0)
            Writer2.Write("volatile ");

        if ((mods & Modifiers.Readonly) != 0)
            Writer2.Write("readonly ");

        if ((mods & Modifiers.Abstract) != 0)
            Writer2.Write("abstract ");

        if ((mods & Modifiers.Virtual) != 0)
            Writer2.Write("virtual ");

        if ((mods & Modifiers.Override) != 0)
            Writer2.Write("override ");

        if ((mods & Modifiers.Sealed) != 0)
            Writer2.Write("sealed ");

        if ((mods & Modifiers.New) != 0)
            Writer2.Write("new ");
    }

    void writeAttributes(ItemList<AttributedSymbol> list, bool singleLine = false)
    {
        // An empty list writes nothing. All attributes share one bracket pair, comma-separated. In
        // single-line mode they are followed by a space on the same line; otherwise they stand on
        // their own line.
        if (list.Count == 0) return;

        if (!singleLine)
            Writer2.NewLine();

        Writer2.OpenBracket();

        for (var i = 0; i < list.Count; i++)
        {
            if (i > 0) Writer2.Append(", ", true);
            list[i].Accept(this, null);
        }

        Writer2.Close();

        if (singleLine)
        {
            Writer2.Append(true);
            return;
        }

        Writer2.EndLine();
    }

    void writeBaseTypes(ItemList<TypeReference> list)
    {
        // Object is filtered out, so a type that lists only object gets no colon at all.
        var bases = list.Where(b => !b.Reference.Target.Equals(WellKnownNames.ObjectName));
        if (!bases.Any()) return;

        Writer2.Append(" : ", true);
        EmitDelimitedList<TypeReference>(bases, true, null);
    }

    void writePartial(DeclarationBase _node)
    {
        // A struct without InlineAttribute always gets partial. Any other declaration gets it only
        // when its UniqueId is non-empty and resolves through NameResolver.
        if (!(_node is StructDeclaration) || AnnotationExtensions.HasAnnotation<InlineAttribute>(_node))
        {
            var id = _node.UniqueId;
            if (id.Equals(Guid.Empty) || NameResolver.Resolve(id, NativeBlockPlacement.Default) == null)
                return;
        }

        Writer2.Write("partial");
        Writer2.Space();
    }

    void writeRegions(ItemList<AttributeSection> list)
    {
        // Sections are written first; with formatting suppressed they already include the styled
        // members, so nothing more is added.
        EmitAll<AttributeSection>(list);

        if (Writer2.SuppressFormatting) return;

        // Styled members from all sections go into one minified Internals region. Nothing is
        // written when there are none.
        var members = list.SelectMany(region => region.Members).Where(IsStyledNode).ToArray();
        if (members.Length == 0) return;

        Writer2.NewLine();
        Writer2.EndLine();
        Writer2.Append("#region Internals");
        BeginMinify();
        EmitAll<Symbol>(members);
        EndMinify();
        Writer2.Append("#endregion");
    }

    void writeConstraints(DeclarationBase _node)
    {
        // Each type parameter with content gets its own where clause. Class or struct comes first,
        // then a type constraint, then new(), comma-joined; T with class and new() gives where T :
        // class, new().
        if (!_node.HasChildren) return;

        foreach (NamespaceNode2 constraint in _node.ChildNodes)
        {
            if (!constraint.HasContent) continue;

            Writer2.Write(" where ");
            Writer2.Write(constraint.Label.Target);
            Writer2.Append(" : ", true);

            var any = false;
            switch (constraint.Kind.Value)
            {
                case ConstraintKind.Class:
                    Writer2.Write("class");
                    any = true;
                    break;
                case ConstraintKind.Struct:
                    Writer2.Write("struct");
                    any = true;
                    break;
            }

            if (constraint.Dictionary.IsSet)
            {
                if (any) Writer2.Append(", ", true);
                EmitOptional<LookupResult>(constraint.Dictionary, null);
                any = true;
            }

            if (constraint.IsFlagged.Value)
            {
                if (any) Writer2.Append(", ", true);
                Writer2.Write("new()");
            }
        }
    }

    void writeTypeParameters(ItemList<NamespaceNode2> list)
    {
        // Non-generic declarations write nothing; otherwise the parameters are written between
        // Indent(true) and Close.
        if (list.Count == 0) return;

        Writer2.Indent(true);
        EmitDelimitedList<NamespaceNode2>(list, false, null);
        Writer2.Close();
    }

    #endregion
}
