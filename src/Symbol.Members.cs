internal abstract partial class Symbol
{
    /// <summary>True when the member has the name of the type that declares it; a constructor, which bears that name, does not count.</summary>
    public bool HasTypeName
    {
        get
        {
            DeclarationBase owner = Owner;
            return owner != null && !(this is ConstructorInitializer) && Name.Value != null && Name.Value == owner.Name.Value;
        }
    }
}
