internal sealed partial class ConfigScope
{
    /// <summary>The scope's revision: moves with every declaration and every cached value.</summary>
    public int NodeRevision
    {
        get { return NextIndex; }
    }
}
