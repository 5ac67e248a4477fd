/// <summary>
/// A syntax element that declares a name.
/// </summary>
internal interface NamedElement
{
    QualifiedName FullName { get; }
}
