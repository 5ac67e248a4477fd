using System;

/// <summary>
/// A scene node whose transform is computed from its inputs and cached until its revision moves.
/// The revision is the layer's own count (bumped on attach, detach and clear) plus the revisions of
/// what it depends on (<see cref="ChildCount"/>).
/// </summary>
internal abstract class PresentationLayer : Attachment, ISceneNode2, ConfigBase, IPathHolder
{
    private int revision;

    private bool valid;

    private int cachedRevision;

    private Affine3d transform;

    /// <summary>Whether the transform can change after creation (a varying node).</summary>
    public virtual bool HasChildren
    {
        get { return true; }
    }

    /// <summary>Same as <see cref="HasChildren"/>: whether combining must look into the node.</summary>
    public bool IsEmpty
    {
        get { return HasChildren; }
    }

    /// <summary>The sum of the revisions of the inputs the transform is computed from.</summary>
    protected virtual int ChildCount
    {
        get { return 0; }
    }

    public int Revision
    {
        get { return revision + ChildCount; }
    }

    /// <summary>The data source the layer is attached to, or null.</summary>
    public IDataSource InputSource
    {
        get { return job; }
    }

    /// <summary>The math model of the attached data source.</summary>
    public IMathModel Model
    {
        get { return job.Model; }
    }

    /// <summary>The revision of the attached data source (0 when detached).</summary>
    public int BaseCount
    {
        get { return job != null ? job.Revision : 0; }
    }

    /// <summary>The transform, recomputed when the revision has moved since it was last computed.</summary>
    public Affine3d Transform
    {
        get
        {
            int current = Revision;
            if (!valid || current != cachedRevision)
            {
                transform = ComputeTransform();
                cachedRevision = current;
                valid = true;
            }
            return transform;
        }
    }

    protected abstract Affine3d ComputeTransform();

    /// <summary>A composite of this node followed by the given one.</summary>
    public virtual ISceneNode2 Append(ISceneNode2 node)
    {
        return new CompositeLayer(new ISceneNode2[] { this, node });
    }

    public ISceneNode2 Combine(ISceneNode2 node)
    {
        return Append(node);
    }

    /// <summary>Drops the cached transform, so the next read computes it again.</summary>
    public void Clear()
    {
        valid = false;
    }

    /// <summary>Whether the point is (within rounding) the origin of the transform.</summary>
    public bool Contains(Vector3 point)
    {
        return Transform.Offset.ApproxEquals(point);
    }

    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        ApplyToChildren(source);
        revision++;
    }

    public override void Detach()
    {
        ResetChildren();
        base.Detach();
        revision++;
    }

    /// <summary>Attaches the nodes the layer is built from; a leaf has none.</summary>
    protected virtual void ApplyToChildren(IDataSource source)
    {
    }

    /// <summary>Detaches the nodes the layer is built from; a leaf has none.</summary>
    protected virtual void ResetChildren()
    {
    }
}
