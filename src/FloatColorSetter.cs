#region FloatColorSetter
/// <summary>
/// Sets colors from integer channel values scaled to the unit range.
/// </summary>
internal sealed class FloatColorSetter : ColorSetterBase
{
    #region Base overrides
    #region SetColorFromFloats

    /// <summary>
    /// Applies the color at the specified index.
    /// </summary>
    public override void SetColorFromFloats(int index)
    {
        float red, green, blue, alpha;

        if (intValues != null)
        {
            // intValues holds channelCount values per element, so element 2 with 3 channels starts
            // at offset 6.
            index *= channelCount;

            red = ToUnit(intValues[index++]);

            // Channels beyond channelCount become 0.
            green = channelCount > 1 ? ToUnit(intValues[index++]) : 0.0f;

            blue = channelCount > 2 ? ToUnit(intValues[index++]) : 0.0f;

            alpha = channelCount > 3 ? ToUnit(intValues[index]) : 0.0f;
        }
        else
        {
            red = ToUnit(source.GetValue(index, Channel.Red));

            green = channelCount > 1 ? ToUnit(source.GetValue(index, Channel.Green)) : 0.0f;

            blue = channelCount > 2 ? ToUnit(source.GetValue(index, Channel.Blue)) : 0.0f;

            alpha = channelCount > 3 ? ToUnit(source.GetValue(index, Channel.Alpha)) : 0.0f;
        }

        target.SetColor(red, green, blue, alpha);
    }
    #endregion // SetColorFromFloats
    #endregion // Base overrides

    #region Methods

    #region ToUnit

    /// <summary>
    /// Scales the specified value to the unit range.
    /// </summary>
    private float ToUnit(int value)
    {
        // Values are clamped to 0..maxValue first, so with maxValue 255, 300 maps to 1.0 and -5 to
        // 0.0.
        value = MathUtil.Clamp(value, 0, maxValue);

        return (float)((double)(value & valueMask) / (double)maxValue);
    }
    #endregion // ToUnit
    #endregion // Methods
}
#endregion // FloatColorSetter
