/// <summary>
/// A node that reports the nodes it refers to.
/// </summary>
internal interface IReferenceSource
{
    void CollectReferences(ChildCollector collector);
}
