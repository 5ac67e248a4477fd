/// <summary>A brush that stamps a fixed region, with its scale and vertical range.</summary>
internal sealed partial class LightSource
{
    private Stamp source;

    internal LightSource(HeightmapRegion region) : base(region.Width, region.Height)
    {
        source = new Stamp(region);
    }

    /// <summary>The stamped region seen through the names the brush uses.</summary>
    private sealed class Stamp
    {
        private readonly HeightmapRegion region;

        public Stamp(HeightmapRegion region)
        {
            this.region = region;
        }

        public BufferOptions LayerOptions => region.Layers;

        public int PrimaryLayer => region.Width;

        public int SecondaryLayer => region.Height;

        public double Scale => region.Scale;

        public VerticalRange CellInfo => region.CurveMap;

        /// <summary>Copies the stamped layers into target.</summary>
        public void CopyLayers(HeightmapRegion target, int columns, int rows, BufferOptions options, int x, int y, int otherX, int otherY, int step, int otherStep, ErrorCode transform)
        {
            region.CopyLayersFrom(target, columns, rows, options, x, y, otherX, otherY, step, otherStep, transform);
        }
    }
}
