internal sealed partial class Integrator
{
    public double alpha, trend, lastSample;
    public long startTick;
    public Vector3 total;
    public long endTick;
    public Vector3 step;

    private readonly IMathModel model;

    private readonly VerticalRange range;





    /// <summary>
    /// total moves by step times the change in sample since the previous call, with lastSample
    /// starting at 0.
    /// </summary>
    public void Accumulate(double sample)
    {
        total = total.Add(step.Scale(sample - lastSample));
        lastSample = sample;
    }

    internal Integrator(IMathModel a, VerticalRange b) { total = Vector3.Zero; step = Vector3.Zero; model = a; range = b; }

    /// <summary>
    /// Leaves alpha 0 or 1 alone. Otherwise trend and lastSample are rescaled by omega/alpha, total
    /// moves to match, and alpha becomes omega.
    /// </summary>
    internal void Normalize()
    {
        if (alpha == 0d || alpha == 1d) { return; }

        double omega = MathUtil.SmoothStep(MathUtil.Clamp((alpha - 0.5) * 2d, 0d, 1d));

        trend = trend / alpha * omega; Accumulate(lastSample / alpha * omega); alpha = omega;
    }
}
