internal sealed partial class ImplicitRasterizerFactory :  RasterSourceBase<ColorBuffer>
{
    /* member declarations */
    private readonly INumber ramp;
    private readonly DashPattern pattern;

    /* constructors */
    internal  ImplicitRasterizerFactory(INumber ramp, DashPattern pattern)
    {
        // Both arguments are stored as given; this constructor checks neither for null.
        this.ramp = ramp;
        this.pattern = pattern;
    }

}
