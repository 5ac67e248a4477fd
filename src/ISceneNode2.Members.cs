internal partial interface ISceneNode2
{
    /// <summary>Same as <see cref="IsEmpty"/>: whether combining must look into the node.</summary>
    bool HasChildren => IsEmpty;
}
