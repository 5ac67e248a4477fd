using System;

/// <summary>
/// A config value that represents a string of text.
/// </summary>
internal sealed class StringConfigValue : ConfigValue
{
    /// <summary>
    /// Gets whether this value is nonzero.
    /// </summary>
    public override bool AsBool
    {
        get => ConfigValue.StringToBool(this._value);
        set => this.AsString = ConfigValue.BoolToString(value);
    }
    /// <summary>
    /// Gets whether this value is <see langword="null"/>.
    /// </summary>
    public override bool IsNull => this._value == null;
    /// <summary>
    /// Gets the floating point numeric value of this value.
    /// </summary>
    public override double AsNumber
    {
        get => ConfigValue.StringToNumber(this._value);
        set => this.AsString = ConfigValue.NumberToString(value);
    }
    /// <summary>
    /// Gets a <see cref="FilePath"/> value representing this value.
    /// </summary>
    public override FilePath AsPath
    {
        get => ConfigValue.StringToPath(this._value);
        set => this.AsString = ConfigValue.PathToString(value);
    }
    /// <summary>
    /// Gets or sets the string representation of this value, which can be <see langword="null"/>. <see langword="null"/> is a valid value for this.
    /// </summary>
    public override string AsString
    {
        get => this._value;
        set
        {
            this.AssertMutable("ConfigValue_String.Str");

            if (StringUtil.AreEqual(this._value, value))
                return;

            this._value = value;
            this.Reset();
        }
    }
    public override ConfigType ValueType => ConfigType.String;
    public override ConfigValue CopyFrom(ConfigValue that)
    {
        this.AssertMutable("ConfigValue_String.Set");

        if (that.IsNull)
            this.AsString = null;
        else
            this.AsString = that.AsString;

        return base.CopyFrom(that);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        string text = this._value;

        if (text == null)
            writer.Write("null", false);
        else
        {
            // Carriage returns and line feeds are written as escapes so the text stays on one
            // line.
            text = StringUtil.Replace(text, "\r", "\\r", 0);
            text = StringUtil.Replace(text, "\n", "\\n", 0);

            // Prefers single quotes, then double. When both kinds occur, it doubles whichever
            // quote gives the shorter text, and a tie goes to double quotes.
            if (!text.Contains("'"))
                writer.Write(TextBuilder.ConcatThree("'", text, "'"), false);
            else
                if (!text.Contains("\""))
                writer.Write(TextBuilder.ConcatThree("\"", text, "\""), false);
            else
            {
                string strq1 = StringUtil.Replace(text, "\"", "\"\"", 0);
                string strq2 = StringUtil.Replace(text, "'", "''", 0);

                if (strq1.Length <= strq2.Length)
                    writer.Write(TextBuilder.ConcatThree("\"", strq1, "\""), false);
                else
                    writer.Write(TextBuilder.ConcatThree("'", strq2, "'"), false);
            }
        }
    }
    /// <summary>
    /// The size counts the raw text plus two quotes and ignores escapes and doubled quotes.
    /// </summary>
    protected override int ComputedSize => this._value == null ? 4 : this._value.Length + 2;
    /// <summary>
    /// Null and the empty string compare as equal.
    /// </summary>
    protected override bool EqualsValue(ConfigValue that) => StringUtil.CoalesceNull(this._value, "") == StringUtil.CoalesceNull(that.AsString, "");
    public StringConfigValue()
    {
    }
    private string _value;
}
