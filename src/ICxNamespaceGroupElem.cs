/// <summary>
/// A group of elements of the CX namespace tree.
/// </summary>
internal interface ICxNamespaceGroupElem
{
}
