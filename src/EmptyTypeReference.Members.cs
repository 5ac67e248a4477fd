internal sealed partial class EmptyTypeReference
{
    public EmptyTypeReference()
    {
    }

    /// <summary>The missing type of <paramref name="origin"/>, located where that node stands.</summary>
    public EmptyTypeReference(ExpressionNode origin)
    {
        SetScope(origin);
    }
}
