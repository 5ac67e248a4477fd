internal sealed partial class FilterGroupNode
{
    /// <summary>True when a list holds an entry or the pair is set.</summary>
    public bool IsSet => !IsUnset;

    /// <summary>The member sources of the group (an implements list names its types here).</summary>
    public ItemList<MemberSourceNode>.ChildListSlot Items => Members;

    /// <summary>The named entry whose name is <paramref name="name"/>, or null.</summary>
    public NamedItemNode Find(string name)
    {
        foreach (NamedItemNode item in NamedItems)
        {
            if (item.NameLookup.ValueEquals(name))
                return item;
        }
        return null;
    }
}
