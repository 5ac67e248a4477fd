sealed partial class WriterCache
{
    /// <summary>
    /// The dependency writer of a declaration, under the name the header writers use.
    /// </summary>
    public HeaderDependencyWriter GetDependencies(DeclarationBase declaration)
    {
        return GetOrCreateWriter(declaration);
    }
}
