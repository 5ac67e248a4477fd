/// <summary>
/// What the generators ask of a type reference: its declaration, whether it names a type
/// parameter, and how a value of it is passed where it stands.
/// </summary>
internal abstract partial class LookupResult
{
    public bool HasDeclaration => Declaration != null;

    /// <summary>
    /// The declaration of the referenced type; same as <see cref="Declaration"/>.
    /// </summary>
    public DeclarationBase TypeDeclaration => Declaration;

    /// <summary>
    /// True for a reference to a type parameter of an enclosing declaration or method.
    /// </summary>
    public bool IsGenericParameter => TypeParameter != null;

    /// <summary>
    /// The type parameter this reference names, or null; same as <see cref="TypeParameter"/>.
    /// </summary>
    public NamespaceNode2 GenericParameter => TypeParameter;

    /// <summary>True when the type is written for a value of its own, not for a parameter.</summary>
    public bool IsByValue => Mode == PassingMode.Value;

    /// <summary>
    /// How a value of this type is passed: the type of a parameter follows the parameter's kind
    /// (a plain parameter is passed as a constant reference, In); the declared type of a member is
    /// held in the writer's owning form (Out, a pointer for a class type), and so is that of a
    /// variable declared in a body (a local, loop or catch variable); any other type (a base type,
    /// a type argument) is written by value.
    /// </summary>
    public PassingMode Mode
    {
        get
        {
            ParameterDeclaration parameter = Parent as ParameterDeclaration;
            if (parameter == null)
                return Parent is Symbol ? PassingMode.Out : PassingMode.Value;
            if (parameter.Parent is Statement2)
                return PassingMode.Out;
            switch (parameter.ParameterKind.StoredValue)
            {
                case ParameterMode.Ref: return PassingMode.Ref;
                case ParameterMode.Out: return PassingMode.Out;
                case ParameterMode.This: return PassingMode.Self;
                default: return PassingMode.In;
            }
        }
    }

    /// <summary>
    /// True when the type can stand where <paramref name="kind"/> is required; same as
    /// <see cref="SatisfiesConstraint"/>.
    /// </summary>
    public bool Is(SymbolKind kind) => SatisfiesConstraint(kind);
}
