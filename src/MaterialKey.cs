/// <summary>
/// Rates how strongly a color points to one material: a material id, a reference color, and the
/// distance, weight and clamp that shape ComputeCost. A negative id or any non-positive distance,
/// weight or clamp sets all three to zero, which marks the key as zero distance.
/// </summary>
[Tag]
[Flag]
[Inline]
internal	struct	MaterialKey : System.IEquatable<MaterialKey>, System.IComparable<MaterialKey>
{
	public static IBinder<MaterialKey>		Descriptor			=> MaterialKeySerializer.Instance.GetInstance();

	public readonly double		Clamp;
	public readonly long			Color;
	public readonly double		Distance;
	public readonly int			Material;
	public readonly double		Weight;
	
	
	public bool					IsZeroDistance			=> Distance == 0;
	
	public MaterialKey(int material, long color, double distance = 1, double weight = 1, double clamp = 1)
	{
		Material		= material >= 0 ? material : -1;
		Color	= color;
		if (weight <= 0 || distance <= 0 || clamp <= 0)
			material	= -1;
		Distance	= material >= 0 ? distance : 0;
		Weight	= material >= 0 ? weight : 0;
		Clamp	= material >= 0 ? clamp : 0;
	}
	
	public	static readonly	MaterialKey	Sentinel = new MaterialKey(-1, 0, 1, 1, 1);

	public int					CompareTo(MaterialKey other)						=> ArrayUtil.IntCompare(Material, other.Material);
	/// <summary>
	/// Cost falls from Weight*1024 at zero perceptual distance, through SmoothStep, down to 0 once
	/// the distance reaches Distance*Clamp; with Distance 10 and Clamp 2, any distance of 20 or
	/// more costs 0.
	/// </summary>
	public int					ComputeCost(long color)
	{
		if (Distance == 0)
			return 0;
			
		var d	= (double)PackedColor.PerceptualDistance(Color, color) / Distance;
		d		= Clamp - d;
		if (d <= 0)
			return 0;
		d		/= Clamp;
		d		= d < 1 ? MathUtil.SmoothStep(d) * Weight * 1024 : Weight * 1024;
		return (int)MathUtil.Min(536870911.0, d + 0.5);
	}
	public bool					Equals(MaterialKey other)							=> Material == other.Material && Color == other.Color && Distance == other.Distance && Weight == other.Weight;
}
