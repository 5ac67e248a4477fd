internal abstract partial class PersistableObject
{
    /// <summary>
    /// The object that owns this slot.
    /// </summary>
    public ContextBase Parent => owner;

    /// <summary>
    /// The name of the owner's field that holds this slot; "?" when there is none.
    /// </summary>
    public string Name => OwnerFieldName;
}
