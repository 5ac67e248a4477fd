internal partial interface ISceneGraphNode
{
    /// <summary>The document session whose scene the node shows.</summary>
    [Indexed]
    IDocumentSession View { get; }
}
