using System.Collections.Generic;

/// <summary>
/// A table of effect slots addressed by two indices (for example shader and binding point).
/// Cells never written read as the default value the table was made with.
/// </summary>
internal sealed class EffectGrid<T>
{
    private readonly T defaultValue;
    private readonly Dictionary<long, T> cells = new Dictionary<long, T>();

    public EffectGrid(T defaultValue = default)
    {
        this.defaultValue = defaultValue;
    }

    private static long Key(int row, int column) => ((long)row << 32) | (uint)column;

    public T Get(int row, int column)
    {
        T value;
        return cells.TryGetValue(Key(row, column), out value) ? value : defaultValue;
    }

    public void Set(int row, int column, T value)
    {
        cells[Key(row, column)] = value;
    }

    public T GetCell(int row, int column) => Get(row, column);

    public void SetCell(int row, int column, T value) => Set(row, column, value);

    /// <summary>Tells whether some cell holds the value.</summary>
    public bool Contains(T value)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        foreach (T cell in cells.Values)
        {
            if (comparer.Equals(cell, value))
            {
                return true;
            }
        }
        return false;
    }
}
