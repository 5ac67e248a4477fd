using System.Diagnostics.CodeAnalysis;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal sealed class DoubleVector4Descriptor : DescriptorBase<DoubleVector4>
{
	private readonly ClassType typ;

	public override ConfigType Schema => typ;

	[Constructor]
	public DoubleVector4Descriptor()
	{
		typ = ClassType.NewBuilder("Tinman.Math.Vec4", DiagnosticsModule.Instance)
			.AddField("x", ConfigType.Number, null)
			.AddField("y", ConfigType.Number, null)
			.AddField("z", ConfigType.Number, null)
			.AddField("w", ConfigType.Number, null)
			.Build();
	}

	public override ConfigValue Serialize(DoubleVector4 a) => 
		typ.CreateValue().NewInstance().SetNumber("x", a.X).SetNumber("y", a.Y).SetNumber("z", a.Z).SetNumber("w", a.W);

	protected override DoubleVector4 Deserialize(ConfigValue a)
	{
		// Only this exact type instance is read field by field; other value types use the base
		// conversion.
		if (!ReferenceEquals(a.ValueType, typ))
			return base.Deserialize(a);

		var x = a.GetNumber("x");
		var y = a.GetNumber("y");
		var z = a.GetNumber("z");
		var w = a.GetNumber("w");
		return new DoubleVector4(x, y, z, w);
	}

	internal static readonly SingletonBase<DoubleVector4Descriptor> Factory = new DefaultSingleton<DoubleVector4Descriptor>();
}
