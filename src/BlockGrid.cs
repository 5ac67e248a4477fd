/// <summary>
/// Holds row_count rows of column_count blocks, each a 64-element short array allocated up front.
/// SliceRows returns a new outer array whose entries are the grid's own row arrays, so writes
/// through a slice reach the grid.
/// </summary>
sealed class BlockGrid
{
    private readonly short[][][] d_buffer;

    internal BlockGrid(int column_count, int row_count)
    {
        d_buffer = new short[row_count][][];
        for (int row = 0; row < row_count; row++)
        {
            d_buffer[row] = new short[column_count][];
            for (int column = 0; column < column_count; column++)
            {
                d_buffer[row][column] = new short[64];
            }
        }
    }

    public short[][][] SliceRows(int row, int count)
    {
        short[][][] result = new short[count][][];
        for (int index = 0; index < count; index++)
        {
            result[index] = d_buffer[row + index];
        }
        return result;
    }
}
