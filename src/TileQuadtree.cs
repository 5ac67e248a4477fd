/// <summary>
/// Splits cube-face pixel rectangles into halves for a candidate search. Each face starts as one
/// rectangle of the configured width and height. The Flat face is always allowed, and other faces
/// only when the switch is On. Each step cuts the longer side in two, and splitting stops once a
/// half would be smaller than the minimum size, which returns false.
/// </summary>
sealed class TileQuadtree : CandidateSearch<CubemapRect>
{
    protected override Rect2d ToRange(CubemapRect rect)
    {
        return Rect2d.FromCorners(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }

    protected override Orientation ToCategory(CubemapRect rect)
    {
        return rect.Face;
    }

    protected override bool TryFromCategory(Orientation face, out CubemapRect rect)
    {
        if (face != Orientation.Flat && switchState != SwitchState.On)
        {
            rect = CubemapRect.Empty;
            return false;
        }
        rect = new CubemapRect(0, 0, faceWidth, faceHeight, face);
        return true;
    }

    protected override bool IsDuplicate(CubemapRect rect, IDeque<CubemapRect> queue)
    {
        // Ties split the width. Example with minimum 30: a 100x60 rectangle gives two 50x60
        // pieces, those split into 50x30, and then a half of 25 stops the split.
        if (rect.Width >= rect.Height)
        {
            int halfWidth;

            // Integer halving on an odd width 7 gives a left piece of 3 and a right piece of 4,
            // because the second piece runs to Right.
            if ((halfWidth = rect.Width / 2) < minimumSize) return false;
            queue.AddLast(CubemapRect.FromCorners(rect.Left, rect.Top, rect.Left + halfWidth, rect.Bottom, rect.Face));
            queue.AddLast(CubemapRect.FromCorners(rect.Left + halfWidth, rect.Top, rect.Right, rect.Bottom, rect.Face));
        }
        else
        {
            int halfHeight;

            if ((halfHeight = rect.Height / 2) < minimumSize) return false;
            queue.AddLast(CubemapRect.FromCorners(rect.Left, rect.Top, rect.Right, rect.Top + halfHeight, rect.Face));
            queue.AddLast(CubemapRect.FromCorners(rect.Left, rect.Top + halfHeight, rect.Right, rect.Bottom, rect.Face));
        }
        return true;
    }
    /// <summary>Constructs a new instance</summary>
    internal TileQuadtree(SwitchState mode, int width, int height, int minSize)
    {
        switchState = mode;
        faceWidth = width;
        faceHeight = height;
        minimumSize = minSize;
    }

    readonly int faceHeight;

    readonly int minimumSize;

    readonly SwitchState switchState;

    readonly int faceWidth;
}
