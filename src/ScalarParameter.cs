using System;

internal sealed partial class ScalarParameter : MaterialParameter<float>
{
	private readonly Range _range;

	protected override bool Eq(float l, float r)
	{
		return l == r;
	}
	
	protected override int HashValue(float val)
	{
		return HashCodeCombiner.CombineSingle(val, 0);
	}
	
	internal ScalarParameter(float val, Range range, bool signed) : base(val, signed)
	{
		_range = range;
	}
}
