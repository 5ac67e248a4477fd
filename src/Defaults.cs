/// <summary>
/// A reference to a built-in type (void, bool, char and the numeric types). The static members
/// give a new reference each time, since a reference is a node that belongs to one parent.
/// </summary>
internal sealed class Defaults : LookupResult
{
    public new readonly ReferenceNode.EnumReference<PrimitiveKind> Kind;

    public static Defaults Void => new Defaults(PrimitiveKind.Void);
    public static Defaults VoidType => Void;
    public static Defaults Bool => new Defaults(PrimitiveKind.Bool);
    public static Defaults Char => new Defaults(PrimitiveKind.Char);
    public static Defaults SByte => new Defaults(PrimitiveKind.SByte);
    public static Defaults Short => new Defaults(PrimitiveKind.Short);
    public static Defaults Int => new Defaults(PrimitiveKind.Int);
    public static Defaults Int32Type => Int;
    public static Defaults Long => new Defaults(PrimitiveKind.Long);
    public static Defaults Float => new Defaults(PrimitiveKind.Float);
    public static Defaults Double => new Defaults(PrimitiveKind.Double);

    /// <summary>Same as <see cref="Kind"/>.</summary>
    public ReferenceNode.EnumReference<PrimitiveKind> Type => Kind;

    public override int ChildCount
    {
        get { return 1; }
    }

    /// <summary>A built-in type is never unresolved, even where no System library declares it.</summary>
    public override bool IsError => false;

    /// <summary>The full name of the type's declaration.</summary>
    public Context FullName
    {
        get
        {
            switch (Kind.StoredValue)
            {
                case PrimitiveKind.Void: return WellKnownNames.VoidName;
                case PrimitiveKind.Bool: return WellKnownNames.BooleanType;
                case PrimitiveKind.Char: return WellKnownNames.CharType;
                case PrimitiveKind.Int8: return Context.OfType<sbyte>();
                case PrimitiveKind.Int16: return Context.OfType<short>();
                case PrimitiveKind.Int32: return WellKnownNames.IntType;
                case PrimitiveKind.Int64: return WellKnownNames.LongType;
                case PrimitiveKind.Float32: return WellKnownNames.FloatType;
                case PrimitiveKind.Float64: return WellKnownNames.DoubleType;
                default: return null;
            }
        }
    }

    public Defaults()
    {
        Kind = new ReferenceNode.EnumReference<PrimitiveKind>(this);
    }

    public Defaults(PrimitiveKind kind) : this()
    {
        Kind.StoredValue = kind;
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Kind : null;
    }

    public override bool IsEquivalentTo(LookupResult other)
    {
        if (other is Defaults primitive)
            return primitive.Kind.StoredValue == Kind.StoredValue;
        return base.IsEquivalentTo(other);
    }

    public override bool IsEquivalentTo(Context name)
    {
        Context fullName = FullName;
        return fullName != null ? fullName == name : name == WellKnownNames.VoidName;
    }

    /// <summary>The declaration of the type in the System library in scope, if one declares it.</summary>
    protected override DeclarationBase GetDeclaredType()
    {
        Context fullName = FullName;
        return fullName == null ? null : FilterQueries.SingleOrNull(FilterQueries.EnumerateMembers(this, fullName));
    }
}
