internal partial interface IRasterNode
{
    /// <summary>The edge size of each face, in texels.</summary>
    int Resolution { get; }
}
