/// <summary>The grab of the pointer under the names a widget application sets while a widget holds the input.</summary>
internal abstract partial class WindowBase
{
    /// <summary>Whether the cursor is captured (dragging), as <see cref="IsDragging"/>.</summary>
    public bool aphg
    {
        get { return IsDragging; }
        set { IsDragging = value; }
    }

    /// <summary>How the pointer is shown and grabbed, as <see cref="CursorType"/>.</summary>
    public ChangeKind aphh
    {
        get { return CursorType; }
        set { CursorType = value; }
    }
}
