/// <summary>
/// Exposes X, Y, Z and W as int properties. Each setter rebuilds the struct with one component
/// changed.
/// </summary>
internal sealed class IntVector4Properties : PropertyBuilderBase<IntVector4>
{
	public IntVector4Properties()
		: base(false)
	{
		Def<int>("X", _ => _.X, (_, v) => new IntVector4(v, _.Y, _.Z, _.W));
		Def<int>("Y", _ => _.Y, (_, v) => new IntVector4(_.X, v, _.Z, _.W));
		Def<int>("Z", _ => _.Z, (_, v) => new IntVector4(_.X, _.Y, v, _.W));
		Def<int>("W", _ => _.W, (_, v) => new IntVector4(_.X, _.Y, _.Z, v));
	}
}
