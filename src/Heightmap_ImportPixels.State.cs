/*
 * Holds the working buffers for one row of imported pixels and writes that row into a target
 * canvas. The constructor allocates an RGBA8 pixel row and a one-row height region with the chosen
 * kind plus coverage. It also allocates an output region with the same layers, whose axes are
 * swapped when the transform swaps them. Callers set `scale`, `seamOffset`, `tileState` and
 * `lodLevel` before `ApplyTo`, which reads them. `ApplyTo` decodes the pixels into the height
 * region, marks transparent pixels empty and sets coverage. It then transforms the row into the
 * output region and paints it at its place on the canvas.
 */
using System;

/// <summary>
/// Buffers for one row of imported pixels and the transfer into the target dataset.
/// </summary>
internal sealed class HeightmapRegionUpdate {
    internal Size2 tileState;
    internal Orientation lodLevel;
    internal readonly BufferOptions kind;
    private readonly IntVector4 materials;
    internal Double scale;
    internal readonly AudioChunk buffer;
    internal readonly HeightmapRegion heightBuffer;
    internal readonly HeightmapRegion outputBuffer;
    private readonly ErrorCode transform;
    internal Int32 seamOffset;

    internal HeightmapRegionUpdate(Int32 width, ErrorCode transform, BufferOptions kind, IntVector4 materials) {
        this.transform = transform;
        this.kind = kind;
        // An all-zero materials vector is replaced by (0, 1, 2, 3).
        this.materials = materials.Equals(IntVector4.Zero) ? new IntVector4(0, 1, 2, 3) : materials;
        tileState = Size2.Zero;
        buffer = new AudioChunk(width, RenderFlags2.Rgba8);
        heightBuffer = HeightmapRegion.Create(buffer.Width, 1, kind | BufferOptions.Coverage, false);
        // Same size and layers as `heightBuffer`, flagged when the transform swaps axes so the
        // transformed copy fits.
        outputBuffer = HeightmapRegion.Create(heightBuffer.Width, heightBuffer.Height, heightBuffer.Layers, ResolutionUtil.SwapsAxes(transform));
    }

    internal void ApplyTo(ILayerCanvas canvas) {
        VerticalRange range = canvas.Range;
        IGridLayout2 layout = heightBuffer.GetLayer(kind);
        if (kind == BufferOptions.Elevation || kind == BufferOptions.Displacement) {
            // Pixel values 0 to 16777215 map onto the canvas range indices of the decoded values
            // at those ends, each multiplied by `scale` for the unit conversion.
            layout.Mode = new ColorMapping(range.ValueToIndex(buffer.Mapping.Map(0.0) * scale), range.ValueToIndex(buffer.Mapping.Map(16777215.0) * scale), 0.0, 16777215.0);
        }
        else if (kind == BufferOptions.Material) {
            ((LongColorRaster)layout).ChannelMap = materials;
        }
        layout.ReadFrom(0, buffer);
        for (Int32 i = 0; i < buffer.Width; i++) {
            // Transparent pixels become empty cells in every layer, whatever the decoded value
            // was.
            if (buffer.IsTransparent(i)) {
                heightBuffer.SetCellAt(i, 0, Sample.Empty, BufferOptions.All);
            }
        }
        if (kind != BufferOptions.Coverage) {
            // A negative scan result returns without painting. A positive result resets the
            // coverage layer across the row, and zero copies the pixel row into the heights layer.
            // Coverage imports skip this step entirely.
            Int32 coverage = buffer.Scan(0L, -1L);
            if (coverage < 0) {
                return;
            }
            if (coverage > 0) {
                heightBuffer.ResetLayers(false, heightBuffer.Width, heightBuffer.Height, BufferOptions.Coverage, 0, 0, 1);
            }
            else {
                heightBuffer.Heights.AssignRow(0, buffer);
            }
        }
        heightBuffer.CopyLayersFrom(outputBuffer, heightBuffer.Width, heightBuffer.Height, BufferOptions.All, 0, 0, 0, 0, 1, 1, transform);
        // The painted rectangle runs from the transformed position of the row's last pixel to that
        // of its first. Both are taken in row `seamOffset` and shifted by `tileState`.
        Size2 start = ResolutionUtil.Transform(buffer.Width - 1, seamOffset, transform, 0, 0).Add(tileState);
        Size2 end = ResolutionUtil.Transform(0, seamOffset, transform, 0, 0).Add(tileState);
        canvas.Paint(CubemapRect.FromCorners(start.X, start.Y, end.X, end.Y, lodLevel), outputBuffer, true, outputBuffer.Layers, 0, 0);
    }
}
