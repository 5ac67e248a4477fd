/// <summary>The <see cref="IColumnItem"/> view of a shape.</summary>
internal sealed partial class Shape
{
    int IColumnItem.Index => Layer;

    IVectorShape IColumnItem.Shape4 => VectorShape;
}
