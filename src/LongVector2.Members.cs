internal partial struct LongVector2
{
    /// <summary>This vector moved by x and y.</summary>
    public LongVector2 Offset(long x, long y) => new LongVector2(X + x, Y + y);

    public bool IsAt(long x, long y) => X == x && Y == y;
}
