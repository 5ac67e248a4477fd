/*
 * Maps DoubleVector4 to and from a config class value with number fields x, y, z and w. The
 * constructor builds the schema once, Serialize fills an instance of it, and Deserialize reads it
 * back. The static Factory holds a single shared descriptor.
 */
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

	public override ConfigValue Serialize(DoubleVector4 value) => 
		typ.CreateValue().NewInstance().SetNumber("x", value.X).SetNumber("y", value.Y).SetNumber("z", value.Z).SetNumber("w", value.W);

	protected override DoubleVector4 Deserialize(ConfigValue value)
	{
		// A reference check against this instance's schema. A value built from any other
		// ClassType, even one with the same four fields, is handed to base.Deserialize.
		if (!ReferenceEquals(value.ValueType, typ))
			return base.Deserialize(value);

		var x = value.GetNumber("x");
		var y = value.GetNumber("y");
		var z = value.GetNumber("z");
		var w = value.GetNumber("w");
		return new DoubleVector4(x, y, z, w);
	}

	/// <summary>
	/// The shared instance is created through DefaultSingleton, so the schema is built once for it.
	/// </summary>
	internal static readonly SingletonBase<DoubleVector4Descriptor> Factory = new DefaultSingleton<DoubleVector4Descriptor>();
}
