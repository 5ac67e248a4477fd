/// <summary>
/// What OwnerScope.Evaluate found a body to refer to; None (the default) when it refers to
/// nothing of its owner.
/// </summary>
internal enum OwnerReferenceKind
{
    None = 0,
    Self = 1,
    ExportedSelf = 2,
    Assigned = 3,
    Mixed = 4,
}
