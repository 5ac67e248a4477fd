/// <summary>
/// A behaviour of a map: a scene graph node that makes layers for the map's nodes whose tick bits
/// overlap its mask.
/// </summary>
internal interface MapBehavior : ISceneGraphNode
{
    /// <summary>The tick bits of the nodes this behaviour makes layers for.</summary>
    long Mask { get; }

    /// <summary>Same as <see cref="ISceneGraphNode.Insert"/>.</summary>
    void AddLayer([Borrowed] ISceneLayer layer, bool activate) => Insert(layer, activate);
}
