#region HalfColorSetter
/// <summary>
/// Sets colors from the bytes of long values.
/// </summary>
internal sealed class HalfColorSetter : ColorSetterBase
{
    #region Base overrides
    #region SetColorFromHalfBits
    /// <summary>
    /// Applies the color at the specified index.
    /// </summary>
    public override void SetColorFromHalfBits(int index)
    {
        var packed = longValues[index];

        // Bytes 0 to 3 of the packed value supply the four channels in order.
        var red = MaterialMath.GetByte(packed, 0);

        var green = MaterialMath.GetByte(packed, 1);

        var blue = MaterialMath.GetByte(packed, 2);

        var alpha = MaterialMath.GetByte(packed, 3);

        target.SetColor(red, green, blue, alpha);
    }
    #endregion // SetColorFromHalfBits
    #endregion // Base overrides
}
#endregion // HalfColorSetter
