/*
 * Carries one int per slot for each of a cell's four edges, which TileTreeBuilder uses to record
 * the rank each slot's sink gave each edge. GetArray maps edges 0 to 3 to those arrays and returns
 * null for any other number.
 */
using System.Runtime.CompilerServices;

[Tag]
[Flag]
internal struct TileNode
{
    public readonly int[] EdgeA;

    public readonly int[] EdgeB;

    public readonly int[] EdgeC;

    public readonly int[] EdgeD;

    public readonly int Cell;

    public int[] GetArray(int edge)
    {
        switch (edge)
        {
            case 0:
                return this.EdgeA;
            case 1:
                return this.EdgeB;
            case 2:
                return this.EdgeC;
            case 3:
                return this.EdgeD;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the value that every edge selected in mask holds at slot, or int.MinValue when they
    /// differ or when mask selects none. With mask 5, EdgeA 3 and EdgeC 3 give 3, while EdgeC 4
    /// gives int.MinValue.
    /// </summary>
    public int GetValue(int slot, int mask)
    {
        int result = -2147483648;
        for (int i = 0; i < 4; i++)
        {
            if ((mask & 1 << i) != 0)
            {
                int value = this.GetArray(i)[slot];
                if (result == -2147483648)
                {
                    result = value;
                }
                else if (result != value)
                {
                    return -2147483648;
                }
            }
        }
        return result;
    }

    internal TileNode(int cell, int[] edgeA, int[] edgeB, int[] edgeC, int[] edgeD)
    {
        this.Cell = cell;
        this.EdgeA = edgeA;
        this.EdgeB = edgeB;
        this.EdgeC = edgeC;
        this.EdgeD = edgeD;
    }
}
