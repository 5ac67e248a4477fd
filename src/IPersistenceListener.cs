/// <summary>
/// Told when the persisted model it belongs to has been read back.
/// </summary>
internal interface IPersistenceListener
{
    void OnAfterLoad();
}
