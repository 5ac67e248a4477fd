/// <summary>Special constraint of a type parameter.</summary>
internal enum ConstraintKind
{
    None,
    Class,
    Struct,
    /// <summary>Same as <see cref="Class"/>: a reference type is required.</summary>
    Reference = Class,
    /// <summary>Same as <see cref="Struct"/>: a value type is required.</summary>
    Value = Struct
}
