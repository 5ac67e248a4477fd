internal sealed partial class GroupNode2
{
    /// <summary>
    /// The type of the object the call is made on: the qualifier's type for <c>x.M(...)</c>, the
    /// base type for <c>base.M(...)</c>; null for an unqualified call.
    /// </summary>
    public LookupResult Target
    {
        get
        {
            NamedReference access = Items.Value as NamedReference;
            if (access == null || access.Qualifier.Value == null)
                return null;
            return access.Qualifier.Value.ReturnType;
        }
    }
}
