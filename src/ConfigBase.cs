internal partial interface ConfigBase
{
    /// <summary>
    /// Moves whenever the object's content changes: a config value's Version, a scope's or field
    /// table's revision; objects that track no revision stay at 0.
    /// </summary>
    int Revision
    {
        get { return this is ConfigValue value ? value.Version : this is IStringNode node ? node.NodeRevision : 0; }
    }
}
