using System;
using System.Collections.Generic;

sealed partial class GridLineBuilder
{
    /// <summary>
    /// Traces the grid anew: lines of constant x (primary) and of constant y (secondary), spaced
    /// by the start point's step from the origin up to the end point and shifted by the centre.
    /// Each traced line yields one GridLine per cube face it crosses, sorted as GridLine orders.
    /// </summary>
    private void Rebuild()
    {
        vertexIndices = new ConfigHashMap<long, int>(64);
        vertices = new ArrayList<Point2>(64);
        lineFaces = new ArrayList<Orientation>(64);
        lineIndices = new ArrayList<int>(128);
        lines = new ArrayList<GridLine>(16);
        List<GridLine> traced = new List<GridLine>();
        if (startPoint.X > 0d)
        {
            for (double x = origin.X + center.X % startPoint.X; x <= endPoint.X; x += startPoint.X)
            {
                AddLine(traced, x, true, origin.X, origin.Y, x, endPoint.Y);
            }
        }
        if (startPoint.Y > 0d)
        {
            for (double y = origin.Y + center.Y % startPoint.Y; y <= endPoint.Y; y += startPoint.Y)
            {
                AddLine(traced, y, false, origin.X, y, endPoint.X, y);
            }
        }
        traced.Sort();
        foreach (GridLine line in traced)
        {
            lines.Add(line);
        }
        result = lines;
    }

    /// <summary>Traces one line and groups its segments by face.</summary>
    private void AddLine(List<GridLine> traced, double magnitude, bool isPrimary, double x0, double y0, double x1, double y1)
    {
        int first = lineFaces.Length;
        Trace(isPrimary ? magnitude : x0, y0, x1, isPrimary ? y1 : magnitude, 0);
        for (int face = 0; face < 6; face++)
        {
            List<int> indices = new List<int>();
            for (int i = first; i < lineFaces.Length; i++)
            {
                if ((int)lineFaces.GetAt(i) == face)
                {
                    indices.Add(lineIndices.GetAt(2 * i));
                    indices.Add(lineIndices.GetAt(2 * i + 1));
                }
            }
            if (indices.Count == 0)
            {
                continue;
            }
            Point2[] points = new Point2[indices.Count];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = vertices.GetAt(indices[i]);
            }
            traced.Add(new GridLine(magnitude, (Orientation)face, isPrimary, indices.ToArray(), 0, points));
        }
    }
}
