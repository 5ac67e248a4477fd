/// <summary>The component-wise maximum and difference under the names the widgets call.</summary>
internal partial struct Size2
{
    public Size2 Max(int x, int y) => mja(x, y);

    public Size2 mjb(Size2 s) => mjb(s.X, s.Y);

    /// <summary>The size less x and y; e.g. (10, 8) less (2, 3) is (8, 5).</summary>
    public Size2 mjc(int x, int y) => new Size2(X - x, Y - y);
}
