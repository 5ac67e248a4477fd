internal sealed partial class NamedNode
{
    /// <summary>
    /// The exception type that a throws specifier in this comment names: its declared type; null
    /// when it names none.
    /// </summary>
    public TypeReference ThrowsType => DeclaredType;

    /// <summary>
    /// True when this comment line, or one of the comment lines right before it, holds
    /// <paramref name="marker"/>.
    /// </summary>
    public bool HasMarker(string marker)
    {
        for (NamedNode comment = this; comment != null; comment = ObjectTreeUtil.PreviousSibling(comment) as NamedNode)
        {
            if (comment.Name.Target != null && comment.Name.Target.Contains(marker))
                return true;
        }
        return false;
    }
}
