// The literal nodes of the PSI model (see ErrorFactory2: char, integer, bool and null literals)
// and the type of each, as ReferenceBase.Target.

internal sealed partial class NameHolder
{
    /// <summary>A char literal.</summary>
    public override LookupResult Target => Defaults.Char.PlacedAt(Names);
}

internal sealed partial class ModifierNode
{
    /// <summary>An integer literal: long when it carries the long suffix (IsStatic), else int.</summary>
    public override LookupResult Target => (IsStatic.StoredValue ? Defaults.Long : Defaults.Int).PlacedAt(IsStatic);
}

internal sealed partial class BoolFlagNode
{
    public override LookupResult Target => Defaults.Bool.PlacedAt(Enabled);
}

internal sealed partial class EmptyNode4
{
    /// <summary>The null literal has no type of its own.</summary>
    public override LookupResult Target => new EmptyTypeReference(this);
}
