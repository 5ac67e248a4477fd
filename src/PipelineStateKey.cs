using System;

/// <summary>
/// Key of a cached input layout: the vertex group, the target view and the target format. Group and
/// view compare by reference.
/// </summary>
internal readonly struct PipelineStateKey : IEquatable<PipelineStateKey>
{
    public readonly IRenderGroup agcf;

    public readonly Grid2<int> agcg;

    public readonly int agch;

    public PipelineStateKey(IRenderGroup group, Grid2<int> view, int format)
    {
        agcf = group;
        agcg = view;
        agch = format;
    }

    /// <summary>
    /// True when there is no vertex group, so there is nothing to lay out (layout 0).
    /// </summary>
    public bool apip => agcf == null;

    public bool Equals(PipelineStateKey other)
    {
        return (object)agcf == (object)other.agcf && (object)agcg == (object)other.agcg && agch == other.agch;
    }

    public override bool Equals(object obj)
    {
        return obj is PipelineStateKey other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(agcf), System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(agcg), agch);
    }
}
