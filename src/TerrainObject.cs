using System;

/// <summary>
/// A model placed on a terrain tile, drawn by the terrain view in the passes its flags allow.
/// </summary>
internal sealed partial class TerrainObject : Attachment
{
    private ObjectDrawFlags flags = ObjectDrawFlags.MainPass | ObjectDrawFlags.ShadowPass | ObjectDrawFlags.Shaded;
    private long passMask = -1L;
    private int animationCount;

    public ObjectDrawFlags Flags
    {
        get { return this.flags; }
        set { this.flags = value; }
    }

    /// <summary>
    /// The views whose pass mask shares a bit with this mask draw the object.
    /// </summary>
    public long PassMask
    {
        get { return this.passMask; }
        set { this.passMask = value; }
    }

    public IModelNode Model { get; set; }

    /// <summary>
    /// A second model drawn with the first in the main pass, or null.
    /// </summary>
    public IModelNode Secondary { get; set; }

    public ModelAttributes Attributes { get; set; }

    public Affine3d Transform { get; set; }

    public long Color { get; set; }

    /// <summary>
    /// The world-space box that is outlined when bounds are shown.
    /// </summary>
    public Bounds Bounds { get; set; }

    public ObjectAnimator Animator { get; set; }

    public int AnimationCount
    {
        get { return this.animationCount; }
    }

    public bool IsVisible(long viewMask, ObjectDrawFlags pass)
    {
        return (this.passMask & viewMask) != 0L && (this.flags & pass) != 0;
    }

    /// <summary>
    /// Counts the animations that still run; none without an animator.
    /// </summary>
    public void Update()
    {
        this.animationCount = this.Animator == null ? 0 : this.Animator.Count;
    }

    public void AddBounds(MarchingTetrahedra mesh)
    {
        mesh.BuildFromCube(this.Bounds);
    }
}
