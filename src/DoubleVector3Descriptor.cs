using System.Diagnostics.CodeAnalysis;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal sealed class DoubleVector3Descriptor : DescriptorBase<Vector3>
{
	private readonly ClassType typ;

	public override ConfigType Schema => typ;

	[Constructor]
	public DoubleVector3Descriptor()
	{
		typ = ClassType.NewBuilder("Tinman.Math.Vec3", DiagnosticsModule.Instance)
			.AddField("x", ConfigType.Number, null)
			.AddField("y", ConfigType.Number, null)
			.AddField("z", ConfigType.Number, null)
			.Build();
	}

	public override ConfigValue Serialize(Vector3 a) =>
		typ.CreateValue().NewInstance().SetNumber("x", a.X).SetNumber("y", a.Y).SetNumber("z", a.Z);

	protected override Vector3 Deserialize(ConfigValue a)
	{
		// Only this exact type instance is read field by field; any other value type goes to the
		// base conversion.
		if (!ReferenceEquals(a.ValueType, typ))
			return base.Deserialize(a);

		var x = a.GetNumber("x");
		var y = a.GetNumber("y");
		var z = a.GetNumber("z");
		return new Vector3(x, y, z);
	}

	internal static readonly SingletonBase<DoubleVector3Descriptor> Factory = new DefaultSingleton<DoubleVector3Descriptor>();
}
