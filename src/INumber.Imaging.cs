/// <summary>The names under which colour ramp users tint, rescale and write a ramp.</summary>
internal partial interface INumber
{
    INumber Tint(long tint) => WithOffset(tint);

    INumber Modulate(long tint) => WithOffset(tint);

    INumber Transform(double offset, double scale = 1d) => Scale(offset, scale);

    ConfigValue ToConfigValue() => ToConfig();
}
