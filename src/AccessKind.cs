/// <summary>
/// The access level a generated member is declared under.
/// </summary>
internal enum AccessKind
{
    Private,
    Protected,
    Public
}
