/// <summary>The name the resource keys call for a device's texture factory.</summary>
internal partial interface IElementNode
{
    IGridFactory BufferFactory => Factory;
}
