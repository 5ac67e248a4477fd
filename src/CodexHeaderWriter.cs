/*
 * Generates C++ header text for declarations, with one Visit override per node kind writing
 * through Writer2. Type-level visits (class, struct, interface, enum, delegate) put their body
 * between WriteFileStart and WriteFileEnd. WriteFileStart writes the include guard, includes and
 * forward declarations, then opens namespaces through ContainingType.Accept(this, true).
 * WriteFileEnd closes them through Accept(this, false) and writes #endif. Member visits first call
 * WriteAccess, which writes an access label only when it differs from the shared currentAccess
 * field, so each type visit resets that field before its members are emitted. Styled nodes wrap
 * the whole output in BeginMinify/EndMinify.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Build.Framework;
using System.Linq;

internal sealed class CodexHeaderWriter : CppWriterBase
{
    /// <summary>
    /// Access section the output is currently in. Class and interface visits reset it to Private
    /// and struct visits reset it to Public, matching C++ defaults, so a member gets a label only
    /// when its access differs from what the compiler would assume.
    /// </summary>
    private AccessKind currentAccess;

    public CodexHeaderWriter(TextWriter writer, GenerationContext context, string output) : base(writer, context, output)
    {
    }

    public override void Visit(ClassSymbol2 node, object arg)
    {
        // Special nodes produce only a guarded macro definition from WriteForwardHeader, with no
        // class body and no namespace wrapping.
        if (node.IsMarkedSpecial)
        {
            WriteForwardHeader(node);
            return;
        }
        // Computed once so the same styled flag drives minification and is passed to
        // EmitCustomCode for the class-body block.
        bool styled = IsStyledNode(node);
        if (styled)
        {
            BeginMinify();
        }
        WriteFileStart(node);
        EmitNode(node.ImplementsList);
        base.EmitAttributes(node.Attributes, true, null);
        EmitTemplateParameters(node.ChildNodes);
        if (!node.IsPublic && !Writer2.SuppressWrap)
        {
            Writer2.Write("CODEX_API_PRIVATE ");
        }
        string name = Style.GetName(node, false);
        Writer2.WriteText("class");
        Writer2.Space();
        Writer2.WriteText(name);
        // A sealed declaration maps to the C++ "final" specifier after the class name.
        if (node.IsSealed)
        {
            Writer2.Space();
            Writer2.WriteText("final");
        }
        WriteBaseTypes(node);
        Writer2.EndLine();
        Writer2.BeginBraceGroup();
        Writer2.Indent();
        // Inner declarations are written before currentAccess is reset, so they do not go through
        // WriteAccess.
        currentScope.GetDependencies(node).WriteInnerDeclarations(Writer2, node);
        // Must be reset before members are visited; otherwise the access state left by a previous
        // type would suppress or misplace the first label.
        currentAccess = AccessKind.Private;
        EmitAll(node.AttributeLists);
        EmitPendingMembers();
        WriteExtensionMethods(node);
        WriteStaticInitializers(node);
        // Exception-derived classes get no metadata block; instead they get the explicit copy
        // constructor and destructor written further down.
        if (!node.IsDerivedFrom(WellKnownNames.ExceptionType))
        {
            WriteMetadata(node);
        }
        // Custom class-body code is only looked up for nodes with a non-empty UniqueId;
        // FlushPending runs first so pending text is not appended after the custom block.
        if (node.UniqueId != Guid.Empty)
        {
            Writer2.FlushPending();
            Writer2.EndLine();
            EmitCustomCode(node.UniqueId, NativeBlockPlacement.ClassBody, styled);
        }
        if (node.IsDerivedFrom(WellKnownNames.ExceptionType))
        {
            if (!Writer2.SuppressWrap)
            {
                Writer2.EndLine();
                Writer2.CurrentLine = "// ";
                Writer2.PadToWidth('-');
                Writer2.Write("Exception destructor");
                Writer2.PadToWidth('-');
                Writer2.CurrentLine = null;
            }
            Writer2.EndLine();
            // Outdent, label, Indent puts "public:" at brace level. currentAccess is not updated
            // here because no further members follow.
            Writer2.Outdent();
            Writer2.Write("public:");
            Writer2.EndLine();
            Writer2.Indent();
            // For a class named IoError this writes "IoError(const IoError&) = default;" and then
            // "~IoError() noexcept override = default;".
            Writer2.WriteFormat("{0}(const {0}&) = default;", new object[] { name });
            Writer2.EndLine();
            Writer2.WriteFormat("~{0}() noexcept override = default;", new object[] { name });
            Writer2.EndLine();
        }
        Writer2.Outdent();
        Writer2.EndGroup();
        Writer2.Write(";");
        Writer2.EndLine();
        // WriteFileEnd runs before EndMinify, so closing the namespaces falls inside the minified
        // region, the same as the opening.
        WriteFileEnd(node);
        if (styled)
        {
            EndMinify();
        }
    }

    /// <summary>
    /// Writes a static constant member: access label, attributes, API macro, "static const" or
    /// "static constexpr", type, name and optional initializer.
    /// </summary>
    public override void Visit(EmptyMember node, object arg)
    {
        // The same ShouldEmit predicate feeds IsFirstMatching and IsLastMatching below, so
        // filtered-out siblings do not count when deciding the first and last emitted member.
        if (!ShouldEmit(node))
        {
            return;
        }
        WriteAccess(CodeExtensions.GetAccessKind(node));
        // Only the first emitted sibling adds this break; later siblings rely on the break written
        // after the previous member.
        if (ObjectTreeUtil.IsFirstMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
        EmitUnwrapped(node, null);
        base.EmitAttributes(node.Attributes, true, null);
        WriteApiMacro(node);
        InitializerKind kind = CodeExtensions.GetInitializerKind(node);
        Writer2.WriteText("static");
        Writer2.Space();
        // constexpr needs both a Constant initializer and a type satisfying SymbolKind.Primitive.
        // A constant int becomes "static constexpr", while a constant of a non-primitive type or a
        // computed initializer becomes "static const".
        Writer2.WriteText(kind == InitializerKind.Constant && node.Scope4.Value.SatisfiesConstraint(SymbolKind.Primitive) ? "constexpr" : "const");
        Writer2.Space();
        node.Scope4.Value.Accept(this, ConstantTypeHint);
        Writer2.Space();
        Writer2.WriteText(Style.GetName(node));
        // Only Constant initializers are written inline; other kinds leave a declaration without a
        // value.
        if (kind == InitializerKind.Constant)
        {
            Writer2.WriteLines(" = ", true);
            // EnterNoRename and ExitNoRename must stay paired around the initializer expression.
            EnterNoRename();
            node.Arguments.Value.Accept(this, null);
            ExitNoRename();
        }
        Writer2.Write(";");
        // The break follows every emitted sibling except the last, so the enclosing type decides
        // the spacing after the final member.
        if (!ObjectTreeUtil.IsLastMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Writes a constructor declaration. Visit(ClassSymbol3) returns early for
    /// ConstructorInitializer nodes, leaving them to this overload.
    /// </summary>
    public override void Visit(ConstructorInitializer node, object arg)
    {
        if (!ShouldEmit(node))
        {
            return;
        }
        WriteAccess(CodeExtensions.GetAccessKind(node));
        if (ObjectTreeUtil.IsFirstMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
        EmitUnwrapped(node, null);
        base.EmitAttributes(node.Attributes, true, null);
        WriteApiMacro(node);
        if (node.IsStatic)
        {
            Writer2.WriteText("static");
            Writer2.Space();
        }
        // The constructor takes its name from the owning type (RequiredOwner), as C++ requires.
        Writer2.WriteText(Style.GetName(node.RequiredOwner, false));
        Writer2.BeginParenGroup();
        EmitDelimitedList(node.MemberSet, true, null);
        Writer2.EndGroup();
        EmitMemberSuffix(node, true);
        Writer2.Write(";");
        if (!ObjectTreeUtil.IsLastMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Writes a delegate header. When the node has children, the typedef is wrapped in a class that
    /// exposes it publicly as "Self"; otherwise a bare typedef named after the delegate is written.
    /// </summary>
    public override void Visit(TypeSymbol3 node, object arg)
    {
        WriteFileStart(node);
        EmitNode(node.ImplementsList);
        base.EmitAttributes(node.Attributes, true, null);
        if (node.HasChildren)
        {
            EmitTemplateParameters(node.ChildNodes);
            if (!node.IsPublic && !Writer2.SuppressWrap)
            {
                Writer2.Write("CODEX_API_PRIVATE ");
            }
            Writer2.WriteText("class");
            Writer2.Space();
            Writer2.Write(node.Name.Value);
            Writer2.BeginBraceGroup();
            Writer2.Indent();
            Writer2.WriteText("public:");
            Writer2.Space();
            WriteDelegateTypedef(node, "Self");
            // This Outdent cancels the extra Indent left by WriteDelegateTypedef, and the one at
            // the next step cancels the Indent opened for the wrapper class, so the net
            // indentation is unchanged.
            Writer2.Outdent();
            Writer2.EndGroup();
            Writer2.Write(";");
            Writer2.Outdent();
        }
        else
        {
            WriteDelegateTypedef(node, node.Name.Value);
            // Cancels the single net Indent that WriteDelegateTypedef leaves behind.
            Writer2.Outdent();
        }
        Writer2.EndLine();
        WriteFileEnd(node);
    }

    /// <summary>
    /// Writes an "enum class" whose entries come from EmitAll(node.Overloads), followed by a
    /// registration macro line.
    /// </summary>
    public override void Visit(OverloadSet2 node, object arg)
    {
        bool styled = IsStyledNode(node);
        if (styled)
        {
            BeginMinify();
        }
        WriteFileStart(node);
        EmitNode(node.ImplementsList);
        base.EmitAttributes(node.Attributes, true, null);
        if (!node.IsPublic && !Writer2.SuppressWrap)
        {
            Writer2.Write("CODEX_API_PRIVATE ");
        }
        Writer2.WriteText("enum");
        Writer2.Space();
        Writer2.WriteText("class");
        Writer2.Space();
        Writer2.Write(Style.GetName(node, false));
        Writer2.BeginBraceGroup();
        Writer2.Indent();
        EmitAll(node.Overloads);
        Writer2.Outdent();
        Writer2.EndGroup();
        Writer2.Write(";");
        Writer2.EndLine();
        // With a FlagsAttribute annotation, an enum named Mode is followed by
        // "CODEX_ENUM_FLAGS(Mode)"; without one, by "CODEX_ENUM(Mode)".
        if (AnnotationExtensions.HasAnnotation<System.FlagsAttribute>(node))
        {
            Writer2.Write(string.Format("CODEX_ENUM_FLAGS({0})", Style.GetName(node, false)));
        }
        else
        {
            Writer2.Write(string.Format("CODEX_ENUM({0})", Style.GetName(node, false)));
        }
        WriteFileEnd(node);
        if (styled)
        {
            EndMinify();
        }
    }

    /// <summary>
    /// Writes one enumerator as "Name = value". A comma follows each entry except the last emitted
    /// one, and every entry except the first is preceded by a line break.
    /// </summary>
    public override void Visit(ConstantExpression node, object arg)
    {
        if (!ObjectTreeUtil.IsFirstMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
        EmitUnwrapped(node, null);
        Writer2.WriteText(Style.GetName(node));
        Writer2.WriteLines(" = ", true);
        // RawValue is written through ToString, so the numeric value appears as-is, with no
        // symbolic name.
        Writer2.WriteText(node.IntValue.RawValue.ToString());
        if (!ObjectTreeUtil.IsLastMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.WriteText(",");
        }
        Writer2.EndLine();
    }

    /// <summary>
    /// Writes a field declaration. "const" is added only when the field is both static and
    /// readonly, so a readonly instance field is declared without const.
    /// </summary>
    public override void Visit(OwnerScope node, object arg)
    {
        if (!ShouldEmit(node))
        {
            return;
        }
        WriteAccess(CodeExtensions.GetAccessKind(node));
        if (ObjectTreeUtil.IsFirstMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
        EmitUnwrapped(node, null);
        base.EmitAttributes(node.Attributes, true, null);
        WriteApiMacro(node);
        if (node.IsStatic)
        {
            Writer2.WriteText("static");
            Writer2.Space();
        }
        if (node.IsStatic && node.IsReadonly)
        {
            Writer2.WriteText("const");
            Writer2.Space();
        }
        // StaticFieldTypeHint is passed only for Computed initializers; any other kind visits the
        // type with no hint.
        node.Scope4.Value.Accept(this, CodeExtensions.GetInitializerKind(node) == InitializerKind.Computed ? StaticFieldTypeHint : null);
        Writer2.Space();
        Writer2.WriteText(Style.GetName(node));
        // Only Constant initializers are emitted inline; computed ones get a separate
        // StaticInitializer function from WriteStaticInitializers.
        if (CodeExtensions.GetInitializerKind(node) == InitializerKind.Constant)
        {
            Writer2.WriteLines(" = ", true);
            node.CallableRef.Value.Accept(this, null);
        }
        Writer2.Write(";");
        if (!ObjectTreeUtil.IsLastMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Writes an interface as "class CODEX_INTERFACE Name". Unlike a class, it writes no inner
    /// declarations and no static initializer functions, and it always passes through
    /// WriteMetadata.
    /// </summary>
    public override void Visit(AnnotatedNode node, object arg)
    {
        bool styled = IsStyledNode(node);
        if (styled)
        {
            BeginMinify();
        }
        WriteFileStart(node);
        EmitNode(node.ImplementsList);
        base.EmitAttributes(node.Attributes, true, null);
        EmitTemplateParameters(node.ChildNodes);
        if (!node.IsPublic && !Writer2.SuppressWrap)
        {
            Writer2.Write("CODEX_API_PRIVATE ");
        }
        Writer2.WriteText("class CODEX_INTERFACE");
        Writer2.Space();
        Writer2.WriteText(Style.GetName(node, false));
        WriteBaseTypes(node);
        Writer2.EndLine();
        Writer2.BeginBraceGroup();
        Writer2.Indent();
        currentAccess = AccessKind.Private;
        EmitAll(node.AttributeLists);
        EmitPendingMembers();
        WriteExtensionMethods(node);
        WriteMetadata(node);
        if (node.UniqueId != Guid.Empty)
        {
            Writer2.FlushPending();
            Writer2.EndLine();
            EmitCustomCode(node.UniqueId, NativeBlockPlacement.ClassBody, styled);
        }
        Writer2.Outdent();
        Writer2.EndGroup();
        Writer2.Write(";");
        WriteFileEnd(node);
        if (styled)
        {
            EndMinify();
        }
    }

    /// <summary>
    /// Writes a method declaration, with static or virtual chosen by WriteStaticOrVirtual.
    /// </summary>
    public override void Visit(ClassSymbol3 node, object arg)
    {
        if (!ShouldEmit(node))
        {
            return;
        }
        // Constructors are written by Visit(ConstructorInitializer); this early return keeps them
        // from being written twice.
        if (node is ConstructorInitializer)
        {
            return;
        }
        WriteAccess(CodeExtensions.GetAccessKind(node));
        if (ObjectTreeUtil.IsFirstMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
        EmitUnwrapped(node, null);
        base.EmitAttributes(node.Attributes, true, null);
        EmitTemplateParameters(node.TypeParameters2);
        WriteApiMacro(node);
        WriteStaticOrVirtual(node);
        node.Scope4.Value.Accept(this, null);
        Writer2.Space();
        Writer2.WriteText(Style.GetName(node));
        Writer2.BeginParenGroup();
        EmitDelimitedList(node.MemberSet, true, null);
        Writer2.EndGroup();
        EmitMemberSuffix(node, true, null);
        // When the method has type parameters and its owner has no children, the Attributes2
        // content is emitted in place of the terminating ";", and minification is applied around
        // it if HasStyle is set.
        if (node.HasTypeParameters && !node.RequiredOwner.HasChildren)
        {
            if (HasStyle)
            {
                BeginMinify();
            }
            EmitOptional(node.Attributes2, null);
            if (HasStyle)
            {
                EndMinify();
            }
        }
        else
        {
            Writer2.Write(";");
        }
        if (!ObjectTreeUtil.IsLastMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Opens or closes namespaces depending on arg, which must be a boxed bool; WriteFileStart
    /// passes true and WriteFileEnd passes false. A null or non-bool value makes the cast throw.
    /// </summary>
    public override void Visit(NameSet node, object arg)
    {
        if ((bool)arg)
        {
            // For names ["Lib", "Core"] this writes "namespace Lib { namespace Core", then a new
            // line and "{", leaving one open brace per name.
            for (int i = 0; i < node.Names.Value.Length; i++)
            {
                if (i > 0)
                {
                    Writer2.SpaceIfNeeded(true);
                    Writer2.BeginBraceGroup();
                    Writer2.SpaceIfNeeded(true);
                }
                Writer2.WriteText("namespace");
                Writer2.Space();
                Writer2.WriteText(node.Names.Value[i]);
            }
            Writer2.EndLine();
            Writer2.BeginBraceGroup();
            return;
        }
        // Closing writes one EndGroup per name, mirroring the braces opened above.
        for (int i = 0; i < node.Names.Value.Length; i++)
        {
            Writer2.EndGroup();
            Writer2.SpaceIfNeeded(true);
        }
        Writer2.EndLine();
    }

    /// <summary>
    /// Writes property accessors. A direct-access property becomes "Name()", a property with a
    /// getter becomes "GetName()", and a property with a setter also gets "void SetName(Type
    /// value)".
    /// </summary>
    public override void Visit(ValueNode2 node, object arg)
    {
        if (!ShouldEmit(node))
        {
            return;
        }
        WriteAccess(CodeExtensions.GetAccessKind(node));
        if (ObjectTreeUtil.IsFirstMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
        if (node.IsDirectAccess)
        {
            EmitUnwrapped(node, GetterTypeHint);
            // The getter declaration drops the attribute whose table is WellKnownNames.FlagsName,
            // while the setter declaration below drops the WellKnownNames.MarshalName one instead.
            base.EmitAttributes(node.Attributes, true, attribute => attribute.AttributeTable.Value != WellKnownNames.FlagsName);
            WriteApiMacro(node);
            WriteStaticOrVirtual(node);
            node.Scope4.Value.Accept(this, null);
            Writer2.Space();
            Writer2.WriteText(Style.GetName(node));
            Writer2.WriteText("()");
            EmitMemberSuffix(node, true, true);
            Writer2.Write(";");
        }
        else if (node.LeftBinding.IsSet)
        {
            EmitUnwrapped(node, GetterTypeHint);
            base.EmitAttributes(node.Attributes, true, attribute => attribute.AttributeTable.Value != WellKnownNames.FlagsName);
            WriteApiMacro(node);
            WriteStaticOrVirtual(node);
            node.Scope4.Value.Accept(this, null);
            Writer2.Space();
            Writer2.WriteFormat("Get{0}", new object[] { Style.GetName(node) });
            Writer2.WriteText("()");
            EmitMemberSuffix(node, true, true);
            Writer2.Write(";");
        }
        if (node.RightBinding.IsSet)
        {
            // The break separates the setter from a preceding getter, so both do not run together
            // on one line.
            if (node.LeftBinding.IsSet)
            {
                Writer2.EndLine();
            }
            EmitUnwrapped(node, SetterTypeHint);
            base.EmitAttributes(node.Attributes, true, attribute => attribute.AttributeTable.Value != WellKnownNames.MarshalName);
            WriteApiMacro(node);
            WriteStaticOrVirtual(node);
            Writer2.WriteFormat("void Set{0}", new object[] { Style.GetName(node) });
            Writer2.BeginParenGroup();
            node.ValueSlot.Value.Type.Value.Accept(this, null);
            Writer2.Space();
            Writer2.WriteText(GetSetterParameterName(node));
            Writer2.EndGroup();
            EmitMemberSuffix(node, true, false);
            Writer2.Write(";");
        }
        if (!ObjectTreeUtil.IsLastMatching<Symbol>(node, ShouldEmit))
        {
            Writer2.EndLine();
        }
    }

    /// <summary>
    /// Writes a struct that inherits CodeX::EquatableStructType when IsEquatable is set and
    /// CodeX::StructType otherwise. It adds struct operators and writes no metadata block.
    /// </summary>
    public override void Visit(StructDeclaration node, object arg)
    {
        bool styled = IsStyledNode(node);
        if (styled)
        {
            BeginMinify();
        }
        WriteFileStart(node);
        EmitNode(node.ImplementsList);
        base.EmitAttributes(node.Attributes, true, null);
        EmitTemplateParameters(node.ChildNodes);
        if (!node.IsPublic && !Writer2.SuppressWrap)
        {
            Writer2.Write("CODEX_API_PRIVATE ");
        }
        Writer2.WriteText("struct");
        Writer2.Space();
        Writer2.WriteText(Style.GetName(node, false));
        Writer2.WriteLines(" : ", true);
        Writer2.WriteText(MapRuntimeTypeName(node.IsEquatable ? "EquatableStructType" : "StructType"));
        Writer2.EndLine();
        Writer2.BeginBraceGroup();
        Writer2.Indent();
        currentScope.GetDependencies(node).WriteInnerDeclarations(Writer2, node);
        // Public matches the C++ struct default, so public members need no label.
        currentAccess = AccessKind.Public;
        EmitAll(node.Members);
        EmitPendingMembers();
        WriteExtensionMethods(node);
        EmitStructOperators(node);
        WriteStaticInitializers(node);
        if (node.UniqueId != Guid.Empty)
        {
            Writer2.FlushPending();
            Writer2.EndLine();
            EmitCustomCode(node.UniqueId, NativeBlockPlacement.ClassBody, styled);
        }
        Writer2.Outdent();
        Writer2.EndGroup();
        Writer2.Write(";");
        Writer2.EndLine();
        WriteFileEnd(node);
        if (styled)
        {
            EndMinify();
        }
    }

    /// <summary>
    /// After the base output, a parameter with non-empty Modifiers gets " = " followed by that
    /// content, producing a C++ default argument.
    /// </summary>
    public override void Visit(ParameterDeclaration node, object arg)
    {
        base.Visit(node, arg);
        if (node.Modifiers.IsEmpty)
        {
            return;
        }
        Writer2.WriteLines(" = ", true);
        EmitOptional(node.Modifiers, null);
    }

    protected override bool IsInlineContext
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Qualifies a runtime type name; "Object" becomes "CodeX::Object".
    /// </summary>
    protected override string MapRuntimeTypeName(string name)
    {
        return "CodeX::" + name;
    }

    /// <summary>
    /// Builds the type name used in the metadata macro. For a type Map with children labelled K and
    /// V, the builder produces "CODEX_GENERIC_TYPE(Map,K,V)"; a type with no children yields its
    /// plain name.
    /// </summary>
    private string GetMetadataTypeName(DeclarationBase node)
    {
        if (node.ChildNodes.Count > 0)
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("CODEX_GENERIC_TYPE");
            builder.Append("(");
            builder.Append(Style.GetName(node, false));
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                builder.Append(",");
                builder.Append(node.ChildNodes[i].Label);
            }
            builder.Append(")");
            return builder.ToString();
        }
        return Style.GetName(node, false);
    }

    /// <summary>
    /// Writes nothing when the access is unchanged, so consecutive members with the same access
    /// share one label.
    /// </summary>
    private void WriteAccess(AccessKind access)
    {
        if (access == currentAccess)
        {
            return;
        }
        // The label is written one level out and indentation is then restored; any kind other than
        // Protected or Public is labelled "private:".
        Writer2.Outdent();
        string label;
        switch (access)
        {
            case AccessKind.Protected:
                label = "protected:";
                break;
            case AccessKind.Public:
                label = "public:";
                break;
            default:
                label = "private:";
                break;
        }
        Writer2.Write(label);
        Writer2.Indent();
        currentAccess = access;
    }

    /// <summary>
    /// Writes a guarded header whose only content is the ImplementsList output and a macro
    /// definition with no value, using ToMacroName of the type name for the guard (with "_H") and
    /// for the macro.
    /// </summary>
    private void WriteForwardHeader(ClassSymbol2 node)
    {
        WriteHeaderComment(Writer2, "// ");
        string guard = ToMacroName(Style.GetName(node, false)) + "_H";
        Writer2.WriteText("#ifndef ");
        Writer2.Write(guard);
        Writer2.WriteText("#define ");
        Writer2.Write(guard);
        Writer2.EndLine();
        EmitNode(node.ImplementsList);
        Writer2.WriteText("#define ");
        Writer2.WriteText(ToMacroName(Style.GetName(node, false)));
        Writer2.FlushPending();
        Writer2.EndLine();
        Writer2.Write("#endif");
    }

    /// <summary>
    /// Lists base types after " : ". Bases that resolve to an AnnotatedNode (an interface) are
    /// inherited as "public virtual"; the others are inherited as "public".
    /// </summary>
    private void WriteBaseTypes(TypeSymbol2 node)
    {
        List<TypeReference> baseTypes = GetBaseTypes(node);
        if (baseTypes.Count > 0)
        {
            Writer2.WriteLines(" : ", true);
            // isTemplateInstance stays true only while the base types are visited and is reset
            // afterwards.
            isTemplateInstance = true;
            foreach (TypeReference baseType in baseTypes)
            {
                if (!ObjectTreeUtil.IsFirst(baseType))
                {
                    Writer2.WriteLines(", ", true);
                }
                Writer2.WriteText("public");
                Writer2.Space();
                if (baseType.Reference.Resolved is AnnotatedNode)
                {
                    Writer2.WriteText("virtual");
                    Writer2.Space();
                }
                baseType.Accept(this, null);
            }
            isTemplateInstance = false;
        }
        else if (!node.IsStatic)
        {
            Writer2.WriteLines(" : ", true);
            Writer2.WriteText("public");
            Writer2.Space();
            Writer2.WriteText("virtual");
            Writer2.Space();
            Writer2.WriteText(MapRuntimeTypeName("Object"));
        }
    }

    /// <summary>
    /// Writes a typedef of CodeX::Delegate with the return type and parameter types as template
    /// arguments, each labelled with an aligned comment. The method leaves one net Indent that the
    /// caller must undo.
    /// </summary>
    private void WriteDelegateTypedef(TypeSymbol3 node, string typeName)
    {
        if (!node.IsPublic && !Writer2.SuppressWrap)
        {
            Writer2.Write("CODEX_API_PRIVATE ");
        }
        Writer2.WriteText("typedef");
        Writer2.Space();
        Writer2.Write(MapRuntimeTypeName("Delegate"));
        Writer2.Indent();
        Writer2.BeginAngleGroup(true);
        Writer2.Indent();
        int width = node.modifiers.Aggregate(6, (current, parameter) => MathUtil.Max(current, parameter.Name.Value.Length)) + 1;
        if (!Writer2.SuppressWrap)
        {
            Writer2.WriteText("/* ");
            Writer2.WriteText("return");
            Writer2.WriteText(new string(' ', width - 6));
            Writer2.WriteText("*/ ");
        }
        node.LookupMap.Value.Accept(this, TypeUsage.Return);
        // The comma after the return type is written only when the parameter list is set, so a
        // delegate with no parameters has a single template argument.
        if (node.modifiers.IsSet)
        {
            Writer2.Write(",");
            Writer2.EndLine();
        }
        for (int i = 0; i < node.modifiers.Count; i++)
        {
            string parameterName = node.modifiers[i].Name.Value;
            if (!Writer2.SuppressWrap)
            {
                Writer2.WriteText("/* ");
                Writer2.WriteText(parameterName);
                Writer2.WriteText(new string(' ', width - parameterName.Length));
                Writer2.WriteText("*/ ");
            }
            node.modifiers[i].Type.Value.Accept(this, TypeUsage.Parameter);
            if (i < node.modifiers.Count - 1)
            {
                Writer2.Write(",");
            }
        }
        Writer2.Outdent();
        Writer2.EndGroup();
        Writer2.FlushPending();
        Writer2.WriteText(typeName);
        Writer2.Write(";");
    }

    /// <summary>
    /// Declares the entries of node.Fields under an "Extension Methods" banner. Each entry gets its
    /// own access label, type, name and parameters, with no static or virtual keyword.
    /// </summary>
    private void WriteExtensionMethods(DeclarationBase node)
    {
        if (node.Fields.Length == 0)
        {
            return;
        }
        Writer2.EndLine();
        Writer2.CurrentLine = "// ";
        Writer2.PadToWidth('-');
        Writer2.Write("Extension Methods");
        Writer2.PadToWidth('-');
        Writer2.CurrentLine = null;
        ClassSymbol3[] methods = node.Fields.ToArray();
        for (int i = 0; i < methods.Length; i++)
        {
            ClassSymbol3 method = methods[i];
            WriteAccess(CodeExtensions.GetAccessKind(method));
            if (i == 0)
            {
                Writer2.EndLine();
            }
            EmitUnwrapped(method, null);
            base.EmitAttributes(method.Attributes, true, null);
            WriteApiMacro(method);
            method.Scope4.Value.Accept(this, null);
            Writer2.Space();
            Writer2.WriteText(Style.GetName(method));
            Writer2.BeginParenGroup();
            // Parameters start at index 1, so the first MemberSet entry is left out of the
            // declaration; MarkBreak(600) marks a possible line break before each parameter.
            for (int p = 1; p < method.MemberSet.Count; p++)
            {
                if (p > 1)
                {
                    Writer2.WriteText(",");
                    Writer2.MarkBreak(600);
                    Writer2.SpaceIfNeeded(true);
                }
                else
                {
                    Writer2.MarkBreak(600);
                }
                method.MemberSet[p].Accept(this, null);
            }
            Writer2.EndGroup();
            EmitMemberSuffix(method, false, null);
            Writer2.Write(";");
            // No break follows the last method, so the caller controls the spacing after the
            // section.
            if (i + 1 < methods.Length)
            {
                Writer2.EndLine();
            }
        }
    }

    /// <summary>
    /// The Outdent cancels the Indent from WriteFileStart before the namespaces are closed. #endif
    /// is written with minification paused, matching how the guard was opened.
    /// </summary>
    private void WriteFileEnd(DeclarationBase node)
    {
        Writer2.Outdent();
        node.ContainingType.Accept(this, false);
        PauseMinify();
        Writer2.FlushPending();
        Writer2.EndLine();
        Writer2.Write("#endif");
        ResumeMinify();
    }

    private void WriteFileStart(DeclarationBase node)
    {
        PauseMinify();
        WriteHeaderComment(Writer2, "// ");
        // The guard is the simplified full name, uppercased with dots replaced by underscores,
        // plus "_H"; "Lib.Core.Widget" becomes "LIB_CORE_WIDGET_H".
        string guard = node.FullName.Simplify().ToString().ToUpperInvariant().Replace('.', '_') + "_H";
        Writer2.WriteText("#ifndef");
        Writer2.Space();
        Writer2.Write(guard);
        Writer2.WriteText("#define");
        Writer2.Space();
        Writer2.Write(guard);
        Writer2.EndLine();
        // With EmitApiMacro set, the module's Import header is included as
        // "<output>/<assembly>_<module>.Import.h"; otherwise the runtime header
        // "CodeX/CodeX_System.h" is included.
        if (EmitApiMacro)
        {
            Writer2.WriteLineFormat("#include \"{0}/{1}_{2}.Import.h\"", new object[] { outputName, Scope.AssemblyName, Scope.ModuleName });
            Writer2.EndLine();
        }
        else
        {
            Writer2.Write(string.Format("#include \"{0}/{1}.h\"", "CodeX", "CodeX_System"));
            Writer2.EndLine();
        }
        ResumeMinify();
        bool styled = IsStyledNode(node);
        if (node.UniqueId != Guid.Empty)
        {
            EmitCustomCode(node.UniqueId, NativeBlockPlacement.FilePrologue, styled);
            Writer2.EndLine();
        }
        // Includes and forward declarations are written before the namespaces open so they stay at
        // file scope, while the declaration usings are written after the namespaces open.
        HeaderDependencyWriter dependencies = currentScope.GetDependencies(node);
        dependencies.EmitRequiredTypeIncludes(Writer2, styled, currentScope);
        dependencies.EmitForwardDeclarations(Writer2, styled, currentScope);
        if (!Writer2.SuppressWrap)
        {
            // The kind word is "enumeration", "interface" or "delegate" for the matching node
            // types and "class" for all others, structs included.
            Writer2.WriteLineFormat("// Declare {0} {1}.", new object[] { node is OverloadSet2 ? "enumeration" : node is AnnotatedNode ? "interface" : node is TypeSymbol3 ? "delegate" : "class", node.FullName.Join("::") });
            Writer2.EndLine();
        }
        node.ContainingType.Accept(this, true);
        Writer2.Indent();
        dependencies.WriteDeclarationUsings(Writer2, styled);
    }

    /// <summary>
    /// static takes precedence and returns early. "virtual" is added only for exported members
    /// whose OverriddenMember is null, so overriding members get no virtual keyword here.
    /// </summary>
    private void WriteStaticOrVirtual(Symbol node)
    {
        if (node.IsStatic)
        {
            Writer2.WriteText("static");
            Writer2.Space();
            return;
        }
        if (node.IsExported && node.OverriddenMember == null)
        {
            Writer2.WriteText("virtual");
            Writer2.Space();
        }
    }

    /// <summary>
    /// Writes a CODEX_TYPE_METADATA_BEGIN/BASE/END block for non-static types, with the arity in
    /// hex.
    /// </summary>
    private void WriteMetadata(TypeSymbol2 node)
    {
        if (node.IsStatic)
        {
            return;
        }
        if (!Writer2.SuppressWrap)
        {
            Writer2.EndLine();
            Writer2.CurrentLine = "// ";
            Writer2.PadToWidth('-');
            Writer2.Write("Metadata");
            Writer2.PadToWidth('-');
            Writer2.CurrentLine = null;
        }
        // Keeps base types whose declaration has no static members, plus the equatable,
        // comparable, enumerable and enumerator bases even when they do have static members.
        TypeReference[] baseTypes = node.BaseTypes.Where(baseType =>
        {
            DeclarationBase declaration = baseType.Reference.Declaration;
            if (!CodeExtensions.EnumerateStaticMembers(declaration).Any())
            {
                return true;
            }
            Context name = declaration.FullName;
            return name == WellKnownNames.EquatableName || name == WellKnownNames.ComparableName || name == WellKnownNames.EnumerableName || name == WellKnownNames.EnumeratorName;
        }).ToArray();
        Writer2.EndLine();
        Writer2.WriteLineFormat("CODEX_TYPE_METADATA_BEGIN({0}, 0x{1})", new object[] { GetMetadataTypeName(node), StringUtil.ToHex(node.Arity) });
        Writer2.Indent();
        // isGenericType is true only while the base macros are written; BeginNoWrap and EndNoWrap
        // bracket each CODEX_TYPE_METADATA_BASE call.
        isGenericType = true;
        foreach (TypeReference baseType in baseTypes)
        {
            BeginNoWrap();
            Writer2.WriteText("CODEX_TYPE_METADATA_BASE(");
            baseType.Accept(this, null);
            Writer2.Write(")");
            EndNoWrap();
        }
        isGenericType = false;
        Writer2.Outdent();
        Writer2.Write("CODEX_TYPE_METADATA_END()");
    }

    /// <summary>
    /// Declares one private static function per field returned by GetStaticInitFields. A field
    /// named Cache gets "static CodeX::Object::ptr StaticInitializer_Cache();".
    /// </summary>
    private void WriteStaticInitializers(DeclarationBase node)
    {
        List<OwnerScope> fields = GetStaticInitFields(node);
        if (fields.Count == 0)
        {
            return;
        }
        if (!Writer2.SuppressWrap)
        {
            Writer2.EndLine();
            Writer2.CurrentLine = "// ";
            Writer2.PadToWidth('-');
            Writer2.Write("Static Initializer Functions");
            Writer2.PadToWidth('-');
            Writer2.CurrentLine = null;
        }
        // Forces a private section and leaves currentAccess as Private for anything written after
        // this point.
        WriteAccess(AccessKind.Private);
        foreach (OwnerScope field in fields)
        {
            if (!Writer2.SuppressWrap)
            {
                Writer2.WriteFormat("\r\n/*!\r\n * @brief Static initializer function for field {0}.\r\n */\r\n", new object[] { Style.GetName(field) });
            }
            Writer2.WriteText("static");
            Writer2.Space();
            Writer2.WriteText(MapRuntimeTypeName("Object") + "::ptr");
            Writer2.Space();
            Writer2.WriteLineFormat("StaticInitializer_{0}();", new object[] { Style.GetName(field) });
        }
    }
}
