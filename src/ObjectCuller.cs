/// <summary>
/// Culls the objects of a tile around a viewer, padded by a margin.
/// </summary>
internal sealed class ObjectCuller : Attachment
{
    public Vector3 Position;

    public Vector3 Direction;

    public float Margin;
}
