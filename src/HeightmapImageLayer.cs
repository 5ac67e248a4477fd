/*
 * Exposes a rectangle of a heightmap canvas as an image that is read one row at a time. The
 * constructor takes the rectangle, the step `depth` and a format, and from the format picks a
 * pixel format and colour mapping. It sizes the image from the rectangle at that step and, when a
 * buffer is needed, allocates a one-row region. Each `ReadRows` call clones one source row into
 * that region and converts the selected layer into the pixel buffer. For non-coverage formats it
 * then scales each pixel's fourth component by the heights layer before writing the row.
 */
using System;

/// <summary>
/// Image node that reads the rows of a heightmap region as pixels.
/// </summary>
internal sealed partial class HeightmapImageLayer : ChannelNode {
    /// <summary>
    /// `ReleaseResources` disposes this canvas, so the layer takes over its disposal once
    /// constructed.
    /// </summary>
    [Borrowed]
    private ILayerCanvas view;
    private readonly CubemapRect sub;
    /// <summary>
    /// One-row region reused by every `ReadRows` call; it stays null when `NeedsBuffer` was false
    /// at construction.
    /// </summary>
    private HeightmapRegion sample;
    private readonly Int32 depth;

    /// <summary>
    /// <see cref="DisposableBase.ReleaseResources"/>
    /// </summary>
    protected override void ReleaseResources() {
        if (this.view != null) {
            this.view.Dispose();
            this.view = null;
        }
        this.sample = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Fills one row of pixels from the heightmap region.
    /// </summary>
    protected override void ReadRows(int row, AudioChunk buffer) {
        // Image row r comes from source row sub.Top + depth * r, read one row high at step
        // `depth`; with depth 4, row 3 reads source row sub.Top + 12.
        view.Clone(new CubemapRect(sub.Left, sub.Top + depth * row, sub.Width, 1, sub.Face), sample.Layers, depth, sample, 0, 0, true);
        BufferOptions format = this.EdgeMode;
        // In coverage mode with no heights layer allocated, every pixel is written as 0xFFFFFF in
        // both channels; any other mode whose layer is missing clears the row instead.
        if (((format == BufferOptions.Coverage) && (sample.HeightsIfAllocated == null))) {
            for (Int32 i = 0; (i < width); i++) {
                buffer.SetPixel(i, 0xFFFFFF, 0xFFFFFF);
            }
        } else {
            IGridLayout2 sampleRow = sample.GetLayer(format);
            if ((sampleRow == null)) {
                for (Int32 i = 0; (i < width); i++) {
                    buffer.ClearPixel(i);
                }
            } else {
                sampleRow.ReplaceItem(0, buffer);
                // Pixels holds four Int32 values per pixel, and (i << 2) | 3 selects the fourth.
                // It is scaled by code / 0xFFFFFF with rounding, using 64-bit math to avoid
                // overflow. For example, 1000 with code 0x7FFFFF gives (1000 * 8388607 + 8388607)
                // / 16777215 = 500. Codes at 0xFFFFFF or above leave the value unchanged.
                if (format != BufferOptions.Coverage) {
                    IntRaster coverage;
                    if ((coverage = sample.HeightsIfAllocated) != null) {
                        Int32[] src = coverage.Samples;
                        Int32 k = 0;
                        for (Int32 i = 0; (i < width); i++) {
                            Int32 code = ChannelScale.ScaleTo32(src[k++]);
                            if ((code < 0xFFFFFF)) {
                                Int32 alphaIndex = ((i << 2) | 3);
                                buffer.Pixels[alphaIndex] = ((Int32)(((((Int64)(buffer.Pixels[alphaIndex])) * code) + 0x7FFFFFL) / 0xFFFFFFL));
                            }
                        }
                    }
                }
            }
        }
        WriteRow(buffer);
    }

    /// <summary>
    /// Called when a row has been consumed.
    /// </summary>
    protected override void DiscardRows(Int32 row) {
    }

    internal HeightmapImageLayer(Axes requirements, [Borrowed] ILayerCanvas view_0, BufferOptions format, CubemapRect bounds, Int32 depth_1)
            : base(requirements) {
        this.view = view_0;
        this.sub = bounds;
        this.depth = depth_1;
        this.SetTopology(view_0.Layer.Shape);
        if ((requirements & Axes.Spatial) != 0) {
            // The source georeference is moved to the rectangle's face and corner, then scaled by
            // `depth` so that one image pixel covers `depth` source cells.
            if ((this.matrix = view_0.Source) != null) {
                this.matrix = this.matrix.WithFace(bounds.Face).Translate(bounds.Left, bounds.Top).ScaleUniform(depth_1);
            }
        }
        // Coverage is kept only when it is the whole format; otherwise its bit is removed, so
        // `EdgeMode` and the switch below see the remaining kind.
        this.SetFormat(format == BufferOptions.Coverage ? format : format & ~BufferOptions.Coverage, RenderFlags2.None);
        this.path = FilePath.FromSource(view_0 as ErrorContext);
        ColorMapping mapping;
        switch (this.EdgeMode) {
            case BufferOptions.Displacement:
                this.pixelFormat = RenderFlags2.Signed16;
                mapping = SignedIntRaster.ClampSigned;
                break;
            case BufferOptions.Elevation:
                this.pixelFormat = RenderFlags2.Gray32;
                mapping = SignedIntRaster.ClampSigned;
                break;
            case BufferOptions.Texture:
                this.pixelFormat = RenderFlags2.Rgba8;
                mapping = ColorBuffer.DefaultRange;
                break;
            case BufferOptions.Material:
                this.pixelFormat = RenderFlags2.Rgba16;
                mapping = LongColorRaster.ValueRange;
                break;
            case BufferOptions.Coverage:
                this.pixelFormat = RenderFlags2.Gray32;
                mapping = IntRaster.ValueRange;
                break;
            default:
                // An unrecognised kind is reported and construction continues with a default
                // mapping.
                TinmanException.ReportUnknownItem("Heightmap_ImageReader.Heightmap_ImageReader", "HeightmapLayer", (Int32)this.EdgeMode);
                mapping = default(ColorMapping);
                break;
        }
        this.SetColorMapping(mapping);
        // Image size is the rectangle's column and row count at step `depth_1`.
        Int32 size_2 = bounds.ColumnCount(depth_1);
        Int32 size_3 = bounds.RowCount(depth_1);
        this.SetSize(size_2, size_3, RenderFlags2.None);
        if (!(NeedsBuffer)) {
            return;
        }
        // One row high and as wide as the image, matching the single-row clones in `ReadRows`.
        this.sample = HeightmapRegion.Create(size_2, 1, format, false);
    }
}
