internal sealed partial class CodeUnit
{
    private bool frozen;

    /// <summary>
    /// The namespace of the unit followed by the name of its declaration, e.g. System.String.
    /// </summary>
    public QualifiedName FullName => namespaceName.AppendPart(declaration.Name);

    /// <summary>
    /// Same as <see cref="FullName"/>.
    /// </summary>
    internal QualifiedName ajyh => FullName;

    /// <summary>
    /// True once a library holds the unit; from then on it is not changed.
    /// </summary>
    public bool IsFrozen => frozen;

    internal void Freeze()
    {
        frozen = true;
    }
}
