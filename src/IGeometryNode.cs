/// <summary>Marks a camera mode: a node that moves the camera geometry of a view.</summary>
internal interface IGeometryNode
{
}
