internal sealed class Grid2<T>
{
    int width;
    int height;
    int usedWidth;
    int usedHeight;
    readonly T defaultValue;
    readonly Equality<T> equality;
    T[] cells;

    /// <summary>
    /// Finds an object in the grid. Consider calling <see cref="GetCell(int, int)"/> and implementing an equals
    /// check outside instead.
    /// </summary>
    [HotPath] public bool Contains(T item)
    {
        // This loops over the whole allocated area, including cells never set, which hold the
        // default value.
        for (int x = 0; x < this.height; x++)
        {
            for (int y = 0; y < this.width; y++)
            {
                if (this.equality.Invoke(item, this.cells[x * this.width + y]))
                {
                    return true;
                }
            }
        }

        return false;
    }

    [HotPath] public T GetCell(int column, int row) =>
        column < 0 || column >= this.width || row < 0 || row >= this.height ? this.defaultValue : this.cells[row * this.width + column];

    /// <summary>
    /// Assigns a value, growing the grid when the cell lies beyond it.
    /// </summary>
    /// <param name="column">Column to assign.</param>
    /// <param name="row">Row to assign.</param>
    /// <param name="value">Value to assign.</param>
    public void SetCell(int column, int row, T value)
    {
        // Growth happens only past the upper edge. Negative coordinates reach the array write
        // unchecked.
        if (column >= this.width || row >= this.height)
        {
            this.Grow(column + 1, row + 1);
        }

        this.usedWidth = MathUtil.Max(this.usedWidth, column + 1);
        this.usedHeight = MathUtil.Max(this.usedHeight, row + 1);
        this.cells[row * this.width + column] = value;
    }

    void Grow(int newWidth, int newHeight)
    {
        // Dimensions never shrink: each new size is at least the current one.
        newWidth = MathUtil.Max(newWidth, this.width);
        newHeight = MathUtil.Max(newHeight, this.height);
        var c = new T[newWidth * newHeight];

        for (int d = 0; d < c.Length; d++)
        {
            c[d] = this.defaultValue;
        }

        // Existing cells are copied row by row at the new width, because a wider grid changes
        // every row's starting offset.
        for (int e = 0; e < this.height; e++)
        {
            for (int f = 0; f < this.width; f++)
            {
                c[e * newWidth + f] = this.cells[e * this.width + f];
            }
        }

        this.width = newWidth;
        this.height = newHeight;
        this.cells = c;
    }
}
