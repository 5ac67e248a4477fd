internal sealed class ReadWriteAccessOperation : BrushPair {


	public override BufferOptions WriteLayers {

		get {
			return first.DefaultFlags | (BufferOptions)1073741824;
		}
	}


	protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options) {
		RenderTarget derived = target.Derive(second, (BufferOptions)1073741824);
		first.Paint(painter, target, options);
		second.Paint(painter, derived, (BufferOptions)1073741824);
		IntRaster raster;
		// When derived has no raster, nothing is copied back and target keeps only first's painting.
		if ((raster = derived.Canvas.HeightsIfAllocated) == null) {
			return;
		}
		target.Canvas.MultiplyBy(raster, options);
	}
	internal ReadWriteAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
