/// <summary>
/// Lookup arrays for one Huffman table: two 256-entry look-ahead tables, 18 max codes and 17 value
/// offsets; Values is assigned later.
/// </summary>
sealed class HuffmanTables
{
    public readonly int[] LookAheadCodes;
    public readonly int[] MaxCodes;
    public readonly int[] ValueOffsets;
    public readonly int[] LookAheadLengths;
    public int[] Values;

    // Constructor
    internal HuffmanTables()
    {
        LookAheadCodes = new int[256];
        LookAheadLengths = new int[256];
        MaxCodes = new int[18];
        ValueOffsets = new int[17];
    }
}
