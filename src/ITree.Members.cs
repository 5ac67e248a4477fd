internal partial interface ITree
{
    /// <summary>The number of node slots the tree holds.</summary>
    int NodeCount { get; }

    /// <summary>The bytes moved to the device since the last call; the count starts again at zero.</summary>
    long TakeTransferredBytes();
}
