internal sealed class WriteAccessOperation : BrushPair {


	protected override void ApplyLayers(Painter a, RenderTarget b, BufferOptions x) {
		RenderTarget y = b.Derive(first, (BufferOptions)1073741839);
		first.Paint(a, y, x);
		second.Paint(a, b, x);
		// This copy runs after second paints, so first's pixels from y overwrite second's in b.
		y.Canvas.CopyFrom(b.Canvas, 0, 0, 0, 0, b.Width, b.Height, x, true);
	}
	internal WriteAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
