internal abstract partial class Statement3
{
    /// <summary>
    /// True when <paramref name="other"/> is a node of exactly this node's type.
    /// </summary>
    protected bool IsSameKindAs(ContextBase other)
    {
        return other != null && other.GetType() == GetType();
    }
}
