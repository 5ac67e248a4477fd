/// <summary>A spatial tree that exposes the cell bounds of its root.</summary>
internal interface IBoundaryProvider<T> where T : struct
{
    Boundaries<T> TreeBounds { get; }
}
