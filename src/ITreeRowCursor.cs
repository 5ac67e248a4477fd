/// <summary>
/// A cursor over the rows of one level of a tree view: the current row, moves between rows, and the
/// cursors of expanded child rows. A row of -1 means the current row.
/// </summary>
internal interface ITreeRowCursor
{
    /// <summary>The number of rows.</summary>
    int Length { get; }

    /// <summary>The current row (-1 for none).</summary>
    int Position2 { get; set; }

    /// <summary>The source of the rows.</summary>
    IEnumerableSource Model { get; }

    IEnumerableSource DataSource => Model;

    /// <summary>The cursor of the expanded child level under the row, or null.</summary>
    ITreeRowCursor Advance(int row = -1);

    /// <summary>Collapses the row.</summary>
    void Rewind(int row = -1);

    /// <summary>Expands the row.</summary>
    void Seek(int row = -1);

    /// <summary>True when the row is expanded (its child level is shown).</summary>
    bool TryPeek(int row = -1);

    /// <summary>The row under which <paramref name="cursor"/> is this cursor's child level, or -1.</summary>
    int Compare(ITreeRowCursor cursor);

    /// <summary>The cursor of the parent level, or null at the root.</summary>
    ITreeRowCursor Clone();

    TreePath GetPath(int row = -1);
}
