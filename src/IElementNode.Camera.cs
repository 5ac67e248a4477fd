/// <summary>The name the camera's environment maps use for a device's texture format choice.</summary>
internal partial interface IElementNode
{
    IGridFactory Formats => Factory;
}
