/// <summary>
/// The parts of a Cx class, struct or interface: kind, type parameters, base types, member regions,
/// and the lookup tables built from them (methods by name, constructors).
/// </summary>
internal sealed partial class ClassSymbol
{
    private readonly int kind;
    private readonly ArrayList<TypeParameterConstraint> typeParameters;
    private readonly ArrayList<ValueTypeNode> baseTypes;
    private readonly ArrayList<MemberGroup> memberGroups;
    private readonly RankedTreeMap<MethodName, OverloadSet> memberTable;
    private readonly ArrayList<MethodSymbol> constructors;

    /// <param name="kind">-1 for a struct, 0 for a class, 1 for an interface.</param>
    public ClassSymbol(RenderFlags modifiers, int kind, MethodName name, DocComment documentation, IIndexedList<AttributeSymbol> attributes,
        IIndexedList<TypeParameterConstraint> typeParameters, IIndexedList<ValueTypeNode> baseTypes, IIndexedList<MemberGroup> memberGroups)
        : base(modifiers, name, documentation, attributes)
    {
        this.kind = kind;
        this.typeParameters = SymbolFinder<TypeParameterConstraint>.SubstituteAll(typeParameters, this);
        this.baseTypes = SymbolFinder<ValueTypeNode>.SubstituteAll(baseTypes, this);
        this.memberGroups = SymbolFinder<MemberGroup>.SubstituteAll(memberGroups, this);
        memberTable = new RankedTreeMap<MethodName, OverloadSet>(new Comparison2<MethodName>(DefaultComparers<MethodName>.Compare), 12);
        constructors = new ArrayList<MethodSymbol>(4);
        for (int i = 0; i < this.memberGroups.Length; i++)
        {
            IReadOnlyList<MemberEntry> entries = this.memberGroups.GetAt(i).Entries;
            for (int j = 0; j < entries.Length; j++)
            {
                MemberEntry entry = entries.GetAt(j);
                if (entry is MethodSymbol constructor)
                {
                    constructors.Add(constructor);
                }
                else if (entry is OverloadCandidate candidate)
                {
                    OverloadSet set = memberTable.GetValueOrDefault(candidate.Name, null);
                    if (set == null)
                        memberTable.SetValue(candidate.Name, set = new OverloadSet(candidate.Name, this));
                    set.Add(candidate);
                }
            }
        }
    }

    /// <summary>-1 for a struct, 0 for a class, 1 for an interface.</summary>
    public int Kind => kind;

    public IReadOnlyList<TypeParameterConstraint> TypeParameters => typeParameters;

    public IReadOnlyList<ValueTypeNode> BaseTypes => baseTypes;

    public IReadOnlyList<MemberGroup> MemberGroups => memberGroups;

    /// <summary>The methods and operators of the class, by name.</summary>
    public IPairDeque<MethodName, OverloadSet> MemberTable => memberTable;

    /// <summary>Same as <see cref="MemberTable"/>.</summary>
    public IPairDeque<MethodName, OverloadSet> Overloads => memberTable;

    public IReadOnlyList<MethodSymbol> Constructors => constructors;

    /// <summary>The constructor without parameters; null when the class declares none.</summary>
    public MethodSymbol DefaultConstructor
    {
        get
        {
            for (int i = 0; i < constructors.Length; i++)
            {
                if (constructors.GetAt(i).Parameters.Length == 0)
                    return constructors.GetAt(i);
            }
            return null;
        }
    }

    /// <summary>The base class: the first base type that resolves to a class (not an interface); null for none.</summary>
    public ClassSymbol BaseClass
    {
        get
        {
            for (int i = 0; i < baseTypes.Length; i++)
            {
                if (baseTypes.GetAt(i).Resolved is ClassSymbol type && type.Kind == 0)
                    return type;
            }
            return null;
        }
    }

    /// <summary>The type of "this" inside the class.</summary>
    public TypeSymbol ThisType => GetSymbolType();

    /// <summary>The built-in type a library class stands for (such as int for System.Int32); null for others.</summary>
    public PredefinedType Predefined { get; set; }

    public override SymbolNode Clone()
        => new ClassSymbol(Modifiers, kind, Name, Documentation, AttributeList, typeParameters, baseTypes, memberGroups) { Predefined = Predefined };

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("TypeParameters", null);
        for (int i = 0; i < typeParameters.Length; i++)
            errors.Set(i, typeParameters.GetAt(i));
        errors.Unset();
        errors.Set("BaseTypes", null);
        for (int i = 0; i < baseTypes.Length; i++)
            errors.Set(i, baseTypes.GetAt(i));
        errors.Unset();
        errors.Set("MemberGroups", null);
        for (int i = 0; i < memberGroups.Length; i++)
            errors.Set(i, memberGroups.GetAt(i));
        errors.Unset();
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        writer.Write(kind < 0 ? "struct" : kind == 0 ? "class" : "interface", false).Space(true).Write(Name.ToString(), false);
        SymbolLookup.WriteAttributes(writer, settings, TypeParameters);
        for (int i = 0; i < baseTypes.Length; i++)
        {
            writer.Write(i == 0 ? " :" : ",", false).Space(true);
            baseTypes.GetAt(i).Emit(writer, settings);
        }
        SymbolLookup.WriteTypeParameterConstraints(writer, settings, TypeParameters);
        writer.NewLine(1).OpenBrace().Indent(1);
        for (int i = 0; i < memberGroups.Length; i++)
            memberGroups.GetAt(i).Emit(writer, settings);
        writer.Unindent(1).NewLine(1).Close();
    }
}
