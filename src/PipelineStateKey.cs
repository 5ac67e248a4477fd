using System;

/// <summary>
/// Key of a cached input layout: the vertex group, the target view and the target format. Group and
/// view compare by reference.
/// </summary>
internal readonly struct PipelineStateKey : IEquatable<PipelineStateKey>
{
    public readonly IRenderGroup Group;

    public readonly Grid2<int> View;

    public readonly int Format;

    public PipelineStateKey(IRenderGroup group, Grid2<int> view, int format)
    {
        Group = group;
        View = view;
        Format = format;
    }

    /// <summary>
    /// True when there is no vertex group, so there is nothing to lay out (layout 0).
    /// </summary>
    public bool IsEmpty => Group == null;

    public bool Equals(PipelineStateKey other)
    {
        return (object)Group == (object)other.Group && (object)View == (object)other.View && Format == other.Format;
    }

    public override bool Equals(object obj)
    {
        return obj is PipelineStateKey other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Group), System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(View), Format);
    }
}
