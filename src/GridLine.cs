/*
 * An immutable grid line record; the constructor keeps the caller's index and point arrays by
 * reference, so later changes to those arrays show through the line.
 */
using System;

sealed class GridLine : IComparable<GridLine> {
    public readonly double Magnitude;
    public readonly Orientation Face;
    public readonly bool IsPrimary;
    public readonly int[] Indices;
    public readonly int Level;
    public readonly Point2[] Points;

    /// <summary>
    /// Orders by face, then primary lines before others, then by magnitude through
    /// ArrayUtil.Compare; lines equal on these three compare as 0 whatever their levels or points.
    /// </summary>
    public int CompareTo(GridLine other) {
        if (Face < other.Face) {
            return -1;
        }
        if (Face > other.Face) {
            return 1;
        }
        if (IsPrimary != other.IsPrimary) {
            if (!IsPrimary) {
                return 1;
            }
            return -1;
        }
        int result;
        if ((result = ArrayUtil.Compare(Magnitude, other.Magnitude)) != 0) {
            return result;
        }
        return 0;
    }

    internal GridLine(double magnitude, Orientation face, bool isPrimary, int[] indices, int level, Point2[] points) {
        Magnitude = magnitude;
        Face = face;
        IsPrimary = isPrimary;
        Indices = indices;
        Level = level;
        Points = points;
    }
}
