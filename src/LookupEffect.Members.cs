internal sealed partial class LookupEffect
{
	/// <summary>Maps particle age to colour, size and alpha; any of the three may be null to leave its channel alone.</summary>
	public LookupEffect(INumber colorGradient, IVectorLike sizeCurve, IVectorLike alphaCurve)
	{
		this.colorGradient = colorGradient;
		this.sizeCurve = sizeCurve;
		this.alphaCurve = alphaCurve;
	}
}
