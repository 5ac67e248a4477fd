#region PackedColorSetter
/// <summary>
/// Sets colors from packed channel values.
/// </summary>
internal sealed class PackedColorSetter : ColorSetterBase
{
    #region Base overrides
    #region SetColorFromPacked
    /// <summary>
    /// Applies the color at the specified index.
    /// </summary>
    public override void SetColorFromPacked(int index)
    {
        var packed = longValues[index];

        // Each channel is looked up through its own layout entry, so the packed order can differ
        // from red, green, blue, alpha.
        var red = MaterialMath.FindChannelIndex(packed, layout.Red);

        var green = MaterialMath.FindChannelIndex(packed, layout.Green);

        var blue = MaterialMath.FindChannelIndex(packed, layout.Blue);

        var alpha = MaterialMath.FindChannelIndex(packed, layout.Alpha);

        target.SetColor(red, green, blue, alpha);
    }
    #endregion // SetColorFromPacked
    #endregion // Base overrides
}
#endregion // PackedColorSetter

#region LongColorSetter
/// <summary>
/// Sets colors from the channels of long values.
/// </summary>
internal sealed class LongColorSetter : ColorSetterBase
{
    #region Base overrides
    #region SetColorFromLongBits
    /// <summary>
    /// Applies the color at the specified index.
    /// </summary>
    public override void SetColorFromLongBits(int index)
    {
        var packed = longValues[index];

        // Channels are taken by fixed positions 0 to 3 in red, green, blue, alpha order.
        var red = MaterialMath.GetChannel(packed, 0);

        var green = MaterialMath.GetChannel(packed, 1);

        var blue = MaterialMath.GetChannel(packed, 2);

        var alpha = MaterialMath.GetChannel(packed, 3);

        target.SetColor(red, green, blue, alpha);
    }
    #endregion // SetColorFromLongBits
    #endregion // Base overrides
}
#endregion // LongColorSetter
