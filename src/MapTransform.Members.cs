/// <summary>
/// The evaluator's names for the dataset space, the boundary and the map space.
/// </summary>
internal sealed partial class MapTransform
{
    public ISourced Source => DatasetSpace;

    public Rect2d Target => Outline;

    public CoordinateSystem Anchor => MapSpace;
}
