internal abstract partial class Symbol
{
    /// <summary>True when the member has the name of the type that declares it.</summary>
    public bool HasTypeName
    {
        get
        {
            DeclarationBase owner = Owner;
            return owner != null && Name.Value != null && Name.Value == owner.Name.Value;
        }
    }
}
