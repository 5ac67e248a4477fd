using System;

/// <summary>
/// A config value that represents a single floating point number.
/// </summary>
internal sealed class NumberConfigValue : ConfigValue
{
    /// <summary>
    /// Gets whether this value is nonzero.
    /// </summary>
    public override bool AsBool
    {
        get => ConfigValue.NumberToBool(this._amount);
        set => this.AsNumber = ConfigValue.BoolToNumber(value);
    }
    /// <summary>
    /// Gets the number value of this value. <see langword="null"/> is not valid for this value.
    /// </summary>
    public override double AsNumber
    {
        get => this._amount;
        set
        {
            this.AssertMutable("ConfigValue_Number.Num");

            // NaN never equals itself, so assigning NaN always calls Reset.
            if (this._amount == value)
                return;

            this._amount = value;
            this.Reset();
        }
    }
    /// <summary>
    /// Gets the number value of this value using a string representation. <see langword="null"/> is not valid for this value.
    /// </summary>
    public override string AsString
    {
        get => ConfigValue.NumberToString(this._amount);
        set => this.AsNumber = ConfigValue.StringToNumber(value);
    }
    public override ConfigType ValueType => ConfigType.Number;
    public override ConfigValue CopyFrom(ConfigValue that)
    {
        this.AsNumber = that.AsNumber;
        return base.CopyFrom(that);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        // The hexadecimal form cuts the number to a long, so any fraction is lost, and NaN and the
        // infinities are not written as words on this path.
        if (opts.IsTrue("Hexadecimal"))
            writer.Write("0x", false).Write(TextBuilder.FormatLong((long)this._amount, NumberStyle.Hexadecimal), false);
        else
            if (MathUtil.IsNaN(this._amount))
            writer.Write("nan", false);
        else
            if (MathUtil.IsPositiveInfinity(this._amount))
            writer.Write("+inf", false);
        else
            if (MathUtil.IsNegativeInfinity(this._amount))
            writer.Write("-inf", false);
        else
            writer.Write(TextBuilder.FormatDouble(this._amount, NumberStyle.Decimal), false);
    }
    /// <summary>
    /// The size uses the style with no formatting, so it can differ from the length WriteTo prints.
    /// </summary>
    protected override int ComputedSize => TextBuilder.FormatDouble(this._amount, NumberStyle.None).Length;
    /// <summary>
    /// NaN equals NaN here, unlike plain double comparison.
    /// </summary>
    protected override bool EqualsValue(ConfigValue that) => MathUtil.IsNaN(this._amount) && MathUtil.IsNaN(that.AsNumber) || that.AsNumber == this._amount;
    internal NumberConfigValue(double value)
    {
        this._amount = value;
    }
    private double _amount;
}
