/// <summary>The change-source half of a camera mode, and the ground limit every mode applies.</summary>
internal abstract partial class CameraMode
{
    /// <summary>True while the mode is in a change (drag, orbit or move).</summary>
    public bool IsPending => Stage != ChangeKind.None;

    public void Connect(IDispatchVisitor visitor) => Attach(visitor);

    /// <summary>Pushes the camera out to at least <paramref name="minDistance"/> above the ground.</summary>
    protected void ApplyLimits(double minDistance)
    {
        if (camera == null || ground == null)
            return;
        Vector3 position = camera.State.Position;
        Vector3 limited = ground.Project(position, minDistance);
        if (!limited.Equals(position))
            camera.State.Position = limited;
    }
}
