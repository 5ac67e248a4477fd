internal sealed partial class CameraState
{
    /// <summary>The camera position the batched geometry is placed relative to (Transform).</summary>
    public Vector3 Origin => Transform;
}
