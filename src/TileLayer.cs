/*
 * Renders cubemap tiles from a borrowed pyramid source that is rescaled to the tile size. A tile
 * the source cannot supply is either cleared or drawn as a crossed, labelled placeholder in the
 * colour set for error, void or empty, and a colour of 0 selects clearing.
 */
using System;

sealed class TileLayer : CanvasBase {
    private readonly long emptyColor;
    private readonly long errorColor;
    private readonly long voidColor;
    [Borrowed]
    private PyramidSourceData source;

    public override Raster Projection {
        get {
            Raster raster;
            if ((raster = source.Source) == null) {
                return null;
            }
            // Returns null when the source has no raster; otherwise the raster is rescaled by 2^30
            // over the grid extent.
            return raster.ScaleUniform(1.073741824e+09 / Grid.Extent).WithResolution(Grid.Extent);
        }
    }

    protected override void ReleaseResources() {
        base.ReleaseResources();
        if (source != null) {
            source.Dispose();
            source = null;
        }
    }

    protected override ColorBuffer RenderTile(CubemapRect rect, int scale, ErrorCode code) {
        // Scale 1 selects the finest level, Height - 1, and scale 4 selects Height - 3.
        int level = source.Height - 1 - MathUtil.Log2((long)scale);
        ColorBuffer tile;
        int size = source.Top;
        tile = ColorBuffer.Create(size, size);
        Result result = ((IRenderSurface<ColorBuffer>)source).RenderAt(rect.Face, level, rect.Left / scale / size, rect.Top / scale / size, tile, 0, 0);
        if (result == Result.Ok) {
            tile.Paint(0, 0, size, size, code);
        } else if (result == Result.Error && errorColor == 0L || (result == Result.Void && voidColor == 0L || result == Result.Empty && emptyColor == 0L)) {
            tile.Resize(0, 0, -1, -1, 1);
        } else {
            long color;
            string text;
            if (result == Result.Error) {
                color = errorColor;
                text = "error";
            } else if (result == Result.Void) {
                color = voidColor;
                text = "void";
            } else {
                color = emptyColor;
                text = "empty";
            }
            color |= -281474976710656L;
            tile.FillValue(color & 1881097269357314047L, 0, 0, size, size, 1);
            tile.DrawRect(0, 0, size, size, color);
            tile.DrawLine(0, 0, size - 1, size - 1, color);
            tile.DrawLine(size - 1, 0, 0, size - 1, color);
            // The shift binds after the subtraction, so this centres the text using 9 units per
            // character and 16 of height: size 256 with "error" gives x = 105 and y = 120.
            tile.DrawText(text, size - 9 * text.Length >> 1, size - 16 >> 1, -1L, 0L, -9187343239835811840L);
        }
        return tile;
    }

    protected override void GetTilesFor(IMatchTest<CubemapRect> tiles, CubemapRect rect, int scale) {
        // Multiplying the scale by 8 selects a coarser level: with Width 1024 and scale 4, 1024 /
        // 32 gives level 5, with tiles 32 wide and 32 per row.
        scale <<= 3;
        int level = MathUtil.Min(source.Height - 1, MathUtil.Log2((long)(source.Width / scale)));
        int count;
        int size = source.Width / (1 << level);
        count = 1 << level;
        // Clamping keeps the range inside the level's grid, and only tiles the source contains are
        // added.
        int left = MathUtil.Clamp(rect.Left / size, 0, count - 1);
        int top = MathUtil.Clamp(rect.Top / size, 0, count - 1);
        int right = MathUtil.Clamp(rect.Right / size, 0, count - 1);
        for (int bottom = MathUtil.Clamp(rect.Bottom / size, 0, count - 1), y = top; y <= bottom; y++) {
            for (int x = left; x <= right; x++) {
                if (((IRenderTarget)source).Contains(rect.Face, level, x, y)) {
                    tiles.Add(CubemapRect.FromCorners(x * size, y * size, (x + 1) * size - 1, (y + 1) * size - 1, rect.Face));
                }
            }
        }
    }

    internal TileLayer([Borrowed] PyramidSourceData data, [Borrowed] IResourceBinder binder, long errorColor, long voidColor, long emptyColor) : base(data.Top, RasterGridPosition.CreateShaped(data.Layer.Shape, data.Width, data.Width, Visibility.Visible), binder) {
        source = data.Scale(TileSize);
        this.errorColor = errorColor;
        this.voidColor = voidColor;
        this.emptyColor = emptyColor;
    }
}
