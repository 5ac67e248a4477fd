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
        var s = MaterialMath.FindChannelIndex(packed, layout.Red);

        var x = MaterialMath.FindChannelIndex(packed, layout.Green);

        var y = MaterialMath.FindChannelIndex(packed, layout.Blue);

        var w = MaterialMath.FindChannelIndex(packed, layout.Alpha);

        target.SetColor(s, x, y, w);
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
        var s = MaterialMath.GetChannel(packed, 0);

        var x = MaterialMath.GetChannel(packed, 1);

        var y = MaterialMath.GetChannel(packed, 2);

        var w = MaterialMath.GetChannel(packed, 3);

        target.SetColor(s, x, y, w);
    }
    #endregion // SetColorFromLongBits
    #endregion // Base overrides
}
#endregion // LongColorSetter
