/// <summary>
/// Streams the rows of a region at one pyramid level, keeping one tile row of the spanned tiles in
/// rowBuffer and rendering the next tile row only when a requested row moves into it.
/// </summary>
internal sealed class TileSampler : ChannelNode
{
    private ColorBuffer rowBuffer;

    /// <summary>
    /// Tile row currently held in rowBuffer; -1 makes the first read render.
    /// </summary>
    private int loadedRow;

    private readonly int columnOffset;

    private readonly int rowOffset;

    private readonly Orientation face;

    private readonly int tileLevel;

    [Borrowed]
    private PyramidSourceData pyramid;

    private readonly int tileSize;

    private readonly int left;

    private readonly int top;

    protected override void ReleaseResources()
    {
        if (pyramid != null)
        {
            pyramid.Dispose();
            pyramid = null;
        }
        rowBuffer = null;
        base.ReleaseResources();
    }

    protected override void ReadRows(int row, AudioChunk output)
    {
        // With tileSize 256 and top 300, row 0 is in tile row 1 at offset 44, and row 212 moves to
        // tile row 2 at offset 0.
        int tileRow = (top + row) / tileSize;
        if (tileRow != loadedRow)
        {
            loadedRow = tileRow;
            int firstColumn = left / tileSize;
            int lastColumn = (left + base.Width - 1) / tileSize;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                int destx = (i - firstColumn) * tileSize;
                // A tile that does not render Ok is reset, so no samples remain from the tile row
                // loaded before.
                if (pyramid.RenderAt(face, tileLevel, i, tileRow, rowBuffer, destx, 0) != Result.Ok)
                {
                    rowBuffer.Resize(destx, 0, tileSize, tileSize, 1);
                }
            }
        }
        long[] samples = rowBuffer.Samples;
        int index = rowBuffer.Offset(columnOffset, (rowOffset + row) % tileSize);
        for (int j = 0; j < base.Width; j++)
        {
            output.Set(j, samples[index++]);
        }
        Submit(output);
    }

    protected override void DiscardRows(int row)
    {
    }

    internal TileSampler(Axes plane, [Borrowed] PyramidSourceData parent, int level, CubemapRect region)
        : base(plane)
    {
        pyramid = parent;
        tileLevel = level;
        face = region.Face;
        left = region.Left;
        top = region.Top;
        tileSize = parent.Top;
        columnOffset = left % tileSize;
        rowOffset = top % tileSize;
        loadedRow = -1;
        SetMapping(ColorMapping.Identity);
        SetSize(region.Width, region.Height, RenderFlags2.Elevation | RenderFlags2.Normals | RenderFlags2.Colors);
        if ((plane & Axes.Georeference) != 0 && (Georef = PyramidInfoExtensions.GetLevelGeoref(parent, level)) != null)
        {
            // The level georeference is moved to the region's face and offset by the region's
            // corner less half a sample.
            Georef = Georef.WithFace(region.Face).Translate(left - 0.5, top - 0.5);
        }
        if (NeedsBuffer)
        {
            // Width covers every tile column the region touches: left 300 and width 600 with
            // tileSize 256 span tiles 1 to 3, so 768 samples.
            rowBuffer = ColorBuffer.Create(((left + region.Width - 1) / tileSize - left / tileSize + 1) * tileSize, tileSize);
        }
    }
}
