/// <summary>
/// Exposes the four components as separately editable double properties.
/// </summary>
internal sealed class DoubleVector4Converter : PropertyBuilderBase<DoubleVector4>
{
	public DoubleVector4Converter()
		: base(false)
	{
		Def<double>("X", _ => _.X, (_, v) => new DoubleVector4(v, _.Y, _.Z, _.W));
		Def<double>("Y", _ => _.Y, (_, v) => new DoubleVector4(_.X, v, _.Z, _.W));
		Def<double>("Z", _ => _.Z, (_, v) => new DoubleVector4(_.X, _.Y, v, _.W));
		Def<double>("W", _ => _.W, (_, v) => new DoubleVector4(_.X, _.Y, _.Z, v));
	}
}
