using System;

internal sealed class ColorParameter : MaterialParameter<Color>
{
	protected override Color Canonicalize(Color val)
	{
		return val;
	}
	
	protected override bool Eq(Color l, Color r)
	{
		return l.Equals(r);
	}
	
	protected override int HashValue(Color val)
	{
		return val.GetHashCode();
	}

	internal ColorParameter(Color val) : base(val, false)
	{
	}
}
