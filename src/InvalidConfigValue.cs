/*
 * Stands for a value that failed validation: it equals nothing, writes as "?" and adds an
 * invalid-value message when serialised.
 */
using System;

/// <summary>
/// A singleton value that represents constraint validation errors.
/// </summary>
internal sealed class InvalidConfigValue : ConfigValue
{
    public override bool IsContainer => true;
    public override ConfigType ValueType => ConfigType.Invalid;

    public override ConfigValue CopyFrom(ConfigValue that)
    {
        // Only mutability is checked; the source's content is ignored.
        this.AssertMutable("ConfigValue_Invalid.Set");
        return this;
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        writer.Write("?", false);
    }
    protected override int ComputedSize => 1;
    protected override bool EqualsValue(ConfigValue that) => false;
    protected override void SerializeContent(ErrorCollector collector) => collector.Add(ConfigMessageFactory.InvalidValue());
    public InvalidConfigValue()
    {
    }
}
