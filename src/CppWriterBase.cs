using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal abstract partial class CppWriterBase : SourceWriterBase
{
    /// <summary>
    /// Assigned only through the write-only CurrentScope property.
    /// </summary>
    protected WriterCache                 currentScope;
    protected readonly string             outputName;
    /// <summary>
    /// Title of the last section banner written. Null means no banner has been written yet in the
    /// current declaration, because Visit(DeclarationBase) resets it. The value "Internals" means
    /// minified output is currently on for styled members.
    /// </summary>
    protected string                      currentSection;
    /// <summary>
    /// Read only in PassingMode.Self, where it causes a reference to the owning type itself to be
    /// wrapped as CodeX::This&lt;...&gt;.
    /// </summary>
    protected bool                        isTemplateInstance;
    /// <summary>
    /// When true, generic type names are written in the CODEX_GENERIC_TYPE(name, args...) macro
    /// form instead of name&lt;args&gt;.
    /// </summary>
    protected bool                        isGenericType;

    private string                        exportPrefix;
    private bool                          emitApiMacro;
    /// <summary>
    /// Statements already turned into member-initializer entries by CollectFieldInitializers. It is
    /// non-null only while WriteConstructor emits a body, so that IsEmittable drops those
    /// statements from the braces.
    /// </summary>
    private IMutableList<Statement2>      skippedStatements;
    /// <summary>
    /// Set for constructors of types derived from the object type. The first statement that passes
    /// IsEmittable writes CODEX_CONSTRUCTOR ahead of itself and clears the flag.
    /// </summary>
    private bool                          pendingConstructorMacro;

    /// <summary>
    /// Identity tokens passed as the options argument. Visit methods compare them by reference
    /// (options == StringContext and so on) to choose a variant spelling. They carry no data.
    /// </summary>
    protected static readonly object      StringContext    = new object();
    protected static readonly object      ReturnContext    = new object();
    protected static readonly object      ValueContext     = new object();
    protected static readonly object      ParameterContext = new object();
    protected static readonly object      LazyContext      = new object();

    protected abstract bool               IsInlineContext { get; }

    protected abstract string MapRuntimeTypeName(string name);

    public WriterCache CurrentScope
    {
        set { currentScope = value; }
    }

    public string ExportPrefix
    {
        get { return exportPrefix; }
        set { exportPrefix = value; }
    }

    public bool EmitApiMacro
    {
        get { return emitApiMacro; }
        set { emitApiMacro = value; }
    }

    /// <summary>
    /// For example, project "core" and module "io" give "CORE_IO_API".
    /// </summary>
    protected string ApiMacroName => (Scope.ProjectName + "_" + Scope.ModuleName + "_API").ToUpperInvariant();

    protected CppWriterBase(TextWriter output, GenerationContext context, string name) : base(output, context)
        => outputName = name;

    /// <summary>
    /// With isGenericType set, this writes CODEX_GENERIC_TYPE(Array, element). Otherwise it writes
    /// the runtime Array&lt;element&gt;, turned into "const Array&lt;element&gt;&amp;" in In mode.
    /// The element is always visited with null options, so its own Mode picks its spelling.
    /// </summary>
    public sealed override void Visit(ArrayTypeReference type, object options)
    {
        if(isGenericType)
        {
            Writer2.Write("CODEX_GENERIC_TYPE");
            Writer2.OpenParen();
            Writer2.Write(MapRuntimeTypeName("Array"));
            Writer2.Write(",");
            type.Element.Value.Accept(this, null);
            Writer2.CloseBracket();
            return;
        }

        // Boxed PassingMode options override the type's own mode. Any other options, such as the
        // context tokens or null, fall back to type.Mode.
        PassingMode mode = options as PassingMode? ?? type.Mode;
        if(mode == PassingMode.In)
        {
            Writer2.Write("const");
            Writer2.WriteSpace();
        }

        Writer2.Write(MapRuntimeTypeName("Array"));
        Writer2.OpenAngle(true);
        type.Element.Value.Accept(this, null);
        Writer2.CloseBracket();

        if(mode == PassingMode.In)
            Writer2.Write("&");
    }

    public override void Visit(NamespaceNode2 node, object options)
    {
        Writer2.Write(node.Label.Value);
    }

    /// <summary>
    /// A section's members are visited in order, and each Symbol visit decides for itself whether a
    /// new banner is needed.
    /// </summary>
    public sealed override void Visit(AttributeSection section, object options)
    {
        EmitAll<Symbol>(section.Members);
    }

    /// <summary>
    /// Writes a "// ---- Title ----" banner whenever a symbol's section title differs from
    /// currentSection. Consecutive symbols from the same section therefore share a single banner:
    /// the first one writes it, and later ones return early. Styled nodes are grouped under the
    /// title "Internals", which turns minified output on until EndInternalSection. Symbols that are
    /// not directly inside an AttributeSection are ignored.
    /// </summary>
    public override void Visit(Symbol symbol, object options)
    {
        if(!ShouldEmit(symbol))
            return;

        var section = symbol.Parent as AttributeSection;
        if(section == null)
            return;

        string title;
        bool isInternal = IsStyledNode(symbol);
        if(isInternal)
            title = "Internals";
        else
            title = section.Title.Value;

        if(currentSection != null && title == currentSection)
            return;

        // Closes a minified Internals run before the next banner, so the banner is written with
        // normal layout. A blank line separates it from the previous section.
        EndInternalSection();
        if(currentSection != null)
            Writer2.NewLine();

        if(!Writer2.IsMinified)
        {
            // The rule and title lines get the "// " prefix so they form C++ comment lines. The
            // prefix is cleared right after so that code written later is not commented out.
            Writer2.LinePrefix = "// ";
            Writer2.EnsureNewLine();
            Writer2.WriteRule('-');
            Writer2.WriteLine(title);
            Writer2.WriteRule('-');
            Writer2.LinePrefix = null;
        }

        currentSection = title;

        // After the Internals banner and a blank line, output is minified until EndInternalSection
        // is called.
        if(isInternal)
        {
            Writer2.EnsureNewLine();
            Writer2.NewLine();
            BeginMinify();
        }
    }

    /// <summary>
    /// Picks the C++ spelling of a type reference from its passing mode (options first, then
    /// type.Mode). Generic parameters go through CodeX::TypeOf&lt;T&gt;::In/Ref/Out. The native-int
    /// type becomes void*. Other types go through the switch: Value writes the plain name, Self may
    /// wrap it as This, Ref adds "&amp;", In gives a const reference or a pointer, and Out picks a
    /// smart-pointer form. An unknown mode throws.
    /// </summary>
    public sealed override void Visit(TypeReference type, object options)
    {
        PassingMode mode = options is PassingMode ? (PassingMode)options : type.Mode;

        if(type.IsGenericParameter)
        {
            string name = (string)type.Reference.Value.LastPart;
            // Value mode, and any mode not listed, writes the bare parameter name. For example, T
            // in Ref mode becomes "typename CodeX::TypeOf<T>::Ref".
            switch(mode)
            {
                case PassingMode.In:
                    Writer2.Write("typename CodeX::TypeOf");
                    Writer2.OpenAngle(true);
                    Writer2.Write(name);
                    Writer2.CloseBracket();
                    Writer2.Write("::In");
                    return;
                case PassingMode.Ref:
                    Writer2.Write("typename CodeX::TypeOf");
                    Writer2.OpenAngle(true);
                    Writer2.Write(name);
                    Writer2.CloseBracket();
                    Writer2.Write("::Ref");
                    return;
                case PassingMode.Out:
                    Writer2.Write("typename CodeX::TypeOf");
                    Writer2.OpenAngle(true);
                    Writer2.Write(name);
                    Writer2.CloseBracket();
                    Writer2.Write("::Out");
                    return;
                case PassingMode.Value:
                default:
                    Writer2.Write(name);
                    return;
            }
        }

        // The native-int type maps to void* in every mode. Only Ref appends "&", giving "void*&".
        if(type.IsEquivalentTo(WellKnownNames.NintType))
        {
            Writer2.Write("void*");
            if(mode == PassingMode.Ref)
            {
                Writer2.Write("&");
                return;
            }
            return;
        }

        switch(mode)
        {
            case PassingMode.Value:
                WriteTypeName(type);
                return;

            // Only inside a generic or template-instance type, and only when the reference points
            // at the owning type itself, is the name wrapped as a self reference. Other types in
            // Self mode fall through to the plain name.
            case PassingMode.Self:
                if(isGenericType || isTemplateInstance)
                {
                    if(ReferenceEquals(type.Reference.Definition, type.RequiredOwner))
                    {
                        if(isGenericType)
                        {
                            Writer2.Write("CODEX_GENERIC_TYPE");
                            Writer2.OpenParen();
                            Writer2.Write("CodeX::This, ", true);
                            WriteTypeName(type);
                            Writer2.CloseBracket();
                            return;
                        }

                        Writer2.Write("CodeX::This");
                        Writer2.OpenAngle(true);
                        WriteTypeName(type);
                        Writer2.CloseBracket();
                        return;
                    }
                }
                WriteTypeName(type);
                return;

            case PassingMode.Ref:
                WriteTypeName(type);
                Writer2.Write("&");
                return;

            case PassingMode.In:
                // Struct, string and tuple types are passed as "const T&". Other In types are
                // written as the plain name, plus "*" when the type is not managed.
                if(type.SatisfiesConstraint(SymbolKind.Struct) || type.SatisfiesConstraint(SymbolKind.String) || type.SatisfiesConstraint(SymbolKind.Tuple))
                {
                    Writer2.Write("const");
                    Writer2.WriteSpace();
                    WriteTypeName(type);
                    Writer2.Write("&");
                    return;
                }

                WriteTypeName(type);
                if(!CodeExtensions.IsManagedType(type.Reference.Resolved))
                    Writer2.Write("*");
                // Exception-derived types also get "&". A non-managed exception type therefore
                // becomes "T*&", and a managed one becomes "T&".
                if(type.Reference.Resolved.IsDerivedFrom(WellKnownNames.ExceptionType))
                {
                    Writer2.Write("&");
                    return;
                }
                return;

            // Out-mode choices are checked in this order. A string in StringContext becomes the
            // runtime String. A managed type becomes its plain name. LazyContext gives LazyPtr<T>.
            // DeclarationContext gives T::ptr. Any other case falls back to the runtime Ptr<T>.
            case PassingMode.Out:
                if(options == StringContext && type.SatisfiesConstraint(SymbolKind.String))
                {
                    Writer2.Write(MapRuntimeTypeName("String"));
                    return;
                }
                if(CodeExtensions.IsManagedType(type.Reference.Resolved))
                {
                    WriteTypeName(type);
                    return;
                }
                if(options == LazyContext)
                {
                    Writer2.Write(MapRuntimeTypeName("LazyPtr"));
                    Writer2.OpenAngle(true);
                    WriteTypeName(type);
                    Writer2.CloseBracket();
                    return;
                }
                if(options == DeclarationContext)
                {
                    // In a C++ template, a qualified name that depends on a template parameter,
                    // such as List<T>::ptr, must be preceded by "typename" to be parsed as a type.
                    // Only references whose arguments contain a generic parameter, at any depth,
                    // get it.
                    if(type.Elements.Any(ContainsGenericParameter))
                        Writer2.Write("typename ");
                    WriteTypeName(type);
                    Writer2.Write("::ptr");
                    return;
                }
                Writer2.Write(MapRuntimeTypeName("Ptr"));
                Writer2.OpenAngle(true);
                WriteTypeName(type);
                Writer2.CloseBracket();
                return;

            default:
                throw ContextErrors.Unexpected<PassingMode>(mode);
        }
    }

    /// <summary>
    /// Void is always spelled "void". Other primitives use the runtime name, and "&amp;" is added
    /// only when the type is not by-value, options is not Self, and the type's own mode is Ref.
    /// Every other mode, including In and Out, writes the bare name.
    /// </summary>
    public sealed override void Visit(Defaults type, object options)
    {
        if(type.IsPrimitive(PrimitiveKind.Void))
        {
            Writer2.Write("void");
            return;
        }

        bool isSelf = options is PassingMode && (PassingMode)options == PassingMode.Self;

        if(type.IsByValue || isSelf)
        {
            WritePrimitiveName(type);
            return;
        }

        if(type.Mode == PassingMode.Ref)
        {
            WritePrimitiveName(type);
            Writer2.Write("&");
            return;
        }

        WritePrimitiveName(type);
    }

    /// <summary>
    /// Resetting the section makes the first member of the next declaration write its banner even
    /// if the title matches the last banner of the previous declaration.
    /// </summary>
    public override void Visit(DeclarationBase type, object options)
    {
        currentSection = null;
    }

    /// <summary>
    /// Writes attribute macros inline, then the type and then the name. A parameter with a raw
    /// attribute value and an array type is written as a pointer to its element: the element is
    /// visited in Out mode and then "*" is added. For a non-managed element Foo this gives the
    /// runtime Ptr&lt;Foo&gt; followed by "*".
    /// </summary>
    public override void Visit(ParameterDeclaration parameter, object options)
    {
        WriteAttributeMacros(parameter.Attributes, false, null);

        if(parameter.HasRawAttributeValue && parameter.Type.Raw is ArrayTypeReference)
        {
            ((ArrayTypeReference)parameter.Type.Value).Element.Value.Accept(this, PassingMode.Out);
            Writer2.Write("*");
        }
        else
            parameter.Type.Value.Accept(this, options);

        // The name is left out only when all three hold: the writer is in an inline context, the
        // owning node is styled, and the parameter has no modifiers.
        if(!IsInlineContext || !IsStyledNode(parameter.Owner3) || parameter.Modifiers.HasValue)
        {
            Writer2.WriteSpace();
            Writer2.Write(Style.GetName(parameter));
        }
    }

    /// <summary>
    /// Builds an upper-case macro name prefixed by ns and "_". Runs of lower-case letters are
    /// upper-cased, and an underscore is placed before each other character unless the text already
    /// ends in one. A trailing suffix is removed first when present. For example, ("CODEX",
    /// "MyFlagAttribute", "Attribute") becomes "MyFlag", then "CODEX_M", then "CODEX_MY", then
    /// "CODEX_MY_F", then "CODEX_MY_FLAG".
    /// </summary>
    protected static string ToMacroName(string ns, string type, string suffix = null)
    {
        if(suffix != null && type.EndsWith(suffix))
            type = type.Substring(0, type.Length - suffix.Length);

        var i = 0;
        StringBuilder sb = new StringBuilder();
        sb.Append(ns);
        sb.Append('_');

        while(i < type.Length)
        {
            while(i < type.Length && Char.IsLower(type[i]))
                sb.Append(Char.ToUpper(type[i++]));

            if(i < type.Length)
            {
                if(sb.Length == 0 || sb[sb.Length-1] != '_')
                    sb.Append('_');

                sb.Append(type[i++]);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Attribute types map to CODEX_* macros with the "Attribute" suffix removed. For example,
    /// "ObsoleteAttribute" becomes "CODEX_OBSOLETE".
    /// </summary>
    protected static string ToMacroName(string type) => ToMacroName("CODEX", type, "Attribute");

    /// <summary>
    /// Keeps the declared base order but drops base types that are generic parameters, as well as
    /// the disposable and object base types. The list is sized up front to the full base count.
    /// </summary>
    protected static List<TypeReference> GetEmittedBaseTypes(TypeSymbol2 type)
    {
        var result = new List<TypeReference>(type.BaseTypes.Count);
        result.AddRange(type.BaseTypes
            .Where(t => t.GenericParameter == null
                        && !t.IsEquivalentTo(WellKnownNames.DisposableName)
                        && !t.IsEquivalentTo(WellKnownNames.ObjectName)));
        return result;
    }

    /// <summary>
    /// Instance members of struct declarations get a trailing const qualifier. Static members never
    /// do.
    /// </summary>
    protected static bool IsConstMember(Symbol symbol)
    {
        if(symbol.IsStatic)
            return false;

        return symbol.RequiredOwner is StructDeclaration;
    }

    protected override string FormatToken(string name, bool toLower = false)
    {
        name = name.Replace("*/", "* /");
        if(toLower) return name.Replace("/*", "/ *");
        return name.Replace("\\", "\\\\").Replace("#", "\\#").Replace("@", "\\@");
    }

    /// <summary>
    /// Scans type.Methods in order and keeps only members that should be emitted, are OwnerScope
    /// instances, and classify as fields.
    /// </summary>
    protected List<OwnerScope> GetFields(DeclarationBase type)
    {
        var result = new List<OwnerScope>();

        foreach(Symbol member in type.Methods)
            if(ShouldEmit(member))
            {
                var field = member as OwnerScope;
                if(field != null && CodeExtensions.GetMemberKind(field) == MemberKind.Field)
                    result.Add(field);
            }

        return result;
    }

    /// <summary>
    /// Together with OnBlockEnd, wraps a block in "#ifdef _DEBUG" ... "#endif" so it compiles only
    /// in debug builds. The two calls must be paired.
    /// </summary>
    protected override void OnBlockStart()
    {
        EmitRawLine("#ifdef _DEBUG");
    }

    protected override void OnBlockEnd()
    {
        EmitRawLine("#endif");
    }

    /// <summary>
    /// Does nothing unless the Internals section is open. It ends minified output but leaves
    /// currentSection unchanged.
    /// </summary>
    protected void EndInternalSection()
    {
        if(currentSection != "Internals")
           return;

        EndMinify();
        Writer2.EnsureNewLine();
    }

    /// <summary>
    /// Decides whether a declaration gets the export macro. The checks run in order and the first
    /// match wins. Disabled output, generic or non-concrete methods, non-concrete value nodes,
    /// instance fields, empty-member methods and owners with children all return false. After that,
    /// public or protected members of a public owner return true. Exported members of a public,
    /// unsealed owner return true. Parameterless struct constructors return true. Otherwise the
    /// result depends on whether any DeferredMember is found under the symbol, skipping
    /// ClassSymbol3 nodes.
    /// </summary>
    protected bool NeedsApiMacro(Symbol symbol)
    {
        if(!emitApiMacro)
            return false;

        ClassSymbol3 method;
        if((method = symbol as ClassSymbol3) != null)
        {
            if(method.TypeParameters2.HasValue)
                return false;
            if(!method.IsConcrete)
                return false;
        }

        if(symbol is ValueNode2 && !symbol.IsConcrete)
            return false;

        var field = symbol as OwnerScope;
        if(field != null && !field.IsStatic)
            return false;

        if(symbol is EmptyMember && CodeExtensions.GetMemberKind(symbol) == MemberKind.Method)
            return false;

        if(symbol.RequiredOwner.HasChildren)
            return false;

        if(symbol.RequiredOwner.IsPublic)
        {
            if(symbol.IsPublic || symbol.IsProtected)
                return true;
        }

        if(symbol.IsExported && symbol.RequiredOwner.IsPublic && !symbol.RequiredOwner.IsSealed)
            return true;

        // method holds the symbol only when it is a ClassSymbol3, so this case applies only to
        // constructors that also pass the method checks above.
        var constructor = method as ConstructorInitializer;
        if(constructor != null && constructor.MemberSet.IsEmpty && constructor.RequiredOwner is StructDeclaration)
            return true;

        return ObjectTreeUtil.FindAll<DeferredMember>(symbol, x => !(x is ClassSymbol3)).Any();
    }

    /// <summary>
    /// Delegated symbols are excluded wherever this is consulted, including section banners and
    /// GetFields. Subclasses may narrow the rule further.
    /// </summary>
    protected virtual bool ShouldEmit(Symbol symbol)
    {
        if(symbol.IsDelegated)
            return false;

        return true;
    }

    /// <summary>
    /// Apart from filtering, this has a side effect. When a constructor body is being emitted, the
    /// first statement that passes both checks writes CODEX_CONSTRUCTOR before it. The macro is
    /// followed by a space in minified output and by a blank line otherwise. Clearing the flag
    /// keeps it to a single macro per body.
    /// </summary>
    protected override bool IsEmittable(Statement2 statement)
    {
        if(!base.IsEmittable(statement))
            return false;

        if(skippedStatements != null && skippedStatements.Contains(statement))
            return false;

        if(pendingConstructorMacro)
        {
            pendingConstructorMacro = false;
            Writer2.Write("CODEX_CONSTRUCTOR");
            if(Writer2.IsMinified)
                Writer2.WriteSpace();
            else
            {
                Writer2.NewLine();
                Writer2.NewLine();
            }
        }

        return true;
    }

    /// <summary>
    /// Writes nothing in minified output. Each attribute with a resolved definition that passes the
    /// optional filter and lacks the iterator annotation is written as a ToMacroName macro,
    /// followed by a newline or a space depending on newLine.
    /// </summary>
    protected void WriteAttributeMacros(IEnumerable<AttributedSymbol> attributes, bool newLine, Func<AttributedSymbol, bool> filter = null)
    {
        if(Writer2.IsMinified)
            return;

        foreach(AttributedSymbol attribute in attributes)
            if(attribute.AttributeTable.Definition != null)
                if(filter == null || filter(attribute))
                    if(!AnnotationExtensions.HasAnnotation(attribute.AttributeTable.Resolved, WellKnownNames.IteratorName))
                    {
                        Writer2.Write(ToMacroName(attribute.AttributeTable.Value));
                        if(newLine)
                            Writer2.NewLine();
                        else
                            Writer2.WriteSpace();
                    }
    }

    /// <summary>
    /// Emits a C++ constructor in a fixed order. First it scans the body for field-from-parameter
    /// assignments and records them as initializers to skip. Next it writes the member-initializer
    /// list and then the body, and finally it clears the shared state. For example, a base call
    /// plus field a set from parameter x and field b never assigned gives ": Base(args), a(x),
    /// b()". A field assigned elsewhere in the body is left out of the list.
    /// </summary>
    protected void WriteConstructor(ConstructorInitializer constructor)
    {
        Writer2.NewLine();
        if(HasStyle)
            BeginMinify();

        // These must be set before the body is emitted, because IsEmittable reads
        // skippedStatements to drop the assignments that became list entries.
        skippedStatements = new KeyBuffer<Statement2>(12);
        IDictionaryBase<OwnerScope, string> initializers = new CountSet<OwnerScope, string>(12);
        CollectFieldInitializers(constructor.Attributes2.Value, skippedStatements, initializers);

        // A field is kept when it received a collected initializer or is not assigned in the
        // constructor. Such fields are either initialized from a parameter or value-initialized.
        OwnerScope[] fields = CodeExtensions.EnumerateFields(constructor.RequiredOwner, initializers.FirstKeys)
            .Where(f => initializers.ContainsKey(f) || !IsAssignedIn(f, constructor))
            .ToArray();

        if(constructor.Initializer.Data == InitializerKind.Base || fields.Length != 0)
        {
            Writer2.Indent();
            Writer2.Write(": ", true);

            bool first;
            if(constructor.Initializer.Data == InitializerKind.Base)
            {
                // The base call always targets the first listed base type, with the constructor's
                // base arguments.
                WriteTypeName(((TypeSymbol2)constructor.RequiredOwner).BaseTypes[0]);
                Writer2.OpenParen();
                EmitDelimitedList<CallableSymbol>(constructor.BaseArguments, true, null);
                Writer2.CloseBracket();
                first = false;
            }
            else
                first = true;

            foreach(OwnerScope field in fields)
            {
                if(!first)
                {
                    Writer2.Write(",");
                    // Each entry is preceded by a line-break hint, so long initializer lists can
                    // wrap between entries.
                    Writer2.BreakHint(600);
                    Writer2.WriteSpaceIf(true);
                }
                else
                {
                    Writer2.BreakHint(600);
                    first = false;
                }

                Writer2.Write(Style.GetName(field));

                string value;
                if((value = initializers.GetValueOrDefault(field, null)) != null)
                {
                    Writer2.OpenParen();
                    Writer2.Write(value);
                    Writer2.CloseBracket();
                }
                else
                    Writer2.Write("()");
            }

            Writer2.NewLine();
            Writer2.Unindent();
        }

        Writer2.EnsureNewLine();
        Writer2.WriteLine("{");
        Writer2.Indent();

        ItemList<Statement2> statements = constructor.Attributes2.Value.Children;
        // Set only after the initializer list is written, so the macro lands inside the braces
        // ahead of the first kept statement.
        pendingConstructorMacro = constructor.RequiredOwner.IsDerivedFrom(WellKnownNames.ObjectName);

        int index = 0;
        // Leading initializer statements are emitted as a group and followed by a blank line, so
        // they stay visually separate from the rest of the body.
        while(index < statements.Count && statements[index].IsInitializer)
            index++;

        if(index > 0)
        {
            EmitStatements(statements.Slice(0, index).Where(IsEmittable), null);
            Writer2.NewLine();
        }

        EmitStatements(statements.Slice(index, statements.Count - index).Where(IsEmittable), null);

        // Both fields are cleared so that IsEmittable outside a constructor neither filters
        // statements nor writes the macro. The flag is also cleared in case no statement was
        // emitted.
        skippedStatements = null;
        pendingConstructorMacro = false;

        Writer2.Unindent();
        Writer2.WriteLine("}");

        if(HasStyle)
            EndMinify();
    }

    /// <summary>
    /// Writes a defaulted copy constructor and copy assignment under a "public:" label. The label
    /// is unindented one level, as C++ access specifiers are. The parameter and return types use
    /// WriteBaseTypeList, so template arguments are included. For type Pair with parameters K, V
    /// this gives "Pair(const Pair&lt;K, V&gt;&amp; other) = default;" and "Pair&lt;K, V&gt;&amp;
    /// operator=(const Pair&lt;K, V&gt;&amp; other) = default;".
    /// </summary>
    protected void WriteCopyMembers(StructDeclaration type)
    {
        Writer2.NewLine();
        if(!Writer2.IsMinified)
        {
            Writer2.LinePrefix = "// ";
            Writer2.EnsureNewLine();
            Writer2.WriteRule('-');
            Writer2.WriteLine(" Copy constructor and copy assignment operator");
            Writer2.WriteRule('-');
            Writer2.LinePrefix = null;
        }

        Writer2.Unindent();
        Writer2.WriteLine("public:");
        Writer2.Indent();
        Writer2.NewLine();

        Writer2.Write(Style.GetName(type, false));
        Writer2.OpenParen();
        Writer2.Write("const");
        Writer2.WriteSpace();
        WriteBaseTypeList(type);
        Writer2.Write("& ", true);
        Writer2.Write("other");
        Writer2.CloseBracket();
        Writer2.Write(" = ", true);
        Writer2.Write("default");
        Writer2.Write(";");
        Writer2.NewLine();
        Writer2.NewLine();

        WriteBaseTypeList(type);
        Writer2.Write("& ", true);
        Writer2.Write("operator=");
        Writer2.OpenParen();
        Writer2.Write("const");
        Writer2.WriteSpace();
        WriteBaseTypeList(type);
        Writer2.Write("& ", true);
        Writer2.Write("other");
        Writer2.CloseBracket();
        Writer2.Write(" = ", true);
        Writer2.Write("default");
        Writer2.Write(";");
        Writer2.NewLine();
    }

    /// <summary>
    /// With no node, only the emitApiMacro switch decides. With a node, NeedsApiMacro applies its
    /// full rule set.
    /// </summary>
    protected void WriteApiMacro(Symbol node = null)
    {
        if(node == null ? emitApiMacro : NeedsApiMacro(node))
        {
            Writer2.Write(ApiMacroName);
            Writer2.WriteSpace();
        }
    }

    /// <summary>
    /// Appends, in order: " const" for const members, then noexcept from the throw level, then
    /// override or final for exported members when specifier is true, and then " = 0" for plain
    /// properties. The early return also skips " = 0" for members that are not exported or when
    /// specifier is false.
    /// </summary>
    protected void WriteSignatureSuffix(Symbol member, bool specifier = true, bool? accessor = null)
    {
        bool needSpace;

        // For const members the leading space is written with " const", and a space is still
        // needed before noexcept or a specifier that follows.
        if(IsConstMember(member))
        {
            Writer2.Write(" const", true);
            needSpace = true;
        }
        else
            needSpace = true;

        needSpace = WriteNoexcept(member, needSpace);

        if(!specifier || !member.IsExported)
            return;

        Symbol overridden = member.OverriddenMember;
        bool isOverride = overridden != null;
        // For a property accessor, override is decided by walking the chain of overridden
        // properties and looking for one that has the same accessor. For example, a setter
        // overriding a property whose bases have only getters gets no override keyword.
        if(accessor.HasValue)
        {
            isOverride = false;
            bool getter = accessor == true;
            for(var p = overridden as ValueNode2; p != null; p = p.OverriddenMember as ValueNode2)
                if(getter ? p.LeftBinding.HasValue : p.RightBinding.HasValue)
                {
                    isOverride = true;
                    break;
                }
        }

        if(isOverride)
        {
            Writer2.WriteSpaceIf(needSpace);
            // Exposed members of an unsealed owner are marked final. Other overrides are marked
            // override.
            if(member.IsExposed && !member.RequiredOwner.IsSealed)
                Writer2.Write("final");
            else
                Writer2.Write("override");
        }

        if(CodeExtensions.IsPlainProperty(member))
        {
            Writer2.Write(" = ", true);
            Writer2.Write("0");
        }
    }

    /// <summary>
    /// Writes a declaration's own name, mapping well-known framework types to runtime names, then
    /// its template parameter labels. For example, a declaration Map with parameters K and V gives
    /// "Map&lt;K, V&gt;". Without child nodes no angle brackets are written.
    /// </summary>
    protected void WriteBaseTypeList(DeclarationBase type)
    {
        Context fullName = type.FullName;
        string name;
        if(fullName == WellKnownNames.StringName)
            name = MapRuntimeTypeName("String");
        else if(fullName == WellKnownNames.ObjectName)
            name = MapRuntimeTypeName("Object");
        else if(fullName == WellKnownNames.ExceptionType)
            name = MapRuntimeTypeName("Exception");
        else if(fullName == WellKnownNames.EquatableName)
            name = MapRuntimeTypeName("IEquatable");
        else if(fullName == WellKnownNames.ComparableName)
            name = MapRuntimeTypeName("IComparable");
        else if(fullName == WellKnownNames.EnumerableName)
            name = MapRuntimeTypeName("IEnumerable");
        else if(fullName == WellKnownNames.EnumeratorName)
            name = MapRuntimeTypeName("IEnumerator");
        else
            name = Style.GetName(type, false);

        Writer2.Write(name);

        if(!type.ChildNodes.HasValue)
            return;

        Writer2.OpenAngle(true);
        for(int i = 0; i < type.ChildNodes.Count; i++)
        {
            if(i > 0)
                Writer2.Write(", ", true);
            Writer2.Write(type.ChildNodes[i].Label.Value);
        }
        Writer2.CloseBracket();
    }

    /// <summary>
    /// The "Native code" banner is written only for the first block of a run. Minify is paused so
    /// the banner keeps its line layout. The begin and end markers embed the block's Guid. Include
    /// placement uses NATIVE_INCLUDE markers, and every other placement uses NATIVE_BLOCK markers.
    /// </summary>
    protected void WriteNativeBlock(Guid what, NativeBlockPlacement how, bool continued)
    {
        PauseMinify();

        if(!continued)
        {
            Writer2.LinePrefix = "// ";
            Writer2.EnsureNewLine();
            Writer2.WriteRule('-');
            Writer2.WriteLine("Native code");
            Writer2.WriteRule('-');
            Writer2.LinePrefix = null;
            Writer2.NewLine();
        }

        ResumeMinify();
        EmitGuidElement(what, how, (how == NativeBlockPlacement.Include) ? "NATIVE_INCLUDE_BEGIN (\"{0}\")" : "NATIVE_BLOCK_BEGIN (\"{0}\")",
                                   (how == NativeBlockPlacement.Include) ? "NATIVE_INCLUDE_END   (\"{0}\")" : "NATIVE_BLOCK_END   (\"{0}\")",
                                   "// Nothing to do here.");
    }

    /// <summary>
    /// For example, parameters K and V give "template&lt;class K, class V&gt;" followed by a
    /// newline. An empty list writes nothing.
    /// </summary>
    protected void WriteTemplateHeader(ItemList<NamespaceNode2> parameters)
    {
        if(parameters.IsEmpty)
            return;

        Writer2.Write("template");
        Writer2.OpenAngle(true);
        for(int i = 0; i < parameters.Count; ++i)
        {
            if(i > 0)
                Writer2.Write(", ", true);
            Writer2.Write("class");
            Writer2.WriteSpace();
            Writer2.Write(parameters[i].Label.Value);
        }
        Writer2.CloseBracket();

        Writer2.NewLine();
    }

    /// <summary>
    /// A member that never throws gets noexcept. One that throws only at the Debug level gets
    /// CODEX_RELEASE(noexcept). Returns whether a space is still needed before whatever follows:
    /// false after writing a keyword, otherwise the value passed in.
    /// </summary>
    protected bool WriteNoexcept(Symbol member, bool needSpace)
    {
        if(member.References.ThrowLevel == ThrowSeverity.None)
        {
            Writer2.WriteSpaceIf(needSpace);
            Writer2.Write("noexcept");
            return false;
        }
        if(member.References.ThrowLevel == ThrowSeverity.Debug)
        {
            Writer2.WriteSpaceIf(needSpace);
            Writer2.Write("CODEX_RELEASE(noexcept)");
            return false;
        }

        return needSpace;
    }

    /// <summary>
    /// Returns whether anything was written. Zero arguments write nothing, not "&lt;&gt;".
    /// </summary>
    protected bool WriteTypeArgs(ItemList<LookupResult> args)
    {
        if(args.Count <= 0)
            return false;

        Writer2.OpenAngle(true);
        EmitDelimitedList<LookupResult>(args, false, null);
        Writer2.CloseBracket();
        return true;
    }

    protected bool WriteTemplateArgs(ItemList<NamespaceNode2> args)
    {
        if(args.Count <= 0)
            return false;

        Writer2.OpenAngle(true);
        EmitDelimitedList<NamespaceNode2>(args, false, null);
        Writer2.CloseBracket();
        return true;
    }

    /// <summary>
    /// An argument counts only when it is definite and is not a type argument that resolves to an
    /// empty member.
    /// </summary>
    private static bool IsRealArgument(CallableSymbol argument)
    {
        if(!argument.IsDefinite)
            return false;

        if(argument is TypeArgument && ((TypeArgument)argument).Argument.Resolved is EmptyMember)
            return false;

        return true;
    }

    /// <summary>
    /// True only when the field's evaluation against this constructor reports it as assigned.
    /// </summary>
    private static bool IsAssignedIn(OwnerScope field, ConstructorInitializer constructor)
    {
        return field.Evaluate(constructor) == OwnerReferenceKind.Assigned;
    }

    /// <summary>
    /// Recurses through type-reference elements. For example, List&lt;Map&lt;K, int&gt;&gt; is true
    /// because of the nested K, while List&lt;int&gt; is false.
    /// </summary>
    private static bool ContainsGenericParameter(LookupResult type)
    {
        if(type.IsGenericParameter)
            return true;

        var reference = type as TypeReference;
        if(reference != null)
        {
            foreach(object element in reference.Elements)
                if(ContainsGenericParameter((LookupResult)element))
                    return true;
        }

        return false;
    }

    /// <summary>
    /// Null-safe: true only for a type argument whose definition is an accessor-bound parameter.
    /// </summary>
    private static bool IsAccessorBoundArgument(TypeArgument argument)
    {
        if(argument == null)
            return false;

        var parameter = argument.Argument.Definition as ParameterDeclaration;
        if(parameter != null && parameter.IsAccessorBound)
            return true;

        return false;
    }

    /// <summary>
    /// Recognizes "field = parameter" statements and records them: the target is a size expression
    /// with default sizes, its bound is a type argument naming an accessor-bound parameter, and its
    /// rank owner is a field of the same owning type. Each match is added to skipped and mapped
    /// from field to the parameter's name. ListNode3 statements are passed over, try bodies are
    /// searched, and block children are scanned until the first child that returns false. Only a
    /// leading run of such assignments is collected.
    /// </summary>
    private bool CollectFieldInitializers(Statement2 statement, IMutableList<Statement2> skipped, IDictionaryBase<OwnerScope, string> initializers)
    {
        var reference = statement as ReferenceNode2;
        if(reference != null)
        {
            var size = reference.TargetRef.Value as MaxSizeExpression;
            if(size != null && size.Sizes.Data == default)
            {
                var argument = size.Bound.Value as TypeArgument;
                if(argument != null)
                {
                    var parameter = argument.Argument.Definition as ParameterDeclaration;
                    if(parameter != null && parameter.IsAccessorBound)
                    {
                        var field = size.Rank.Value.Owner2 as OwnerScope;
                        if(ReferenceEquals(field?.RequiredOwner, statement.RequiredOwner))
                        {
                            skipped.Add(reference);
                            initializers.SetValue(field, Style.GetName(parameter));
                            return true;
                        }
                    }
                }
            }
        }

        if(statement is ListNode3)
            return true;

        var tryStatement = statement as TryNode;
        if(tryStatement != null)
            return CollectFieldInitializers(tryStatement.Body.Value, skipped, initializers);

        var block = statement as ExceptionDocumentation;
        if(block != null)
        {
            foreach(Statement2 child in block.Children)
                if(!CollectFieldInitializers(child, skipped, initializers))
                    return false;
        }

        return false;
    }

    /// <summary>
    /// Writes a name qualified up its owner chain with "::". When the owner equals scope, it writes
    /// "#" instead of the qualifier. Specially marked declarations use their macro name, and the
    /// zero-pointer symbol becomes "nullptr". Non-simple properties are named Get&lt;Name&gt; when
    /// the left binding is present, or Set&lt;Name&gt; otherwise. Overloaded methods, meaning more
    /// than one with the same name in the owner, get a parenthesized list of parameter types so the
    /// overload can be identified.
    /// </summary>
    private void WriteQualifiedName(DeferredMember node, ContextBase scope)
    {
        if(node is DeclarationBase)
        {
            var type = (DeclarationBase)node;
            if(type.IsMarkedSpecial)
                Writer2.Write(ToMacroName(Style.GetName(type, false)));
            else
                Writer2.Write(Style.GetName(type, false));
        }

        if(!(node is Symbol))
            return;

        var symbol = (Symbol)node;
        if(symbol.DeclaredType == WellKnownNames.ZeroPointer)
        {
            Writer2.Write("nullptr");
            return;
        }

        if(!ReferenceEquals(symbol.RequiredOwner, scope))
        {
            WriteQualifiedName(symbol.RequiredOwner, scope);
            Writer2.Write("::");
        }
        else
            Writer2.Write("#");

        var property = node as ValueNode2;
        if(property == null || property.IsSimple)
            Writer2.Write(Style.GetName(symbol));
        else if(!property.LeftBinding.IsEmpty)
            Writer2.WriteFormat("Get{0}", new object[]{Style.GetName(symbol)});
        else
            Writer2.WriteFormat("Set{0}", new object[]{Style.GetName(symbol)});

        if(!(symbol is ClassSymbol3) || symbol.RequiredOwner.FindMethods((Context)symbol.Name.Value, false).Length <= 1)
            return;

        var method = (ClassSymbol3)symbol;
        Writer2.OpenParen();
        foreach(ParameterDeclaration parameter in method.MemberSet)
        {
            if(!ObjectTreeUtil.IsFirst(parameter))
                Writer2.Write(",");
            EmitOptional<LookupResult>(parameter.Type, null);
        }
        Writer2.CloseBracket();
    }

    /// <summary>
    /// Writes a "Declaring::" qualifier, with type arguments when the qualifier's type has generic
    /// elements. This happens when the qualifier's actual type and the group's declaring type (or
    /// an extension's first parameter type) satisfy IsSameTypeAs in one direction but not the
    /// other, and the actual type declares a method with the referenced name. Otherwise nothing is
    /// written.
    /// </summary>
    private void WriteQualifier(NamedReference reference)
    {
        MemberGroup2 group = reference.OwningGroup;
        if(group == null)
            return;

        DeclarationBase qualifier = null;
        IContainer container = group.Scope5.Container;
        if(container != null)
        {
            DeclarationBase actual = reference.Qualifier.Value.ReturnType.TypeDeclaration;
            DeclarationBase declaring = container.IsExtension ? container.Parameters[0].Type.Declaration : group.Scope5.Declaration.DeclaringType;
            if(actual.IsSameTypeAs(declaring) && !declaring.IsSameTypeAs(actual)
               && actual.Methods.Any(m => m is ClassSymbol3 && m.Name.Value == reference.namedMembers.Value))
                qualifier = declaring;
        }

        if(qualifier == null)
            return;

        Writer2.Write(Style.GetName(qualifier, false));

        var type = reference.Qualifier.Value.ReturnType as TypeReference;
        if(type != null && type.Elements.Any(ContainsGenericParameter))
        {
            Writer2.OpenAngle(true);
            bool first = true;
            foreach(LookupResult element in type.Elements)
            {
                if(!first)
                    Writer2.Write(", ", true);
                element.Accept(this, null);
                first = false;
            }
            Writer2.CloseBracket();
        }

        Writer2.Write("::");
    }

    /// <summary>
    /// Maps well-known framework types to runtime names and otherwise uses the styled declaration
    /// name. In generic mode, types with arguments are written as CODEX_GENERIC_TYPE(name,arg...).
    /// Otherwise arguments are written as name&lt;args&gt;. A nested type gets a "typename" prefix
    /// (in the non-generic case only when the reference's owner has children) and a "::Self"
    /// suffix. For example, in generic mode a non-nested List&lt;T&gt; gives
    /// "CODEX_GENERIC_TYPE(List,T)".
    /// </summary>
    private void WriteTypeName(TypeReference type)
    {
        DeclarationBase declaration = type.Reference.Resolved.Primary;
        Context fullName = declaration.FullName;
        string name;
        if(fullName == WellKnownNames.StringName)
            name = MapRuntimeTypeName("String");
        else if(fullName == WellKnownNames.ObjectName)
            name = MapRuntimeTypeName("Object");
        else if(fullName == WellKnownNames.ExceptionType)
            name = MapRuntimeTypeName("Exception");
        else if(fullName == WellKnownNames.EquatableName)
            name = MapRuntimeTypeName("IEquatable");
        else if(fullName == WellKnownNames.ComparableName)
            name = MapRuntimeTypeName("IComparable");
        else if(fullName == WellKnownNames.EnumerableName)
            name = MapRuntimeTypeName("IEnumerable");
        else if(fullName == WellKnownNames.EnumeratorName)
            name = MapRuntimeTypeName("IEnumerator");
        else
            name = Style.GetName(declaration, false);

        bool isNested = type.Reference.Resolved is TypeSymbol3 && (type.Reference.Resolved.HasChildren || type.Reference.Resolved.IsPartial);

        if(isGenericType && type.Elements.Count > 0)
        {
            if(isNested)
            {
                Writer2.Write("typename");
                Writer2.WriteSpace();
            }
            Writer2.Write("CODEX_GENERIC_TYPE");
            Writer2.OpenParen();
            Writer2.Write(name);
            foreach(LookupResult element in type.Elements)
            {
                Writer2.Write(",");
                element.Accept(this, null);
            }
            Writer2.CloseBracket();
        }
        else
        {
            if(isNested && type.RequiredOwner.HasChildren)
            {
                Writer2.Write("typename");
                Writer2.WriteSpace();
            }
            Writer2.Write(name);
            WriteTypeArgs(type.Elements);
        }

        if(isNested)
            Writer2.Write("::Self");
    }

    /// <summary>
    /// Bool and void use C++ keywords, and every other listed kind goes through MapRuntimeTypeName.
    /// Any kind not in the switch throws.
    /// </summary>
    private void WritePrimitiveName(Defaults type)
    {
        PrimitiveKind kind = type.Kind.Data;
        switch(kind)
        {
            case PrimitiveKind.Boolean: Writer2.Write("bool");                          return;
            case PrimitiveKind.SByte:   Writer2.Write(MapRuntimeTypeName("int8"));      return;
            case PrimitiveKind.Char:    Writer2.Write(MapRuntimeTypeName("zchar"));     return;
            case PrimitiveKind.Int16:   Writer2.Write(MapRuntimeTypeName("int16"));     return;
            case PrimitiveKind.Int32:   Writer2.Write(MapRuntimeTypeName("int32"));     return;
            case PrimitiveKind.Int64:   Writer2.Write(MapRuntimeTypeName("int64"));     return;
            case PrimitiveKind.Single:  Writer2.Write(MapRuntimeTypeName("float32"));   return;
            case PrimitiveKind.Double:  Writer2.Write(MapRuntimeTypeName("float64"));   return;
            case PrimitiveKind.Void:    Writer2.Write("void");                          return;
            default:
                throw ContextErrors.Unexpected<PrimitiveKind>(kind);
        }
    }

    public sealed override void Visit(TextFilterNode node, object options)
    {
        EmitDocLines(node, "@code", "@endcode");
    }

    public sealed override void Visit(FilterGroupNode node, object options)
    {
        if(node.IsUnset)
            return;

        Writer2.WriteLine("/*!");
        Writer2.LinePrefix = " * ";
        Writer2.Write("@brief ");
        Writer2.LinePrefix = " *        ";
        EmitAll<SingleChildNode>(node.Secondary);
        Writer2.LinePrefix = " * ";
        if(node.Primary.Count > 0)
        {
            Writer2.EnsureBlankLines(1);
            EmitAll<SingleChildNode>(node.Primary);
        }

        if(options == null)
        {
            if(node.NamedItems.Count > 0)
            {
                // The longest styled parameter name sets the alignment width, which is passed to
                // every NamedItemNode so their descriptions start in the same column.
                int width = node.NamedItems.Select(GetParameterNameLength).Max();

                Writer2.EnsureBlankLines(1);
                EmitEach<NamedItemNode>(node.NamedItems, width);
            }

            if(node.Pair.HasValue)
            {
                Writer2.EnsureBlankLines(1);
                EmitOptional<PairNode>(node.Pair, null);
            }
        }
        else if(node.NamedItems.Count > 0)
        {
            if(options == ReturnContext)
            {
                Writer2.EnsureBlankLines(1);
                Writer2.Write("@return ");
                // " * " plus "@return " is 11 characters, the width of this prefix, so wrapped
                // text lines up under the description.
                Writer2.LinePrefix = " *         ";
                if(node.NamedItems[0].Key.HasValue)
                    EmitOptional<ItemListNode>(node.NamedItems[0].Key, null);
                EmitAll<FilterNodeBase>(node.NamedItems[0].Child);
                Writer2.LinePrefix = " * ";
            }
            else if(options == ParameterContext)
            {
                Writer2.EnsureBlankLines(1);
                Writer2.Write("@param ");
                Writer2.LinePrefix = " *        ";
                Writer2.Write(Style.GetName(node.NamedItems[0].NameLookup.Resolved));
                Writer2.Write(" ");
                if(node.NamedItems[0].Key.HasValue)
                    EmitOptional<ItemListNode>(node.NamedItems[0].Key, null);
                EmitAll<FilterNodeBase>(node.NamedItems[0].Child);
                Writer2.LinePrefix = " * ";
            }
        }

        if(node.Members.Count > 0)
        {
            Writer2.EnsureBlankLines(1);
            EmitAll<MemberSourceNode>(node.Members);
        }

        if(node.Types.Count > 0)
        {
            Writer2.EnsureBlankLines(1);
            EmitAll<TypeLookupNode>(node.Types);
        }

        Writer2.EnsureNewLine();
        Writer2.LinePrefix = null;
        Writer2.WriteLine(" */");
    }

    public sealed override void Visit(MemberSourceNode node, object options)
    {
        Writer2.EnsureNewLine();
        Writer2.Write("@exception ");
        Writer2.LinePrefix = " *            ";
        Writer2.Write(Style.GetName(node.Members.Resolved, false));
        Writer2.Write(" ");
        EmitAll<FilterNodeBase>(node.Nested);
        Writer2.LinePrefix = " * ";
    }

    /// <summary>
    /// A single plain-text child gets a Doxygen inline command: \b for bold, \e for italic, \c for
    /// monospaced, and nothing for underline. No-wrap keeps the command and its word on one line,
    /// and a break hint follows. Any other content is emitted without styling. An unknown style
    /// throws.
    /// </summary>
    public sealed override void Visit(TextStyleNode node, object options)
    {
        if(node.Child.Count == 1 && node.Child[0] is TextNode3)
        {
            string s;
            switch(node.Style.Data)
            {
                case TextStyle.Bold:        s = "\\b ";           break;
                case TextStyle.Italic:      s = "\\e ";           break;
                case TextStyle.Monospaced:  s = "\\c ";           break;
                case TextStyle.Underline:   s = "";               break;
                default:                    throw ContextErrors.Unexpected<TextStyle>(node.Style.Data);
            }
            BeginNoWrap();
            Writer2.Write(s);
            EmitAll<FilterNodeBase>(node.Child);
            EndNoWrap();
            Writer2.BreakHint(100);
            return;
        }

        EmitAll<FilterNodeBase>(node.Child);
    }

    public sealed override void Visit(EmptyNode node, object options)
    {
        // "\n" is the Doxygen forced line-break command. The real newline that follows keeps the
        // comment source readable.
        Writer2.Write("\\n");
        Writer2.NewLine();
    }

    /// <summary>
    /// Writes one list item and indents its continuation lines by the marker's width. A bullet "- "
    /// adds 2 spaces. A numbered item uses its 1-based index in the parent list, so the third item
    /// is "3. ", and adds 3 spaces. When the index cannot be found, it uses Doxygen's auto-number
    /// marker "-# ". The prefix is restored afterwards, and a blank line is ensured only if the
    /// item produced new lines.
    /// </summary>
    public sealed override void Visit(ContextNode node, object options)
    {
        Writer2.EnsureNewLine();
        string nl = Writer2.LinePrefix;
        int len = Writer2.LineCount;

        switch(node.Context)
        {
            case ListStyle.Bullet:
                Writer2.Write("- ");
                Writer2.LinePrefix += "  ";
                break;
            case ListStyle.Number:
                ScopeNode list;
                int i;
                if((list = node.Parent as ScopeNode) != null && (i = list.Contexts.IndexOf(node)) >= 0)
                    Writer2.Write($"{i + 1}. ");
                else
                    Writer2.Write("-# ");
                Writer2.LinePrefix += "   ";
                break;

            default:
                throw ContextErrors.Unexpected<ListStyle>(node.Context);
        }

        EmitAll<FilterNodeBase>(node.Scope2);

        Writer2.LinePrefix = nl;
        if(Writer2.LineCount > len)
            Writer2.EnsureBlankLines(1);
    }

    /// <summary>
    /// A list is separated by a blank line from siblings before and after it, but not at the start
    /// or end of its parent.
    /// </summary>
    public sealed override void Visit(ScopeNode node, object options)
    {
        if(!ObjectTreeUtil.IsFirst(node))
            Writer2.EnsureBlankLines(1);

        EmitAll<ContextNode>(node.Contexts);

        if(!ObjectTreeUtil.IsLast(node, null))
            Writer2.EnsureBlankLines(1);
    }

    public sealed override void Visit(SingleChildNode node, object options)
    {
        if(!ObjectTreeUtil.IsFirst(node))
            Writer2.EnsureBlankLines(1);
        EmitAll<FilterNodeBase>(node.Child);
    }

    public sealed override void Visit(NamedItemNode node, object options)
    {
        Writer2.EnsureNewLine();

        string name = Style.GetName(node.NameLookup.Resolved);
        Writer2.WriteFormat("@param {0} ", new object[]{name});

        if(options is int length)
        {
            Writer2.LinePrefix = " *         " + new string(' ', length);

            int diff = length - name.Length;
            while(diff-- > 0) Writer2.Write(" ");
        }

        if(node.Key.HasValue)
            EmitOptional<ItemListNode>(node.Key, null);
        EmitAll<FilterNodeBase>(node.Child);

        if(options is int)
            Writer2.LinePrefix = " * ";
    }

    /// <summary>
    /// A referenced name is written in italics with \e, kept on one line, with a break hint after
    /// it.
    /// </summary>
    public sealed override void Visit(NameLookupNode node, object options)
    {
        BeginNoWrap();
        Writer2.Write("\\e ");
        Writer2.Write(Style.GetName(node.Lookup.Resolved));
        EndNoWrap();
        Writer2.BreakHint(100);
    }

    public sealed override void Visit(PairNode node, object options)
    {
        Writer2.Write("@return ");
        Writer2.LinePrefix = " *         ";
        if(node.First.HasValue)
            EmitOptional<ItemListNode>(node.First, null);
        EmitAll<FilterNodeBase>(node.Second);
        Writer2.LinePrefix = " * ";
    }

    /// <summary>
    /// Without a size, this is an array initializer. Otherwise it nests the runtime Array rank+1
    /// times around the element type. For example, Position 0 gives Array&lt;T&gt;(n), and Position
    /// 1 gives Array&lt;Array&lt;T&gt;&gt;(n). A size expression that is not Int32 is wrapped in
    /// static_cast to the runtime int32.
    /// </summary>
    public sealed override void Visit(CompositeExpression node, object options)
    {
        if(!node.Size.HasValue)
            { WriteArrayInitializer(node); return; }

        int rank = node.Position.Data;
        for(int i = 0; i <= rank; i++)
        {
            Writer2.Write(MapRuntimeTypeName("Array"));
            Writer2.OpenAngle(true);
        }

        EmitOptional<LookupResult>(node.Result, null);

        for(int i = 0; i <= rank; i++)
            Writer2.CloseBracket();

        Writer2.OpenParen();
        if(!node.Size.Value.ReturnType.Matches(Defaults.Int32Type))
        {
            Writer2.Write("static_cast");
            Writer2.OpenAngle(true);
            Writer2.Write(MapRuntimeTypeName("int32"));
            Writer2.CloseBracket();
            Writer2.OpenParen();
            EmitOptional<CallableSymbol>(node.Size, null);
            Writer2.CloseBracket();
        }
        else
            EmitOptional<CallableSymbol>(node.Size, null);
        Writer2.CloseBracket();
    }

    /// <summary>
    /// Written as castSafe&lt;Target&gt;(inner), using the runtime spelling.
    /// </summary>
    public override void Visit(WrappedExpression node, object options)
    {
        Writer2.Write(MapRuntimeTypeName("castSafe"));
        Writer2.OpenAngle(true);
        EmitOptional<LookupResult>(node.Reference, null);
        Writer2.CloseBracket();
        Writer2.OpenParen();
        EmitOptional<CallableSymbol>(node.Inner, null);
        Writer2.CloseBracket();
    }

    public override void Visit(NameHolder node, object options)
    {
        // Written as a C++ wide character literal, L'c', with the stored text placed between the
        // quotes.
        Writer2.WriteFormat("L'{0}'", new object[]{node.Names.Value});
    }

    /// <summary>
    /// Writes a type's default value. A generic parameter gives TypeOf&lt;T&gt;::Default(),
    /// runtime-qualified only in inline contexts. The native-int struct gives nullptr, and any
    /// other struct gives T(). Anything else becomes a C-style cast of zero, "(T) 0".
    /// </summary>
    public override void Visit(LeafNode node, object options)
    {
        LookupResult type = node.Reference.Value;

        if(type.IsGenericParameter)
        {
            Writer2.Write(IsInlineContext ? MapRuntimeTypeName("TypeOf") : "TypeOf");
            Writer2.OpenAngle(true);
            Writer2.Write(type.GenericParameter.Label.Value);
            Writer2.CloseBracket();
            Writer2.Write("::Default()");
            return;
        }

        if(type.TypeDeclaration.TypeKind == SymbolKind.Struct)
        {
            if(type.TypeDeclaration.FullName == WellKnownNames.NintType)
            {
                Writer2.Write("nullptr");
                return;
            }
            Writer2.Write(Style.GetName(type.TypeDeclaration, false));
            Writer2.Write("()");
            return;
        }

        Writer2.OpenParen();
        type.Accept(this, null);
        Writer2.CloseBracket();
        Writer2.Write(" 0", true);
    }

    /// <summary>
    /// Written as an indexing expression: the right operand is the indexed object and the left
    /// operand goes inside the square brackets. An index that is not Int32 is cast with static_cast
    /// to the runtime int32, for example "a[static_cast&lt;int32&gt;(i)]".
    /// </summary>
    public sealed override void Visit(BinaryOperation node, object options)
    {
        EmitOptional<CallableSymbol>(node.RightOperand, null);

        if(!node.LeftOperand.Value.ReturnType.Matches(Defaults.Int32Type))
        {
            Writer2.OpenSquare();
            Writer2.Write("static_cast");
            Writer2.OpenAngle(true);
            Writer2.Write(MapRuntimeTypeName("int32"));
            Writer2.CloseBracket();
            Writer2.OpenParen();
            EmitOptional<CallableSymbol>(node.LeftOperand, null);
            Writer2.CloseBracket();
            Writer2.CloseBracket();
            return;
        }

        Writer2.OpenSquare();
        EmitOptional<CallableSymbol>(node.LeftOperand, null);
        Writer2.CloseBracket();
    }

    /// <summary>
    /// Written as instanceOf&lt;Type&gt;(inner), using the runtime spelling.
    /// </summary>
    public override void Visit(ForwardingSymbol node, object options)
    {
        Writer2.Write(MapRuntimeTypeName("instanceOf"));
        Writer2.OpenAngle(true);
        EmitOptional<LookupResult>(node.TypeMap, null);
        Writer2.CloseBracket();
        Writer2.OpenParen();
        EmitOptional<CallableSymbol>(node.Inner, null);
        Writer2.CloseBracket();
    }

    public sealed override void Visit(ModifierNode node, object options)
    {
        // The 64-bit form is chosen by the node's IsStatic flag or by an Int64 target. The
        // minimum-value flag compares against long.MinValue or int.MinValue to match that width.
        bool isLong = node.IsStatic.Data || node.Target.IsPrimitive(PrimitiveKind.Int64);
        EmitIntegerWithSuffix(node, "ULL", "LL",
                              isLong ? node.Timestamp.Data == long.MinValue : node.Timestamp.Data == int.MinValue,
                              isLong);
    }

    public sealed override void Visit(EmptyNode4 node, object options)
    {
        Writer2.Write("nullptr");
    }

    /// <summary>
    /// Writes an object creation. For class types it adds CODEX_NEW, and wraps the whole expression
    /// in the runtime wrap(...) when the node is a member or local and its parent is not lv. Each
    /// argument is written through WriteOperand against the candidate's parameter type at the same
    /// index, so the candidate needs at least as many parameters as there are arguments. With no
    /// candidate the parentheses stay empty.
    /// </summary>
    public sealed override void Visit(OverloadSet3 node, object options)
    {
        bool isClass = node.Source.Value.SatisfiesConstraint(SymbolKind.Class) && !(node.Parent is lv);
        bool wrapped = isClass && (node.IsMember || node.IsLocalOf);
        if(wrapped)
        {
            Writer2.Write(MapRuntimeTypeName("wrap"));
            Writer2.OpenParen();
        }
        if(isClass)
        {
            Writer2.Write("CODEX_NEW");
            Writer2.WriteSpace();
        }

        WriteTypeName(node.Source.Value);
        Writer2.OpenParen();
        if(node.Candidate != null)
        {
            ItemList<ParameterDeclaration> parameters = node.Candidate.MemberSet;
            for(int i = 0; i < node.Alternatives.Count; i++)
            {
                if(i > 0)
                {
                    Writer2.Write(",");
                    Writer2.BreakHint(600);
                    Writer2.WriteSpaceIf(true);
                }
                else
                    Writer2.BreakHint(600);

                CallableSymbol argument = node.Alternatives[i];
                LookupResult parameterType = parameters[i].Type.Value;
                WriteOperand(argument, parameterType, false, false);
            }
        }
        Writer2.CloseBracket();

        if(wrapped)
            Writer2.CloseBracket();
    }

    public override void Visit(RealLiteralNode node, object options)
    {
        // Real literals take the "f" suffix form.
        EmitDoubleWithSuffix(node, "f", null, true);
    }

    public sealed override void Visit(StringLiteralNode node, object options)
    {
        string text = MaybeObfuscateName(node.Text.Value);
        bool narrow = true;
        foreach(char c in text)
            if(c >= 256)
            {
                narrow = false;
                break;
            }

        if(narrow && text.Replace("\\\\", "").Replace('u', 'x').ToLowerInvariant().Contains("\\x"))
            narrow = false;

        Writer2.WriteFormat(narrow ? "\"{0}\"_CX" : "L\"{0}\"_CX", new object[]{text});
    }

    public sealed override void Visit(ExceptionDocumentation node, object options)
    {
        // A newline follows each emitted block.
        base.Visit(node, options);
        Writer2.NewLine();
    }

    public override void Visit(IdentifiedNode node, object options)
    {
        // Guid-tagged region markers surround the region, and a placeholder body is supplied for
        // the empty case.
        EmitGuidTag(node, "NATIVE_REGION_BEGIN (\"{0}\")",
                          "NATIVE_REGION_END   (\"{0}\")",
                          "// TODO: Implement!\nthrow;");
    }

    /// <summary>
    /// Writes a C++ range-based for. The loop variable is declared in DeclarationContext. A
    /// class-typed collection is prefixed with "~", and wrapped in the runtime wrap(...) when it is
    /// a call result or an accessor-bound parameter argument, giving for example "for (x :
    /// ~wrap(GetItems()))".
    /// </summary>
    public sealed override void Visit(CompositeNode node, object options)
    {
        Writer2.Write("for ", true);
        Writer2.Write("(");
        EmitOptional<ParameterDeclaration>(node.Argument, DeclarationContext);
        Writer2.Write(" : ", true);

        bool wrap = false;
        if(node.Callee.Value.ReturnType.SatisfiesConstraint(SymbolKind.Class))
        {
            wrap = node.Callee.Value is CallExpression || IsAccessorBoundArgument(node.Callee.Value as TypeArgument);
            Writer2.Write("~");

            if(wrap)
            {
                Writer2.Write("wrap");
                Writer2.OpenParen();
            }
        }

        EmitOptional<CallableSymbol>(node.Callee, null);
        if(wrap)
            Writer2.CloseBracket();
        Writer2.WriteLine(")");

        EmitEmbeddedStatement(node.Body.Value, null);
    }

    public sealed override void Visit(ReturnNode node, object options)
    {
        Writer2.Write("return");
        if(node.Expression.HasValue)
        {
            Writer2.WriteSpace();
            // The returned value is written through WriteOperand against the method's declared
            // return type.
            WriteOperand(node.Expression.Value, node.Method.Scope4.Value, false, false);
        }
        Writer2.WriteLine(";");
    }

    /// <summary>
    /// Adds its own braces and prologue unless it is placed as a plain block. Without a handler,
    /// only the body statements are written. With a handler, a named catch parameter becomes
    /// "T&amp; name". An unnamed parameter of the base exception type becomes the catch-all "...",
    /// and any other unnamed type becomes "T&amp;".
    /// </summary>
    public sealed override void Visit(TryNode node, object options)
    {
        BlockContext placement = node.Placement;
        bool braced = placement != BlockContext.Block;

        if(braced)
        {
            Writer2.WriteLine("{");
            Writer2.Indent();
            WriteBlockPrologue(placement, node);
        }

        if(node.Handler.IsEmpty)
        {
            EmitStatements(node.Body.Value.Children.Where(IsEmittable), null);
        }
        else
        {
            Writer2.WriteLine("try");
            Writer2.WriteLine("{");
            Writer2.Indent();

            EmitStatements(node.Body.Value.Children.Where(IsEmittable), null);

            Writer2.Unindent();
            Writer2.WriteLine("}");
            Writer2.Write("catch ", true);
            Writer2.Write("(");

            ParameterDeclaration caught = node.CatchParameter.Value;
            if(caught.Name.HasValue)
            {
                caught.Type.Value.Accept(this, null);
                Writer2.Write("& ", true);
                Writer2.Write(Style.GetName(caught));
            }
            else if(caught.Type.Value.IsEquivalentTo(WellKnownNames.ExceptionType))
                Writer2.Write("...");
            else
            {
                caught.Type.Value.Accept(this, null);
                Writer2.Write("&");
            }

            Writer2.WriteLine(")");

            EmitOptional<ExceptionDocumentation>(node.Handler, null);
        }

        if(braced)
        {
            Writer2.Unindent();
            Writer2.WriteLine("}");
        }
    }

    private int GetParameterNameLength(NamedItemNode item)
    {
        return Style.GetName(item.NameLookup.Resolved).Length;
    }
}
