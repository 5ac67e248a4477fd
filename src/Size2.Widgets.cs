/// <summary>The component-wise minimum of two sizes and the difference under the names the widgets call.</summary>
internal partial struct Size2
{
    public Size2 Min(Size2 s) => Min(s.X, s.Y);

    /// <summary>The size less y and x, the vertical amount first (callers pass bottom before right); e.g. (10, 8) less y 3, x 2 is (8, 5).</summary>
    public Size2 SubtractYX(int y, int x) => new Size2(X - x, Y - y);
}
