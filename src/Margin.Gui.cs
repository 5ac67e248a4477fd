/// <summary>Margin helpers under the names the GUI calls.</summary>
internal partial struct Margin
{
    public static readonly Margin Empty = Zero;

    /// <summary>The margin widened by the given amounts on each side.</summary>
    public Margin Expand(int left, int top, int right, int bottom) => new Margin(Left + left, Top + top, Right + right, Bottom + bottom);

    /// <summary>The margin for a component docked by the flags: the side away from the docking edge is dropped.</summary>
    public Margin AdjustFor(TextFlags dock) => ZeroSides(dock);
}
