using System.Diagnostics.CodeAnalysis;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal sealed class DoubleVector2Descriptor : DescriptorBase<Point2>
{
	private readonly ClassType type;

	public override ConfigType Schema => type;

	[Constructor]
	public DoubleVector2Descriptor()
	{
		type = ClassType.NewBuilder("Tinman.Math.Vec2", DiagnosticsModule.Instance)
			.AddField("x", ConfigType.Number, null)
			.AddField("y", ConfigType.Number, null)
			.Build();
	}

	public override ConfigValue Serialize(Point2 a) => 
		type.CreateValue().NewInstance().SetNumber("x", a.X).SetNumber("y", a.Y);

	protected override Point2 Deserialize(ConfigValue a)
	{
		// Values of any other configuration type fall back to the base conversion; only this exact
		// type instance is read field by field.
		if (!ReferenceEquals(a.ValueType, type))
			return base.Deserialize(a);

		var x = a.GetNumber("x");
		var y = a.GetNumber("y");
		return new Point2(x, y);
	}

	internal static readonly SingletonBase<DoubleVector2Descriptor> Factory = new DefaultSingleton<DoubleVector2Descriptor>();
}
