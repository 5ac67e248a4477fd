internal sealed partial class ClassConfigValue
{
    /// <summary>The revision of the field table, the same number as <see cref="Version"/>.</summary>
    public int NodeRevision
    {
        get { return Version; }
    }
}
