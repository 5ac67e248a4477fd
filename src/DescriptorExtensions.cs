/// <summary>
/// Two container nodes match only when the other is non-null and both their Descriptor and their
/// Kind are equal.
/// </summary>
internal static class DescriptorExtensions
{
    public static bool MatchesDescriptor(this IContainerNode node, IContainerNode other)
    {
        if (other == null)
            return false;

        if (!node.Descriptor.Equals(other.Descriptor))
            return false;

        if (node.Kind != other.Kind)
            return false;

        return true;
    }
}
