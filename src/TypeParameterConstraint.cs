/// <summary>A type parameter of a Cx declaration with its variance and constraints: "out T" and "where T : class, IFoo, new()".</summary>
internal sealed partial class TypeParameterConstraint : SymbolNode
{
    private readonly MethodName name;
    private readonly int variance;
    private readonly bool isClass;
    private readonly bool isStruct;
    private readonly bool hasConstructor;
    private readonly IIndexedList<ValueTypeNode> constraints;

    /// <param name="variance">As the parser gives it: -1 for out, 1 for in, 0 for none.</param>
    /// <param name="constraints">The constraint types; null for none.</param>
    public TypeParameterConstraint(MethodName name, int variance, bool isClass, bool isStruct, bool hasConstructor, IIndexedList<ValueTypeNode> constraints)
    {
        this.name = name;
        this.variance = variance;
        this.isClass = isClass;
        this.isStruct = isStruct;
        this.hasConstructor = hasConstructor;
        this.constraints = SymbolFinder<ValueTypeNode>.SubstituteAll(constraints, this);
    }

    public MethodName Name => name;

    /// <summary>The variance with the usual sign: negative for "in" (contravariant), positive for "out" (covariant), 0 for none.</summary>
    public int Variance => -variance;

    public bool IsClass => isClass;

    public bool IsStruct => isStruct;

    /// <summary>True for the new() constraint.</summary>
    public bool HasConstructor => hasConstructor;

    public IReadOnlyList<ValueTypeNode> Constraints => constraints;

    /// <summary>True when a where clause is written for this parameter.</summary>
    public bool HasConstraints => isClass || isStruct || hasConstructor || constraints.Length > 0;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new TypeParameterConstraint(name, variance, isClass, isStruct, hasConstructor, constraints);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Constraints", null);
        for (int i = 0; i < constraints.Length; i++)
            errors.Set(i, constraints.GetAt(i));
        errors.Unset();
    }

    /// <summary>
    /// Inside a where clause (setting "type-parameter-where") the constraints, "where T : class, IFoo, new()";
    /// elsewhere the parameter itself, "out T".
    /// </summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        if (!settings.GetBool("type-parameter-where"))
        {
            if (variance != 0)
                writer.Write(variance < 0 ? "out" : "in", false).Space(true);
            writer.Write(name.ToString(), false);
            return;
        }
        writer.Write("where", false).Space(true).Write(name.ToString(), false).Space(true).Write(":", false).Space(true);
        bool first = true;
        if (isClass || isStruct)
        {
            writer.Write(isClass ? "class" : "struct", false);
            first = false;
        }
        for (int i = 0; i < constraints.Length; i++)
        {
            if (!first)
                writer.Comma(true).Space(true);
            constraints.GetAt(i).Emit(writer, settings);
            first = false;
        }
        if (hasConstructor)
        {
            if (!first)
                writer.Comma(true).Space(true);
            writer.Write("new()", false);
        }
    }
}
