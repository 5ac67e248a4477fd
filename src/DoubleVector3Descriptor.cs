/*
 * Maps Vector3 to and from a config class value with number fields x, y and z. The schema is built
 * once per descriptor instance and used for both directions, and the static Factory holds a single
 * shared descriptor.
 */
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

	public override ConfigValue Serialize(Vector3 value) =>
		typ.CreateValue().NewInstance().SetNumber("x", value.X).SetNumber("y", value.Y).SetNumber("z", value.Z);

	protected override Vector3 Deserialize(ConfigValue value)
	{
		// Reference equality: only values made from this instance's schema are read field by
		// field, and anything else falls through to the base class.
		if (!ReferenceEquals(value.ValueType, typ))
			return base.Deserialize(value);

		var x = value.GetNumber("x");
		var y = value.GetNumber("y");
		var z = value.GetNumber("z");
		return new Vector3(x, y, z);
	}

	internal static readonly SingletonBase<DoubleVector3Descriptor> Factory = new DefaultSingleton<DoubleVector3Descriptor>();
}
