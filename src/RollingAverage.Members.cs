internal sealed partial class RollingAverage
{
    /// <summary>Adds a sample and returns the new average.</summary>
    public double Average(double value)
    {
        Add(value);
        return Average();
    }
}
