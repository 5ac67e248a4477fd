/*
 * Holds one choice of an enum type as an index into its member list. The number view is that index
 * and the string view is the member's description. Source text uses the member's name, qualified
 * by the enum type unless the writer's current type is already this enum.
 */
using System;

/// <summary>
/// A config value that represents an enum value from a list of choices.
/// </summary>
internal sealed class EnumConfigValue : ConfigValue
{
    /// <summary>
    /// Gets the 0-based index of this.
    /// </summary>
    public override double AsNumber
    {
        get => this._index;
        // Out-of-range values are rejected before the mutability check, and fractional values are
        // truncated. For example, 2.9 on a three-member enum selects index 2.
        set
        {
            if (value < 0 || value >= this._ConfigType.MemberCount)
                throw ConfigException.NumberConversionFailed("ConfigValue_Enum.Num", this._ConfigType, value);

            this.AssertMutable("ConfigValue_Enum.Num");

            if ((int)value == this._index)
                return;

            this._index = (int)value;
            this.Reset();
        }
    }
    /// <summary>
    /// Gets or sets the description of the current choice.
    /// </summary>
    public override string AsString
    {
        get => this._ConfigType.GetMember(this._index).Description;
        // The text is matched against member descriptions, not names.
        set
        {
            int @new = this._ConfigType.IndexOf(value, true);
            if (@new < 0)
                throw ConfigException.StringConversionFailed("ConfigValue_Enum.Str", this._ConfigType, value);

            this.AssertMutable("ConfigValue_Enum.Str");

            if (@new == this._index)
                return;

            this._index = @new;
            this.Reset();
        }
    }
    public override ConfigType ValueType => this._ConfigType;
    /// <summary>
    /// String-typed sources copy through the description, and all others through the numeric index.
    /// </summary>
    public override ConfigValue CopyFrom(ConfigValue that)
    {
        if (that.ValueType.IsString)
            this.AsString = that.AsString;
        else
            this.AsNumber = that.AsNumber;

        return base.CopyFrom(that);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        ConfigType currentScope = ConfigContextExtensions.GetCurrentType(opts);
        if (currentScope == null || !currentScope.Equals(this._ConfigType))
            writer.Write(this._ConfigType, opts).Write('.', 1);

        writer.Write(this._ConfigType.GetMember(this._index).Name, false);
    }
    protected override int ComputedSize => this._ConfigType.GetMember(this._index).Name.Length;
    /// <summary>
    /// Compares indices only, using the other value's number view.
    /// </summary>
    protected override bool EqualsValue(ConfigValue that) => this._index == (int)that.AsNumber;
    internal EnumConfigValue(EnumType type, int index)
    {
        this._ConfigType = type;
        this._index = index;
    }
    private int _index;
    private readonly EnumType _ConfigType;
}
