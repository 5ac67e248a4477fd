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
    protected void EmitCustomCode(Guid id, BlockKind2 kind, bool compact)
    {
        WriteNativeBlock(id, kind, compact);
    }

    protected void WriteGuid(Guid id, BlockKind2 kind, bool compact)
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
}
