/// <summary>A heightmap layer drawn from a weighted cache of vector shapes.</summary>
internal interface IShapeSource : ILayerCanvas, IItemCache<Shape>
{
}
