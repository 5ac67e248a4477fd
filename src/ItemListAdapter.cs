/// <summary>The type descriptor that the resource package sets up at start.</summary>
internal static class ItemListAdapter
{
    public static readonly ReadContext TypeInfo = new ReadContext();
}
