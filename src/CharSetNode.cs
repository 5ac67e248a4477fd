/// <summary>
/// Matches one character outside a set (inside it when inverse); written as ]abc[.
/// </summary>
internal sealed class CharSetNode : CharClassNode
{
    internal CharSetNode(ISequence<char> chars, bool ignoreCase, bool inverse) : base(chars, ignoreCase, !inverse)
    {
    }
}
