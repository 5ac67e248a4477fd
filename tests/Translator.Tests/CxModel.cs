using System.Linq;

/// <summary>Builds the parsed Cx model by hand (the C# grammar needs a licence key) and converts it as ProjectBuilder does.</summary>
internal static class CxModel
{
    private static readonly string[] NoBases = new string[0];

    internal static QualifiedName Name(string dotted) => new QualifiedName(false, dotted.Split('.').Select(part => new MethodName(part)).ToArray());

    internal static ValueTypeNode Type(string dotted) => new ValueTypeNode(Name(dotted));

    /// <summary>A parameter: direction 1 by value, 0 ref, -1 out.</summary>
    internal static ParameterInfo Param(string type, string name, int direction = 1)
        => new ParameterInfo(new ConstantSymbol(new MethodName(name), Type(type)), direction, false, new ArrayList<AttributeSymbol>(1));

    internal static Block Body(params Statement[] statements) => new Block(ArrayUtil2<Statement>.Wrap(statements));

    internal static NamedCallExpression Ref(string name) => new NamedCallExpression(new MethodName(name));

    internal static ExpressionStatement Call(Expression target, params Expression[] args)
        => new ExpressionStatement(new InvocationExpression(target, ArrayUtil2<Argument>.Wrap(args.Select(arg => new Argument(arg)).ToArray())));

    internal static OverloadCandidate Method(RenderFlags modifiers, string returnType, string name, ParameterInfo[] parameters, params Statement[] body)
        => new OverloadCandidate(modifiers, Type(returnType), new MethodName(name), null, new ArrayList<AttributeSymbol>(1),
            new ArrayList<TypeParameterConstraint>(1), ArrayUtil2<ParameterInfo>.Wrap(parameters), Body(body));

    internal static StructField Field(RenderFlags modifiers, string type, string name)
        => new StructField(modifiers, new ConstantSymbol(new MethodName(name), Type(type)), null, new ArrayList<AttributeSymbol>(1));

    /// <summary>"using System; namespace ns { modifiers class name : bases { members } }"; kind &lt; 0 struct, 0 class, &gt; 0 interface.</summary>
    internal static CodeUnit Class(string ns, RenderFlags modifiers, int kind, string name, string[] bases, params MemberEntry[] members)
    {
        var baseTypes = new ArrayList<ValueTypeNode>(2);
        foreach (string baseName in bases ?? NoBases)
            baseTypes.Add(Type(baseName));
        var groups = new ArrayList<MemberGroup>(1);
        if (members.Length > 0)
            groups.Add(new MemberGroup(null, ArrayUtil2<MemberEntry>.Wrap(members)));
        var declaration = new ClassSymbol(modifiers, kind, new MethodName(name), null, new ArrayList<AttributeSymbol>(1), new ArrayList<TypeParameterConstraint>(1), baseTypes, groups);
        return new CodeUnit(null, Name(ns), declaration, ns == "System" ? null : ArrayUtil2<QualifiedName>.Wrap(Name("System")));
    }

    internal static CodeUnit Class(string ns, string name, params string[] bases) => Class(ns, RenderFlags.Public, 0, name, bases);

    /// <summary>A registry holding System.object and the given units, each from its own file /src/Name.cs.</summary>
    internal static CoreTypeRegistry Registry(params CodeUnit[] units)
    {
        var registry = new CoreTypeRegistry();
        foreach (CodeUnit unit in units.Prepend(Class("System", "object")))
            registry.Entries.Add(ErrorFactory2.ConvertNamespace(unit, FilePath.Parse("/src/" + unit.Declaration.Name + ".cs")));
        return registry;
    }

    /// <summary>
    /// Adds a constructor to the converted type <paramref name="type"/> as ErrorFactory2 would build it (a
    /// Cx constructor declares the predefined void type, which needs the licensed grammar).
    /// </summary>
    internal static ConstructorInitializer Constructor(CoreTypeRegistry registry, string type, Modifiers modifiers, params Statement[] body)
    {
        var declaration = (TypeSymbol2)registry.Resolve((Context)type, true);
        var constructor = new ConstructorInitializer();
        constructor.Name.Target = declaration.Name.Target;
        constructor.Modifiers.Value = modifiers;
        constructor.Scope4.Target = new TypeReference(WellKnownNames.VoidName);
        constructor.Attributes2.Target = (ExceptionDocumentation)ErrorFactory2.ConvertStatement(Body(body));
        var section = new AttributeSection();
        section.Members.Add(constructor);
        declaration.AttributeLists.Add(section);
        return constructor;
    }

    internal static System.Collections.Generic.List<T> All<T>(ContextBase root) where T : class
    {
        var found = new System.Collections.Generic.List<T>();
        ObjectTreeUtil.Traverse<T>(root, false, found.Add);
        return found;
    }

    private static readonly string[] Keywords = { "void", "bool", "char", "int", "double" };

    /// <summary>
    /// Makes each converted keyword type (a TypeReference "int") the built-in type ErrorFactory2 makes
    /// of the Cx predefined type, which needs the licensed grammar.
    /// </summary>
    internal static void UseKeywordTypes(ContextBase root)
    {
        foreach (TypeReference type in All<TypeReference>(root))
        {
            int kind = System.Array.IndexOf(Keywords, type.Reference.RawValue?.ToString());
            if (kind >= 0)
                ((PersistableObject)type.Container).ReplaceChild(type, new[] { Defaults.Void, Defaults.Bool, Defaults.Char, Defaults.Int, Defaults.Double }[kind]);
        }
    }

    internal static DiagnosticCollector Analyze(CoreTypeRegistry registry, params Checker<CoreTypeRegistry>[] rules)
    {
        var diagnostics = new DiagnosticCollector();
        new RuleRunner<CoreTypeRegistry>().AddRules(rules).RunRules(registry, diagnostics, false);
        return diagnostics;
    }
}
