internal sealed class ReadWriteAccessOperation : BrushPair {


	public override BufferOptions WriteLayers {

		get {
			return first.DefaultFlags | (BufferOptions)1073741824;
		}
	}


	protected override void ApplyLayers(Painter a, RenderTarget b, BufferOptions x) {
		RenderTarget y = b.Derive(second, (BufferOptions)1073741824);
		first.Paint(a, b, x);
		second.Paint(a, y, (BufferOptions)1073741824);
		IntRaster raster;
		// When y has no raster, nothing is copied back and b keeps only first's painting.
		if ((raster = y.Canvas.HeightsIfAllocated) == null) {
			return;
		}
		b.Canvas.MultiplyBy(raster, x);
	}
	internal ReadWriteAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
