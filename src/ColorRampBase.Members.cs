/// <summary>
/// The other names of a ramp's members: ramps override either ToConfigValue or ToConfig, and
/// either Tint or Modulate; each defaults to the other.
/// </summary>
internal abstract partial class ColorRampBase
{
    public virtual ConfigValue ToConfig() => ToConfigValue();

    public virtual INumber Modulate(long tint) => Tint(tint);

    Interval INumber.Unit => Domain;

    INumber INumber.WithOffset(long offset) => Modulate(offset);

    INumber INumber.Scale(double factor, double weight) => Transform(factor, weight);
}
