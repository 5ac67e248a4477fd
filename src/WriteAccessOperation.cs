internal sealed class WriteAccessOperation : BrushPair {


	protected override void ApplyLayers(Painter a, RenderTarget b, BufferOptions x) {
		RenderTarget y = b.Derive(second, (BufferOptions)1073741839);
		first.Paint(a, y, x);
		second.Paint(a, b, x);
		// This copy runs after second paints, so first's pixels from y overwrite second's in b.
		b.Canvas.CopyFrom(y.Canvas, 0, 0, 0, 0, a.Height, a.Width, x, false);
	}
	internal WriteAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
