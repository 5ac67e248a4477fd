/// <summary>
/// Holds a view transform for each face.
/// </summary>
internal sealed class TransformTable
{
    /// <summary>
    /// The transforms, indexed by face.
    /// </summary>
    internal readonly ViewTransform[] entries;

    /// <summary>
    /// Returns the transform of a face.
    /// </summary>
    /// 
    /// <param name="face">The face.</param>
    /// 
    /// <returns>The transform, or <see langword="null"/> if <paramref name="face"/> is out
    /// of range or has none.</returns>
    public ViewTransform Lookup(Orientation face)
    {
        int index = (int)face;
        // Faces outside the six slots give null instead of throwing.
        if (index < 0 || index >= entries.Length)
        {
            return null;
        }
        return entries[index];
    }

    /// <summary>
    /// Creates an empty table.
    /// </summary>
    internal TransformTable()
    {
        // There is one slot per cube face, and each starts as null.
        entries = new ViewTransform[6];
    }
}
