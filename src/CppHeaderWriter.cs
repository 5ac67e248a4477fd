/*
 * Writes C++ out-of-class definitions for a type's members by visiting its declaration tree. Each
 * top-level visit writes a file header with preprocessor lines, includes, an optional include
 * guard and the opening namespaces. Then come the member definitions qualified with the owner's
 * name, the extension methods and the static initializer functions. A footer closes the namespaces
 * and the guard, so header and footer must always be paired. When a style is set, output is
 * written inside minify blocks, with preprocessor lines kept outside them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed partial class CppHeaderWriter : CppWriterBase {
    public CppHeaderWriter(TextWriter writer, GenerationContext context, string moduleName) : base(writer, context, moduleName) { }

    public override void Visit(ClassSymbol2 declaringNode, object context) {
        if (HasStyle) BeginMinify();

        WriteFileHeader(declaringNode);
        this.EmitAll<AttributeSection>(declaringNode.AttributeLists);
        this.WriteDeferredMembers();
        WriteExtensionMethods(declaringNode);
        WriteStaticInitializers(declaringNode);
        WriteFileFooter(declaringNode);

        if (HasStyle) EndMinify();
    }

    /// <summary>
    /// Defines a constant outside its class as const &lt;type&gt; Owner&lt;args&gt;::Name =
    /// &lt;initializer&gt;;, visiting the type with ConstTypeContext.
    /// </summary>
    public override void Visit(EmptyMember declaringNode, object context) {
        if (!ShouldEmit(declaringNode)) return;

        // A line end is written only when an emitted sibling comes before, so the first member
        // starts right after the preceding output.
        if (ObjectTreeUtil.IsPrecededBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }

        base.WriteAttributes(declaringNode.Attributes, true, null);
        this.WriteTemplateHeader(declaringNode.RequiredOwner.ChildNodes);
        Writer2.WriteText("const");
        Writer2.Space();
        declaringNode.Scope4.Value.Accept(this, ConstTypeContext);
        Writer2.Space();
        Writer2.WriteText(Style.FormatName(declaringNode.RequiredOwner, false));
        WriteTemplateArgs(declaringNode.RequiredOwner.ChildNodes);
        Writer2.WriteText("::");
        Writer2.WriteText(Style.FormatName(declaringNode));
        Writer2.WriteLines(" = ", true);
        this.EmitOptional<CallableSymbol>(declaringNode.Arguments, null);
        Writer2.Write(";");

        // The last emitted member gets a trailing line end, which separates the group from what
        // follows.
        if (!ObjectTreeUtil.IsFollowedBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Constructor definition: the name after :: is the owner's own name, followed by the
    /// parameters, trailing qualifiers and the full body.
    /// </summary>
    public override void Visit(ConstructorInitializer declaringNode, object context) {
        if (!ShouldEmit(declaringNode)) return;

        if (ObjectTreeUtil.IsPrecededBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }

        base.WriteAttributes(declaringNode.Attributes, true, null);
        this.WriteTemplateHeader(declaringNode.RequiredOwner.ChildNodes);
        WriteBaseTypeList(declaringNode.RequiredOwner);
        Writer2.WriteText("::");
        Writer2.WriteText(Style.FormatName(declaringNode.RequiredOwner, false));
        Writer2.BeginParenGroup();
        this.EmitDelimitedList<ParameterDeclaration>(declaringNode.MemberSet, true, null);
        Writer2.EndGroup();
        this.WriteTrailingQualifiers(declaringNode, true);
        this.WriteConstructorBody(declaringNode);

        if (!ObjectTreeUtil.IsFollowedBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Lighter variant with no attribute sections, deferred members or static initializers: just
    /// the header, extension methods and footer.
    /// </summary>
    public override void Visit(AnnotatedNode declaringNode, object context) {
        if (HasStyle) BeginMinify();

        WriteFileHeader(declaringNode);
        WriteExtensionMethods(declaringNode);
        WriteFileFooter(declaringNode);

        if (HasStyle) EndMinify();
    }

    public override void Visit(ClassSymbol3 declaringNode, object context) {
        // Constructor initializers are handled by their own overload and skipped here.
        if (declaringNode is ConstructorInitializer) return;
        if (!ShouldEmit(declaringNode)) return;

        if (ObjectTreeUtil.IsPrecededBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }

        base.WriteAttributes(declaringNode.Attributes, true, null);
        this.WriteTemplateHeader(declaringNode.RequiredOwner.ChildNodes);
        // Two template headers are written: the owner's type parameters first, then the method's
        // own.
        this.WriteTemplateHeader(declaringNode.TypeParameters2);
        declaringNode.Scope4.Value.Accept(this, null);
        Writer2.Space();
        WriteBaseTypeList(declaringNode.RequiredOwner);
        Writer2.WriteText("::");
        Writer2.WriteText(Style.FormatName(declaringNode));
        Writer2.BeginParenGroup();
        this.EmitDelimitedList<ParameterDeclaration>(declaringNode.MemberSet, true, null);
        Writer2.EndGroup();
        this.WriteSignatureSuffix(declaringNode, false, null);
        Writer2.EndLine();

        // Exception documentation following the signature is written in minify mode when a style
        // is set.
        if (HasStyle) BeginMinify();
        this.EmitOptional<ExceptionDocumentation>(declaringNode.Attributes2, null);
        if (HasStyle) EndMinify();

        if (!ObjectTreeUtil.IsFollowedBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }
    }

    public override void Visit(ValueNode2 declaringNode, object context) {
        if (!ShouldEmit(declaringNode)) return;

        if (ObjectTreeUtil.IsPrecededBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }

        // A plain accessor becomes one function named after the property, with no Get prefix.
        // Otherwise a getter is written only when LeftBinding has a value, named GetName().
        if (declaringNode.IsPlainAccessor) {
            // Attributes named Flags are left off the getter, while the setter below leaves off
            // attributes named Marshal.
            this.WriteAttributes(declaringNode.Attributes, true, attribute => attribute.AttributeTable.Value != WellKnownNames.FlagsName);
            this.WriteTemplateHeader(declaringNode.RequiredOwner.ChildNodes);
            declaringNode.Scope4.Value.Accept(this, null);
            Writer2.Space();
            WriteBaseTypeList(declaringNode.RequiredOwner);
            Writer2.WriteText("::");
            Writer2.WriteText(Style.FormatName(declaringNode));
            Writer2.WriteText("()");
            this.WriteSignatureSuffix(declaringNode, false, null);
            Writer2.EndLine();

            if (HasStyle) BeginMinify();
            this.EmitOptional<ExceptionDocumentation>(declaringNode.LeftBinding, null);
            if (HasStyle) EndMinify();
        }
        else if (declaringNode.LeftBinding.HasValue) {
            this.WriteAttributes(declaringNode.Attributes, true, attribute => attribute.AttributeTable.Value != WellKnownNames.FlagsName);
            this.WriteTemplateHeader(declaringNode.RequiredOwner.ChildNodes);
            declaringNode.Scope4.Value.Accept(this, null);
            Writer2.Space();
            WriteBaseTypeList(declaringNode.RequiredOwner);
            Writer2.WriteFormat("::Get{0}", new object[] { Style.FormatName(declaringNode) });
            Writer2.WriteText("()");
            this.WriteSignatureSuffix(declaringNode, false, null);
            Writer2.EndLine();

            if (HasStyle) BeginMinify();
            this.EmitOptional<ExceptionDocumentation>(declaringNode.LeftBinding, null);
            if (HasStyle) EndMinify();
        }

        if (declaringNode.RightBinding.HasValue) {
            if (declaringNode.LeftBinding.HasValue) {
                Writer2.EndLine();
            }

            this.WriteAttributes(declaringNode.Attributes, true, attribute => attribute.AttributeTable.Value != WellKnownNames.MarshalName);
            this.WriteTemplateHeader(declaringNode.RequiredOwner.ChildNodes);
            Writer2.WriteText("void");
            Writer2.Space();
            WriteBaseTypeList(declaringNode.RequiredOwner);
            Writer2.WriteFormat("::Set{0}", new object[] { Style.FormatName(declaringNode) });
            Writer2.BeginParenGroup();
            declaringNode.ValueSlot.Value.Type.Value.Accept(this, null);
            Writer2.Space();
            Writer2.WriteText(this.GetSetterParameterName(declaringNode));
            Writer2.EndGroup();
            this.WriteSignatureSuffix(declaringNode, false, null);
            Writer2.EndLine();

            if (HasStyle) BeginMinify();
            this.EmitOptional<ExceptionDocumentation>(declaringNode.RightBinding, null);
            if (HasStyle) EndMinify();
        }

        if (!ObjectTreeUtil.IsFollowedBy<Symbol>(declaringNode, ShouldEmit)) {
            Writer2.EndLine();
        }
    }

    public override void Visit(StructDeclaration declaringNode, object context) {
        if (HasStyle) BeginMinify();

        WriteFileHeader(declaringNode);
        this.EmitAll<AttributeSection>(declaringNode.MemberLists);
        this.WriteDeferredMembers();
        WriteExtensionMethods(declaringNode);
        WriteStaticInitializers(declaringNode);
        WriteFileFooter(declaringNode);

        if (HasStyle) EndMinify();
    }

    /// <summary>
    /// Definitions are never written inline, runtime type names pass through unchanged, and
    /// ElementFilter decides which symbols are emitted.
    /// </summary>
    protected override bool IsInlineContext =>
        false;

    protected override string MapRuntimeTypeName(string typeName) =>
        typeName;

    protected override bool ShouldEmit(Symbol symbol) => ElementFilter.IsEmittable(symbol);

    /// <summary>
    /// Writes the declaration's extension method definitions under a dashed banner, which is left
    /// out when wrap is suppressed. The leading line end is skipped for AnnotatedNode, whose visit
    /// calls this right after the file header.
    /// </summary>
    private void WriteExtensionMethods(DeclarationBase declaration) {
        if (declaration.Fields.Length == 0) return;

        if (!(declaration is AnnotatedNode)) Writer2.EndLine();
        if (!Writer2.SuppressWrap) {
            Writer2.CurrentLine = "// ";
            Writer2.PadToWidth('-');
            Writer2.Write("Extension Methods");
            Writer2.PadToWidth('-');
            Writer2.CurrentLine = null;
        }

        ClassSymbol3[] methods = declaration.Fields.ToArray();
        for (int index = 0; index < methods.Length; index++) {
            ClassSymbol3 extensionMethod = methods[index];
            if (index == 0) Writer2.EndLine();

            base.WriteAttributes(extensionMethod.Attributes, true, null);
            this.WriteTemplateHeader(declaration.RequiredOwner.ChildNodes);
            WriteApiMacro(extensionMethod);
            extensionMethod.Scope4.Value.Accept(this, null);
            Writer2.Space();
            WriteBaseTypeList(declaration);
            Writer2.WriteText("::");
            Writer2.WriteText(Style.FormatName(extensionMethod));
            Writer2.BeginParenGroup();
            // Index 0 is skipped, so the first parameter never appears in the definition. Each
            // remaining parameter gets a break mark, with a comma before every one but the first.
            // For parameters (self, a, b) the written list is (a, b).
            for (int i = 1; i < extensionMethod.MemberSet.Count; i++) {
                if (i > 1) {
                    Writer2.WriteText(",");
                    Writer2.MarkBreak(600);
                    Writer2.SpaceIfNeeded(true);
                }
                else Writer2.MarkBreak(600);
                extensionMethod.MemberSet[i].Accept(this, null);
            }
            Writer2.EndGroup();
            this.WriteSignatureSuffix(extensionMethod, false, null);
            Writer2.EndLine();

            if (HasStyle) BeginMinify();
            this.EmitOptional<ExceptionDocumentation>(extensionMethod.Attributes2, null);
            if (HasStyle) EndMinify();

            // A line end is written only between methods; the footer adds its own.
            if (index + 1 < methods.Length) Writer2.EndLine();
        }
    }

    /// <summary>
    /// Closes one namespace brace per namespace path segment, matching the header's openings. When
    /// the declaration has children, it then flushes pending output and writes #endif for the
    /// include guard, outside minify.
    /// </summary>
    private void WriteFileFooter(DeclarationBase declaration) {
        Writer2.EndLine();

        for (int count = declaration.ContainingType.NamespacePath.Value.SegmentCount, i = 0; i < count; i++) {
            Writer2.WriteLines("} ", true);
        }
        if (!declaration.HasChildren) return;

        PauseMinify();
        Writer2.FlushPending();
        Writer2.EndLine();
        Writer2.Write("#endif");
        ResumeMinify();
    }

    private void WriteFileHeader(DeclarationBase declaration) {
        // Preprocessor lines are written with minify paused so that each keeps its own line.
        PauseMinify();
        WriteHeaderComment(Writer2, "// ");
        // Declarations without children get the module export include. Declarations with children
        // get an include guard instead, and ExportPrefix is used only when there is no guard.
        if (EmitApiMacro && !declaration.HasChildren) {
            Writer2.WriteLineFormat("#include \"{0}/{1}_{2}.Export.h\"", new object[] { outputName, Scope.ProjectName, Scope.ModuleName });
            Writer2.EndLine();
        }

        if (declaration.HasChildren) {
            // The guard is built from the full name's segments, uppercased with dots turned into
            // underscores: segments rendering as Foo.Bar give FOO_BAR_HPP.
            string guard = declaration.FullName.GetSegments().ToString().ToUpperInvariant().Replace('.', '_') + "_HPP";
            Writer2.WriteText("#ifndef");
            Writer2.Space();
            Writer2.Write(guard);
            Writer2.EndLine();
            Writer2.WriteText("#define");
            Writer2.Space();
            Writer2.Write(guard);
            Writer2.EndLine();
        }
        else if (ExportPrefix != null) {
            Writer2.Write(string.Format("#include \"{0}\"", ExportPrefix));
            Writer2.EndLine();
        }

        if (declaration.IsSerialized) {
            Writer2.Write(string.Format("#include \"{0}/{1}.h\"", "CodeX", "CodeX_System.Native"));
            Writer2.EndLine();
        }
        ResumeMinify();

        bool compact = HasStyle;
        // Friend includes and the GUID block follow the preprocessor section and may be compacted.
        // An empty GUID writes nothing.
        HeaderDependencyWriter dependencies = currentScope.GetDependencies(declaration);
        dependencies.EmitFriendIncludes(Writer2, compact, currentScope);
        if (declaration.UniqueId != Guid.Empty) {
            this.WriteGuid(declaration.UniqueId, NativeBlockPlacement.Declaration, compact);
            Writer2.EndLine();
        }

        string space = compact ? "" : " ";
        // Namespaces open nested on one line. Segments A and B give namespace A { namespace B {
        // normally and namespace A{namespace B{ when compact, and WriteFileFooter closes them by
        // the same segment count.
        Writer2.Write(string.Format("namespace {0}" + space + "{{", declaration.ContainingType.NamespacePath.Value.GetSegments().JoinWith(space + "{" + space + "namespace ")));
        Writer2.EndLine();
        // In wrapping mode the macro gets an explanatory comment and its own line. When wrap is
        // suppressed, a trailing space keeps it apart from the next token.
        if (!Writer2.SuppressWrap) {
            Writer2.Write("// Use Code-X bootstrap module.");
            Writer2.EndLine();
            Writer2.Write("CODEX_SYSTEM_USE_ALL");
            Writer2.EndLine();
        }
        else {
            Writer2.Write("CODEX_SYSTEM_USE_ALL ");
        }
        dependencies.WriteDefinitionUsings(Writer2, compact);
    }

    /// <summary>
    /// Writes one function per collected static initializer, returning the initializer expression,
    /// for example Object::ptr Owner::StaticInitializer_Name() { return &lt;expr&gt;; }. Nothing is
    /// written when there are no initializers.
    /// </summary>
    private void WriteStaticInitializers(DeclarationBase declaration) {
        List<OwnerScope> initializers = this.CollectStaticInitializers(declaration);
        if (initializers.Count == 0) return;

        if (!Writer2.SuppressWrap) {
            Writer2.EndLine();
            Writer2.CurrentLine = "// ";
            Writer2.PadToWidth('-');
            Writer2.Write("Static Initializer Functions");
            Writer2.PadToWidth('-');
            Writer2.CurrentLine = null;
        }

        foreach (OwnerScope field in initializers) {
            Writer2.EndLine();
            this.WriteTemplateHeader(field.RequiredOwner.ChildNodes);
            Writer2.WriteText(MapRuntimeTypeName("Object") + "::ptr");
            Writer2.Space();
            Writer2.WriteText(Style.FormatName(field.RequiredOwner, false));
            WriteTemplateArgs(field.RequiredOwner.ChildNodes);
            Writer2.WriteFormat("::StaticInitializer_{0}", new object[] { Style.FormatName(field) });
            Writer2.Write("()");
            Writer2.BeginBraceGroup();
            Writer2.Indent();
            Writer2.WriteText("return");
            Writer2.Space();
            field.CallableRef.Value.Accept(this, null);
            Writer2.WriteText(";");
            Writer2.Outdent();
            Writer2.EndGroup();
            Writer2.EndLine();
        }
    }
}
