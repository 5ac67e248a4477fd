/// <summary>
/// Paints two layer states in order, first then second, into one shared target with the same
/// options, and reports which buffer flags the pair reads.
/// </summary>
internal sealed class ReadAccessOperation : BrushPair {


	public override ConfigValue ToConfig() {
		return BrushSerializer.Instance.GetInstance().appendSchema.Prototype().NewInstance().SetConfigured("first", first).SetConfigured("second", second).Resolve(this);
	}


	public override BufferOptions ReadLayers {

		get {
			// & binds tighter than |, so only second's flags lose the bits in first's
			// DefaultFlags; e.g. first.Flags=1, second.Flags=6, DefaultFlags=2 gives 1 | (6 & ~2)
			// = 5.
			return (BufferOptions)((int)first.Flags | (int)second.Flags & ~(int)first.DefaultFlags);
		}
	}


	protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options) {
		first.Paint(painter, target, options);
		second.Paint(painter, target, options);
	}
	internal ReadAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
