internal sealed partial class ViewFrame
{
    /// <summary>The clip planes of the view seen from this frame.</summary>
    public ViewFrustum Frustum { get; } = new ViewFrustum();

    /// <summary>The marks of the terrain nodes left after culling for this view.</summary>
    public MeshMarks Culling { get; set; }
}
