internal sealed class WriteAccessOperation : BrushPair {


	protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options) {
		RenderTarget derived = target.Derive(first, (BufferOptions)1073741839);
		first.Paint(painter, derived, options);
		second.Paint(painter, target, options);
		// This copy runs after second paints, so first's pixels from derived overwrite second's in target.
		derived.Canvas.CopyFrom(target.Canvas, 0, 0, 0, 0, target.Width, target.Height, options, true);
	}
	internal WriteAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
