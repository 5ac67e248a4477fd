/// <summary>
/// The kind of index of an indexed expression.
/// </summary>
internal enum IndexKind
{
}
