/// <summary>
/// An element of the CX namespace tree.
/// </summary>
internal interface ICxNamespaceElem
{
}
