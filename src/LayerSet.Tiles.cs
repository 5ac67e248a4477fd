using System;
using System.Collections.Generic;

internal static partial class LayerSet
{
    /// <summary>
    /// Adds the tile of every tile index in tiles (a rectangle reduced by tileSize) to target,
    /// each clipped to the cells minX..maxX by minY..maxY.
    /// </summary>
    public static void VisitTiles(ILayerCanvas canvas, CubemapRect tiles, IMatchTest<CubemapRect> target, int tileSize, int minX, int minY, int maxX, int maxY)
    {
        for (int ty = tiles.Top; ty <= tiles.Bottom; ty++)
        {
            for (int tx = tiles.Left; tx <= tiles.Right; tx++)
            {
                int left = MathUtil.Max(minX, tx * tileSize);
                int top = MathUtil.Max(minY, ty * tileSize);
                int right = MathUtil.Min(maxX, (tx + 1) * tileSize);
                int bottom = MathUtil.Min(maxY, (ty + 1) * tileSize);
                if (left <= right && top <= bottom)
                {
                    target.Add(CubemapRect.FromCorners(left, top, right, bottom, tiles.Face));
                }
            }
        }
    }

    /// <summary>
    /// The rectangles of a region, those of more than maxCells cells cut into bands of whole rows
    /// holding at most maxCells each.
    /// </summary>
    public static CubemapRect[] Split(Region region, long maxCells)
    {
        List<CubemapRect> result = new List<CubemapRect>();
        foreach (CubemapRect rect in region.CollectRects())
        {
            long rows = MathUtil.Max(1L, maxCells / MathUtil.Max(1, rect.Width));
            for (long top = 0; top < rect.Height; top += rows)
            {
                int height = (int)MathUtil.Min(rows, rect.Height - top);
                result.Add(new CubemapRect(rect.Left, rect.Top + (int)top, rect.Width, height, rect.Face));
            }
        }
        return result.ToArray();
    }
}
