/*
 * Maps Point2 to and from a config class value with number fields x and y. The schema is built
 * once in the constructor and reused by Serialize and Deserialize, and the static Factory holds a
 * single shared descriptor.
 */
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

	public override ConfigValue Serialize(Point2 value) => 
		type.CreateValue().NewInstance().SetNumber("x", value.X).SetNumber("y", value.Y);

	protected override Point2 Deserialize(ConfigValue value)
	{
		// This is a reference comparison, so only values created from this instance's own schema
		// are read here; any other value, even one with matching field names, goes to the base
		// implementation.
		if (!ReferenceEquals(value.ValueType, type))
			return base.Deserialize(value);

		var x = value.GetNumber("x");
		var y = value.GetNumber("y");
		return new Point2(x, y);
	}

	internal static readonly SingletonBase<DoubleVector2Descriptor> Factory = new DefaultSingleton<DoubleVector2Descriptor>();
}
