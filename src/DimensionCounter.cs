/// <summary>
/// Keeps a rolling average of values for one Dimension, stored in that dimension's own unit:
/// AddValue converts incoming values in and drops any whose unit is not compatible, GetValue rounds
/// the average using the dimension's Level and converts it out, and ToString formats the name and
/// value, adding the unit unless it is dimensionless.
/// </summary>
internal sealed class DimensionCounter : IGainWriter, IGainReader
{
	private readonly RollingAverage samples;

	private readonly Dimension dimension;

	public DimensionCounter(Dimension dimension, int sampleCount = 1000)
	{
		this.dimension = dimension;
		samples = new RollingAverage(sampleCount, 100);
	}

	public override string ToString()
	{
		var value = GetValue(dimension.Unit);
		if (dimension.Unit.IsDimensionless)
		{
			return TextBuilder.CreateEncoder("# = #").Fill2(dimension.QualifiedName).Fill1(value);
		}

		return TextBuilder.CreateFormatter("# = # #").Fill3(dimension.QualifiedName).Fill2(value).Fill1(dimension.Unit.ToString());
	}

	public double GetValue(Unit unit)
	{
		return dimension.Unit.ConvertTo(MathUtil.Round(samples.Average(), dimension.Level), unit);
	}

	public void AddValue(double value, Unit unit)
	{
		if (unit.IsCompatibleWith(dimension.Unit))
		{
			samples.Add(unit.ConvertTo(value, dimension.Unit));
		}
	}
}
