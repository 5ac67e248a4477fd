/// <summary>
/// Decides whether a mesh edge may be split further.
/// </summary>
internal interface ILevelLimiter
{
    /// <summary>vertex, root and parent are vertex indices; maxLevel is the deepest allowed level.</summary>
    bool CanRefine(int vertex, int root, int parent, int maxLevel);
}
