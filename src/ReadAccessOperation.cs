internal sealed class ReadAccessOperation : BrushPair {


	public override ConfigValue ToConfig() {
		return BrushSerializer.Instance.GetInstance().appendSchema.Prototype().NewInstance().SetConfigured("first", first).SetConfigured("second", second).Resolve(this);
	}


	public override BufferOptions ReadLayers {

		get {
			// & binds before |, so second's flags lose any bits in first.DefaultFlags before
			// first's flags are added whole.
			return (BufferOptions)((int)first.Flags | (int)second.Flags & ~(int)first.DefaultFlags);
		}
	}


	protected override void ApplyLayers(Painter a, RenderTarget b, BufferOptions x) {
		first.Paint(a, b, x);
		second.Paint(a, b, x);
	}
	internal ReadAccessOperation([Borrowed] ILayerState a, [Borrowed] ILayerState b) : base(a, b) {
	}
}
