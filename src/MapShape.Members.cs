/// <summary>The column-item names of the map shape's members.</summary>
internal sealed partial class MapShape
{
    int IColumnItem.Index => Layer;

    IVectorShape IColumnItem.Shape4 => Shape3;
}
