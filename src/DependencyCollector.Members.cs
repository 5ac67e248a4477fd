sealed partial class DependencyCollector
{
    /// <summary>
    /// The member definitions of a generic type live in its template header, which its own header
    /// includes at the end; the types those definitions need are declared before the class. Adds
    /// them to forwardTypes and tells whether the part is such a template.
    /// </summary>
    static bool CollectForwardTypes(DeclarationBase part, KeyBuffer<DeclarationBase> forwardTypes)
    {
        if (!part.HasChildren)
            return false;
        forwardTypes.AddRange(new DependencyCollector(part, true).RequiredTypes);
        return true;
    }
}
