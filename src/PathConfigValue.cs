using System;

/// <summary>
/// A config value that represents a single global or library-relative path.
/// </summary>
internal sealed class PathConfigValue : ConfigValue
{
    /// <summary>
    /// Gets whether this value is <see langword="null"/>.
    /// </summary>
    public override bool IsNull => this._value == null;
    /// <summary>
    /// Gets the <see cref="FilePath"/> value of this value. <see langword="null"/> is a valid value for this.
    /// </summary>
    public override FilePath AsPath
    {
        get => this._value;
        set
        {
            this.AssertMutable("ConfigValue_Path.Path");

            if (EqualityHelper<FilePath>.AreEqual(this._value, value))
                return;

            this._value = value;
            this.Reset();
        }
    }
    /// <summary>
    /// Gets the string representation of this value. <see langword="null"/> is a valid value for this.
    /// </summary>
    public override string AsString
    {
        get => ConfigValue.PathToString(this._value);
        set => this.AsPath = ConfigValue.StringToPath(value);
    }
    public override ConfigType ValueType => ConfigType.Path;
    public override ConfigValue CopyFrom(ConfigValue that)
    {
        if (that.IsNull)
            this.AsPath = null;
        else
            this.AsPath = that.AsPath;

        return base.CopyFrom(that);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        if (this._value == null)
            writer.Write("null", false);
        else
            writer.Write(TextBuilder.ConcatThree("<", this._value.ToString(), ">"), false);
    }
    /// <summary>
    /// 4 is the length of "null"; otherwise the path length plus the two angle brackets.
    /// </summary>
    protected override int ComputedSize => this._value == null ? 4 : this._value.Length + 2;
    protected override bool EqualsValue(ConfigValue that) => EqualityHelper<FilePath>.AreEqual(this._value, that.AsPath);
    public PathConfigValue()
    {
    }
    private FilePath _value;
}
