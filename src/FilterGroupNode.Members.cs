internal sealed partial class FilterGroupNode
{
    /// <summary>True when a list holds an entry or the pair is set.</summary>
    public bool IsSet => !IsUnset;

    /// <summary>The member sources of the group (an implements list names its types here).</summary>
    public ItemList<MemberSourceNode>.ChildListSlot Items => Members;
}
