/*
 * Builds tiles with a padding border from a wrapped pyramid. FillTile renders the tile into the
 * middle of a larger buffer and copies border strips from the eight neighbours, wrapped across
 * face edges. Diagonal corners that fall off the face are filled by mirroring in PaintEdges, and
 * the buffer is then warped into the target with the matrix built in the constructor. Changing
 * extent or tile size rebuilds on the wrapped source and re-applies the current pad, while a pad
 * change is handed to the wrapped source alone.
 */
using System;

internal sealed class ShadowTileSource : DelegatingLayer<PyramidSourceData> {
    private readonly int border;
    private readonly AffineMatrix warp;
    public override ConfigValue ToConfig() {
        return PyramidNodeSchema.Instance.Get().PadSchema.CreateConfig().NewInstance().SetConfigured("source", (IFactory)wrapped).SetLong("pad", (long)pad).Resolve(this);
    }
    public override PyramidSourceData Clip(int value) {
        if (size == value) {
            return this;
        }
        PyramidSourceData result = wrapped.AsPyramid().Clip(value).Rotate(pad);
        Dispose();
        return result;
    }
    public override PyramidSourceData Rotate(int value) {
        if (pad == value) {
            return this;
        }
        PyramidSourceData result = wrapped.AsPyramid().Rotate(value);
        Dispose();
        return result;
    }
    public override PyramidSourceData Scale(int value) {
        if (tileSize == value) {
            return this;
        }
        PyramidSourceData result = wrapped.AsPyramid().Scale(value).Rotate(pad);
        Dispose();
        return result;
    }
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer target, int offsetX, int offsetY) {
        ColorBuffer padded = ColorBuffer.Create(tileSize + 2 * border, tileSize + 2 * border);
        Result result = ((IRenderSurface<ColorBuffer>)wrapped).RenderAt(face, level, x, y, padded, border, border);
        // Results ordered below Ok end the tile. An Empty centre carries on, because neighbours
        // may still put pixels into the border.
        if (result < Result.Ok) {
            return result;
        }
        int corners;
        bool empty = result == Result.Empty;
        if (empty) {
            padded.Resize(border, border, tileSize, tileSize, 1);
        }
        corners = 0;
        for (int dy = -1; dy <= 1; dy++) {
            for (int dx = -1; dx <= 1; dx++) {
                // Diagonal neighbours off the face set corner bits 1 (top-left), 2 (top-right), 4
                // (bottom-left) and 8 (bottom-right). For example, dx 1 and dy -1 give bit index 0
                // + 1.
                if (dx != 0 || dy != 0) {
                    PatchKey neighbour = new PatchKey(face, level, x + dx, y + dy);
                    if (dx != 0 && dy != 0 && !neighbour.IsOnFace) {
                        corners |= 1 << dy + 1 + (dx + 1 >> 1);
                    } else {
                        ErrorCode code = neighbour.Wrap(out neighbour);
                        // The neighbour is rendered into the caller's target as scratch space,
                        // passed through Paint with the code from Wrap, and one strip of it is
                        // copied into padded. For dx -1 the rightmost border columns (from offsetX
                        // + tileSize - border) go to column 0. For dx 1 the leftmost ones go to
                        // column tileSize + border, and for dx 0 the full width goes to column
                        // border. Missing or Empty neighbours leave their strip unwritten.
                        switch (((IRenderSurface<ColorBuffer>)wrapped).Render(neighbour, target, offsetX, offsetY)) {
                        case Result.Missing:
                            continue;
                        case Result.Empty:
                            continue;
                        case Result.Aborted:
                            padded.MarkDirty();
                            return Result.Aborted;
                        }
                        empty = false;
                        target.Paint(offsetX, offsetY, tileSize, tileSize, code);
                        target.CopyTo((SampleBuffer<long>)padded, dx < 0 ? 0 : dx > 0 ? tileSize + border : border, dy < 0 ? 0 : dy > 0 ? tileSize + border : border, dx == 0 ? tileSize : border, dy == 0 ? tileSize : border, offsetX - MathUtil.Min(0, dx) * (tileSize - border), offsetY - MathUtil.Min(0, dy) * (tileSize - border), 1, 1, ErrorCode.None);
                    }
                }
            }
        }
        // Empty only when neither the centre nor any neighbour produced pixels.
        if (empty) {
            return Result.Empty;
        }
        if (corners != 0) {
            PaintEdges(padded, tileSize, border, corners);
        }
        padded.TransformInto(warp, false, (SampleBuffer<long>)target, offsetX, offsetY, tileSize, tileSize, 0, 0, -1, -1);
        padded.MarkDirty();
        return Result.Ok;
    }
    internal ShadowTileSource([Borrowed] PyramidSourceData source, int padding) : base(source, source.Layer.State, source.Top, source.Width, padding) {
        // Example: tileSize 256 and padding 4 give ratio 256/248 ≈ 1.032, scaledPad ≈ 4.13, border
        // 5 and shift ≈ 0.87.
        float ratio = tileSize / (tileSize - 2f * padding);
        float scaledPad = pad * ratio;
        float scaledSize = tileSize * ratio;
        float shift = MathUtil.Floor(scaledPad) - scaledPad + 1f;
        AffineMatrix matrix = AffineMatrix.Translation(shift - 0.5f, shift - 0.5f);
        matrix = matrix.Multiply(AffineMatrix.Scaling(scaledSize, scaledSize, 1f));
        matrix = matrix.Multiply(AffineMatrix.Scaling(1f / tileSize, 1f / tileSize, 1f));
        warp = matrix.Multiply(AffineMatrix.Translation(0.5f, 0.5f));
        border = 1 + (int)MathUtil.Floor(scaledPad);
    }
    /// <summary>
    /// Fills each flagged border×border corner by mirroring across the corner's diagonal from the
    /// adjacent edge strips, with the buffer laid out as in FillTile. Example for the top-left
    /// corner with border 5: inner is 9, so pixel (3,1) takes (1,6) from the left strip and pixel
    /// (1,3) takes (6,1) from the top strip.
    /// </summary>
    internal static void PaintEdges(ColorBuffer buffer, int size, int border, int corners) {
        int inner = 2 * border - 1;
        int outer = size + 2 * border - 1;
        if ((corners & 1) != 0) {
            for (int row = 0; row < border; row++) {
                for (int col = row; col < border; col++) {
                    int mirror = inner - col;
                    buffer.SetPixel(col, row, buffer.GetPixel(row, mirror));
                    buffer.SetPixel(row, col, buffer.GetPixel(mirror, row));
                }
            }
        }
        if ((corners & 2) != 0) {
            for (int row = 0; row < border; row++) {
                for (int col = row; col < border; col++) {
                    int edge = outer - row;
                    buffer.SetPixel(outer - col, row, buffer.GetPixel(edge, inner - col));
                    buffer.SetPixel(edge, col, buffer.GetPixel(size + col, row));
                }
            }
        }
        if ((corners & 4) != 0) {
            for (int row = 0; row < border; row++) {
                for (int col = row; col < border; col++) {
                    int edge = outer - row;
                    buffer.SetPixel(col, edge, buffer.GetPixel(row, size + col));
                    buffer.SetPixel(row, outer - col, buffer.GetPixel(inner - col, edge));
                }
            }
        }
        if ((corners & 8) != 0) {
            for (int row = 0; row < border; row++) {
                for (int col = row; col < border; col++) {
                    int far = outer - col;
                    int edge = outer - row;
                    int near = size + col;
                    buffer.SetPixel(far, edge, buffer.GetPixel(edge, near));
                    buffer.SetPixel(edge, far, buffer.GetPixel(near, edge));
                }
            }
        }
    }
}
