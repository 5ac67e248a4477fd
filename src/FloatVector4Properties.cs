/// <summary>
/// Exposes X, Y, Z and W as named float properties. Each setter returns a new FloatVector4 with one
/// component replaced, because the fields are readonly.
/// </summary>
internal sealed class FloatVector4Properties : PropertyBuilderBase<FloatVector4>
{
	public FloatVector4Properties()
		: base(false)
	{
		Def<float>("X", _ => _.X, (_, v) => new FloatVector4(v, _.Y, _.Z, _.W));
		Def<float>("Y", _ => _.Y, (_, v) => new FloatVector4(_.X, v, _.Z, _.W));
		Def<float>("Z", _ => _.Z, (_, v) => new FloatVector4(_.X, _.Y, v, _.W));
		Def<float>("W", _ => _.W, (_, v) => new FloatVector4(_.X, _.Y, _.Z, v));
	}
}
