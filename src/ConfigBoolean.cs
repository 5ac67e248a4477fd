/*
 * Holds a mutable boolean configuration value. Its number and string views route through the
 * AsBool setter, so every write passes the singleton guard and bumps the version.
 */
using System;

internal sealed class ConfigBoolean : ConfigValue
{
	private bool boolValue;
	public override bool AsBool
	{
		get { return boolValue; }
		set
		{
			AssertMutable("ConfigValue_Boolean.Bool");
			// Setting the same value returns early, so Reset and its version bump happen only on a
			// real change.
			if (boolValue == value)
			{
				return;
			}
			boolValue = value;
			Reset();
		}
	}
	public override double AsNumber
	{
		get { return BoolToNumber(boolValue); }
		set { AsBool = NumberToBool(value); }
	}
	public override string AsString
	{
		get { return BoolToString(boolValue); }
		set { AsBool = StringToBool(value); }
	}
	public override ConfigType ValueType
	{
		get { return ConfigType.BoolType; }
	}
	public override ConfigValue CopyFrom(ConfigValue source)
	{
		AsBool = source.AsBool;
		return base.CopyFrom(source);
	}
	public override void WriteTo(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write((boolValue ? "true" : "false"), false);
	}
	protected override int ComputedSize
	{
		get
		{
			// The size matches the text WriteTo emits: 5 for "false" and 4 for "true".
			if (!boolValue)
			{
				return 5;
			}
			return 4;
		}
	}
	protected override bool EqualsValue(ConfigValue other)
	{
		return other.AsBool == boolValue;
	}
	internal ConfigBoolean(bool value)
	{
		boolValue = value;
	}
}
