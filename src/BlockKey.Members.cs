partial struct BlockKey
{
    /// <summary>True for the empty key that marks an unused cache slot.</summary>
    public bool IsEmpty => Equals(Empty);
}
