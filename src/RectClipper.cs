/// <summary>
/// Works out which parts of a width by height area are left uncovered when its contents move by
/// (dx, dy), adding them to an optional collector. It returns -1 when nothing overlaps and the
/// whole area is added, 0 for no movement, and 1 otherwise.
/// </summary>
internal static class RectClipper
{
    public static int ClipRect(int dx, int dy, int width, int height, IMatchTest<Rect> uncovered = null)
    {
        if (MathUtil.Abs(dx) >= width || MathUtil.Abs(dy) >= height)
        {
            if (uncovered != null)
            {
                uncovered.Add(Rect.Create(0, 0, width, height));
            }
            return -1;
        }
        if (dx == 0 && dy == 0)
        {
            return 0;
        }
        if (uncovered != null)
        {
            int left, right, top, bottom;
            if (dy < 0)
            {
                top = 0;
                bottom = -dy;
            }
            else if (dy > 0)
            {
                top = dy;
                bottom = 0;
            }
            else
            {
                top = 0;
                bottom = 0;
            }
            if (dx < 0)
            {
                left = 0;
                right = -dx;
            }
            else if (dx > 0)
            {
                left = dx;
                right = 0;
            }
            else
            {
                left = 0;
                right = 0;
            }
            // Top and bottom strips span the full width, while the left and right strips use only
            // the rows between them, so no area is added twice. Example: 100 by 50 with dx 10 and
            // dy -5 adds (0, 45, 100, 5) and (0, 0, 10, 45).
            if (top > 0)
            {
                uncovered.Add(Rect.Create(0, 0, width, top));
            }
            if (bottom > 0)
            {
                uncovered.Add(Rect.Create(0, height - bottom, width, bottom));
            }
            if (left > 0)
            {
                uncovered.Add(Rect.Create(0, top, left, height - top - bottom));
            }
            if (right > 0)
            {
                uncovered.Add(Rect.Create(width - right, top, right, height - top - bottom));
            }
        }
        return 1;
    }
}
