/*
 * Represents a rectangle of cells on one cubemap face, with inclusive corners. It has helpers to
 * order corners, clip, scale, snap to a grid of multiples and count grid cells. WrapX and WrapY
 * take the part of a rectangle that hangs over a face edge, move it onto the neighbouring face and
 * turn it into that face's frame through TransformByFace. They return the rotation used, so
 * callers can map the part back. Most operations build their result through FromCorners, and
 * CubemapRectType handles config serialisation through Descriptor.
 */
using System;

[Tag, Flag, Inline]
partial struct CubemapRect : IEquatable<CubemapRect>
{
    public readonly Orientation Face;
    public readonly int Height;
    public readonly int Width;
    public readonly int Left;
    public readonly int Top;
    /// <summary>
    /// Gives out the shared CubemapRectType binder.
    /// </summary>
    public static IBinder<CubemapRect> Descriptor => CubemapRectType.Instance.GetInstance();
    /// <summary>
    /// Any width or height of zero or less counts as empty, so Empty itself is empty.
    /// </summary>
    public bool IsEmpty => Width <= 0 || Height <= 0;
    public Rect AsRectangle => Rect.Create(Left, Top, Width, Height);
    /// <summary>
    /// Right and Bottom are inclusive: Left 2 with Width 3 gives Right 4.
    /// </summary>
    public int Right => Left + Width - 1;
    public int Bottom => Top + Height - 1;

    [Factory, HotPath]
    public static CubemapRect FromCorners(int left, int top, int right, int bottom, Orientation face = Orientation.PositiveZ)
    {
        // The XOR swap exchanges the two values, so corners may come in either order; left 5,
        // right 2 becomes left 2, right 5.
        if (left > right)
        {
            left = left ^ right;
            right = right ^ left;
            left = left ^ right;
        }
        if (top > bottom)
        {
            top = top ^ bottom;
            bottom = bottom ^ top;
            top = top ^ bottom;
        }
        if (left > right || top > bottom)
        {
            return Empty;
        }
        // The width counts both corner cells: corners 2 and 5 give width 4.
        return new CubemapRect(left, top, right - left + 1, bottom - top + 1, face);
    }
    public CubemapRect(int left, int top, int width, int height, Orientation face = Orientation.PositiveZ)
    {
        Left = left;
        Top = top;
        Width = width;
        Height = height;
        Face = face;
    }
    [HotPath]
    public CubemapRect TransformByFace(ErrorCode rotation, int size)
    {
        // The rotation below uses half of the size passed in, for both dimensions.
        size >>= 1;
        Size2 first = ResolutionUtil.Rotate(Left, Top, rotation, size, size);
        Size2 second = ResolutionUtil.Rotate(this.Right, Bottom, rotation, size, size);
        // Rotation can change which corner is top-left, so FromCorners puts the two rotated
        // corners back in order.
        return FromCorners(first.X, first.Y, second.X, second.Y, Face);
    }
    [HotPath]
    public CubemapRect Clip(int width, int height)
    {
        // A rectangle lying wholly outside [0, width) by [0, height) gives Empty. Otherwise the
        // corners are clamped: Left -3 and Right 5 with width 4 become 0..3.
        if (Left >= width || Top >= height || this.Right < 0 || Bottom < 0)
        {
            return Empty;
        }
        return FromCorners(MathUtil.Max(0, Left), MathUtil.Max(0, Top), MathUtil.Min(width - 1, this.Right),
            MathUtil.Min(height - 1, Bottom), Face);
    }
    public bool Equals(CubemapRect other)
    {
        return Face == other.Face && Left == other.Left && Top == other.Top &&
            Width == other.Width && Height == other.Height;
    }
    public override int GetHashCode()
    {
        // Mixes the same five fields that Equals compares, so equal rectangles hash the same.
        int hash = HashCodeCombiner.MixInt((int)Face, 0);
        hash = HashCodeCombiner.MixInt(Left, hash);
        hash = HashCodeCombiner.MixInt(Top, hash);
        hash = HashCodeCombiner.MixInt(Width, hash);
        hash = HashCodeCombiner.MixInt(Height, hash);
        return hash;
    }
    [HotPath]
    public CubemapRect ScaleByPowerOfTwo(int shift)
    {
        // The corners are shifted, not the size. With shift -1, Left 3 and Right 6 become 1..3.
        // With shift 1, Left 1 and Right 2 become 2..4.
        if (shift == 0)
        {
            return this;
        }
        if (shift < 0)
        {
            shift = -shift;
            return FromCorners(Left >> shift, Top >> shift, this.Right >> shift, Bottom >> shift, Face);
        }
        return FromCorners(Left << shift, Top << shift, this.Right << shift, Bottom << shift, Face);
    }
    [HotPath]
    public CubemapRect Reduce(int factor)
    {
        // Shrinks to the multiples of factor inside the rectangle: left and top round up, right
        // and bottom round down. With Left 3, Right 17 and factor 4, the corners are 1 and 4 in
        // units of 4, which gives 4..16 and width 13.
        if (factor == 1)
        {
            return this;
        }
        int left = MathUtil.CeilDiv(Left, factor);
        int top = MathUtil.CeilDiv(Top, factor);
        int right = MathUtil.FloorDiv(this.Right, factor);
        int bottom = MathUtil.FloorDiv(Bottom, factor);
        // No multiple of factor lies inside on some axis.
        if (left > right || top > bottom)
        {
            return Empty;
        }
        left = left * factor;
        top = top * factor;
        right = right * factor;
        bottom = bottom * factor;
        return new CubemapRect(left, top, right - left + 1, bottom - top + 1, Face);
    }
    [HotPath]
    public int RowCount(int factor)
    {
        // Counts the multiples of factor from Top to Bottom, with a floor of 0. Top 3, Bottom 17
        // and factor 4 give 4 - 1 + 1 = 4, which are rows 4, 8, 12 and 16.
        return MathUtil.Max(0, MathUtil.FloorDiv(Bottom, factor) - MathUtil.CeilDiv(Top, factor) + 1);
    }
    [HotPath]
    public int ColumnCount(int factor)
    {
        return MathUtil.Max(0, MathUtil.FloorDiv(this.Right, factor) - MathUtil.CeilDiv(Left, factor) + 1);
    }
    [HotPath]
    public Edge ToPoints(int column, int row, int size = 1 << 30, int step = 1)
    {
        // Steps column and row cells of size step from the top-left corner, then maps that face
        // position to a cube point for a face of the given size.
        return CubemapMath.FaceCoordToCube(Left + column * step, Top + row * step, Face, size);
    }
    [HotPath]
    public CubeCoord Offset(int column, int row, int step = 1)
    {
        // The same stepped cell as in ToPoints, kept as a face coordinate without projecting.
        return new CubeCoord(Left + column * step, Top + row * step, Face);
    }
    public override string ToString()
    {
        return TextBuilder.CreateReader("(#;#|#;#|#)").Arg5(Left).Arg4(Top).Arg3(Width).Arg2(Height).Arg1(CubemapMath.FaceName(Face));
    }
    [HotPath]
    public ErrorCode WrapX(int size, bool inclusive, out CubemapRect wrapped, out Size2 offset)
    {
        int left = Left;
        int top = MathUtil.Clamp(Top, 0, size);
        int right = this.Right;
        int bottom = MathUtil.Clamp(Bottom, 0, size);
        ErrorCode rotation;
        Orientation neighbor;
        // Left overhang: the part in [-size, 0] is moved by +size so that it lies on the
        // neighbour's right side. With size 8, Left -3 and Right 2, this gives left -3 and right
        // 0, so the wrapped columns are 5..8.
        if (inclusive ? left <= 0 : left < 0)
        {
            left = MathUtil.Clamp(left, -size, 0);
            right = MathUtil.Clamp(right, -size, 0);
            // Picks the face across the edge and the quarter turns that line up its frame; only
            // the two Y faces need a turn here.
            switch (Face)
            {
                case Orientation.NegativeX:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveZ;
                    break;
                case Orientation.PositiveX:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeZ;
                    break;
                case Orientation.NegativeY:
                    rotation = ErrorCode.Rotate270;
                    neighbor = Orientation.PositiveX;
                    break;
                case Orientation.PositiveY:
                    rotation = ErrorCode.Rotate90;
                    neighbor = Orientation.PositiveX;
                    break;
                case Orientation.NegativeZ:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeX;
                    break;
                case Orientation.PositiveZ:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveX;
                    break;
                default:
                    // An unknown face is reported, then NegativeX with no rotation is used so that
                    // both outputs are still set.
                    TinmanException.ReportUnknownItem("CubemapFaceRect.WrapX", "CubemapFace", (int)Face);
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeX;
                    break;
            }
            // Offset is where the wrapped part starts inside the original rectangle: zero columns,
            // and the rows cut off by the vertical clamp.
            offset = new Size2(0, top - Top);
            wrapped = FromCorners(left + size, top, MathUtil.Min(size, right + size), bottom, neighbor);
        }
        else if (inclusive ? right >= size : right > size)
        {
            // Right overhang: the part past size is clamped to [size, 2*size]. With size 8, Left 5
            // and Right 10, this gives left 8 and right 10. The wrapped columns are 0..2, and the
            // offset is 8 - 5 = 3 columns.
            left = MathUtil.Clamp(left - size, 0, size) + size;
            right = MathUtil.Clamp(right - size, 0, size) + size;
            switch (Face)
            {
                case Orientation.NegativeX:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeZ;
                    break;
                case Orientation.PositiveX:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveZ;
                    break;
                case Orientation.NegativeY:
                    rotation = ErrorCode.Rotate90;
                    neighbor = Orientation.NegativeX;
                    break;
                case Orientation.PositiveY:
                    rotation = ErrorCode.Rotate270;
                    neighbor = Orientation.NegativeX;
                    break;
                case Orientation.NegativeZ:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveX;
                    break;
                case Orientation.PositiveZ:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeX;
                    break;
                default:
                    TinmanException.ReportUnknownItem("CubemapFaceRect.WrapX", "CubemapFace", (int)Face);
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeX;
                    break;
            }
            offset = new Size2(size - Left, top - Top);
            wrapped = FromCorners(right - size, top, MathUtil.Max(left - size, 0), bottom, neighbor);
        }
        else
        {
            wrapped = Empty;
            offset = Size2.Zero;
            return ErrorCode.None;
        }
        // The wrapped part is turned by the inverse rotation into the neighbour's frame, while the
        // forward rotation is returned.
        wrapped = wrapped.TransformByFace(ResolutionUtil.Invert(rotation), size);
        return rotation;
    }
    [HotPath]
    public ErrorCode WrapY(int size, bool inclusive, out CubemapRect wrapped, out Size2 offset)
    {
        int left = MathUtil.Clamp(Left, 0, size);
        int top = Top;
        int right = MathUtil.Clamp(this.Right, 0, size);
        int bottom = Bottom;
        ErrorCode rotation;
        Orientation neighbor;
        // Top overhang: with size 8, Top -2 and Bottom 3, this gives top -2 and bottom 0, so the
        // wrapped rows are 6..8 on the neighbour.
        if (inclusive ? top <= 0 : top < 0)
        {
            top = MathUtil.Clamp(top, -size, 0);
            bottom = MathUtil.Clamp(bottom, -size, 0);
            switch (Face)
            {
                case Orientation.NegativeX:
                    rotation = ErrorCode.Rotate90;
                    neighbor = Orientation.PositiveY;
                    break;
                case Orientation.PositiveX:
                    rotation = ErrorCode.Rotate270;
                    neighbor = Orientation.PositiveY;
                    break;
                case Orientation.NegativeY:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveZ;
                    break;
                case Orientation.PositiveY:
                    rotation = ErrorCode.Rotate180;
                    neighbor = Orientation.NegativeZ;
                    break;
                case Orientation.NegativeZ:
                    rotation = ErrorCode.Rotate180;
                    neighbor = Orientation.PositiveY;
                    break;
                case Orientation.PositiveZ:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveY;
                    break;
                default:
                    // An unknown face falls back to NegativeX with no rotation, as in WrapX.
                    TinmanException.ReportUnknownItem("CubemapFaceRect.WrapY", "CubemapFace", (int)Face);
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeX;
                    break;
            }
            offset = new Size2(left - Left, 0);
            wrapped = FromCorners(left, top + size, right, MathUtil.Min(size, bottom + size), neighbor);
        }
        else if (inclusive ? bottom >= size : bottom > size)
        {
            top = MathUtil.Clamp(top - size, 0, size) + size;
            bottom = MathUtil.Clamp(bottom - size, 0, size) + size;
            switch (Face)
            {
                case Orientation.NegativeX:
                    rotation = ErrorCode.Rotate270;
                    neighbor = Orientation.NegativeY;
                    break;
                case Orientation.PositiveX:
                    rotation = ErrorCode.Rotate90;
                    neighbor = Orientation.NegativeY;
                    break;
                case Orientation.NegativeY:
                    rotation = ErrorCode.Rotate180;
                    neighbor = Orientation.NegativeZ;
                    break;
                case Orientation.PositiveY:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.PositiveZ;
                    break;
                case Orientation.NegativeZ:
                    rotation = ErrorCode.Rotate180;
                    neighbor = Orientation.NegativeY;
                    break;
                case Orientation.PositiveZ:
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeY;
                    break;
                default:
                    TinmanException.ReportUnknownItem("CubemapFaceRect.WrapY", "CubemapFace", (int)Face);
                    rotation = ErrorCode.None;
                    neighbor = Orientation.NegativeX;
                    break;
            }
            offset = new Size2(left - Left, size - Top);
            wrapped = FromCorners(left, bottom - size, right, MathUtil.Max(top - size, 0), neighbor);
        }
        else
        {
            wrapped = Empty;
            offset = Size2.Zero;
            return ErrorCode.None;
        }
        // As in WrapX, the wrapped part gets the inverse rotation and the caller gets the forward
        // one.
        wrapped = wrapped.TransformByFace(ResolutionUtil.Invert(rotation), size);
        return rotation;
    }
    /// <summary>
    /// Zero-sized rectangle on PositiveZ, returned by FromCorners, Clip, Reduce, WrapX and WrapY
    /// when there is no area.
    /// </summary>
    public static readonly CubemapRect Empty = new CubemapRect(0, 0, 0, 0);
}
