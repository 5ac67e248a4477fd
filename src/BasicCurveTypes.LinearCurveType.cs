/// <summary>Represents a Linear curve</summary>
internal sealed class LinearCurve : CurveBase
{
    /// <summary>The Linear curve type</summary>
    public static readonly ReadContext Descriptor = new ComponentFormatOf<LinearCurve>("Curve_Linear", 125);

    /// <summary>
    /// Straight segments between keys give only position continuity.
    /// </summary>
    public override Kind Kind => Kind.Position;

    /// <summary>
    /// Interpolates linearly between key i and the next key.
    /// </summary>
    public override double Evaluate(double x)
    {
        // An empty curve evaluates to NaN; a missing component evaluates to zero.
        if (this.pointCount == 0)
        {
            return MathUtil.NaN;
        }

        if (this.keyValues == null)
        {
            return 0;
        }

        // Values before the first key take the first key's value; beyond the last key i and j
        // coincide.
        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        int j = MathUtil.Min(i + 1, this.lastIndex);
        // t is not clamped, so with keys 2 and 6, x = 0.25 gives 0.75 * 2 + 0.25 * 6 = 3.
        double t = x - i;
        // u is the weight of the left key; u and t always sum to 1.
        double u = 1.0 - t;

        return u * this.keyValues[i] + t * this.keyValues[j];
    }

    /// <summary>
    /// Same interpolation over the first two components.
    /// </summary>
    public override Point2 EvaluateSegment(double x)
    {
        if (this.pointCount == 0)
        {
            return Point2.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var t = x - i;
        var u = 1.0 - t;

        return new Point2(
        this.keyValues == null ? 0 : u * this.keyValues[i] + t * this.keyValues[j],
        this.keyWeights == null ? 0 : u * this.keyWeights[i] + t * this.keyWeights[j]);
    }

    /// <summary>
    /// Same interpolation over the first three components.
    /// </summary>
    public override Vector3 SampleBasis(double x)
    {
        if (this.pointCount == 0)
        {
            return Vector3.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var t = x - i;
        var u = 1.0 - t;

        return new Vector3(
        this.keyValues == null ? 0 : u * this.keyValues[i] + t * this.keyValues[j],
        this.keyWeights == null ? 0 : u * this.keyWeights[i] + t * this.keyWeights[j],
        this.keyBiases == null ? 0 : u * this.keyBiases[i] + t * this.keyBiases[j]);
    }

    /// <summary>
    /// Same interpolation over all four components.
    /// </summary>
    public override DoubleVector4 EvaluateTangent(double x)
    {
        if (this.pointCount == 0)
        {
            return DoubleVector4.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var t = x - i;
        var u = 1.0 - t;

        return new DoubleVector4(
        this.keyValues == null ? 0 : u * this.keyValues[i] + t * this.keyValues[j],
        this.keyWeights == null ? 0 : u * this.keyWeights[i] + t * this.keyWeights[j],
        this.keyBiases == null ? 0 : u * this.keyBiases[i] + t * this.keyBiases[j],
        this.keyTerms == null ? 0 : u * this.keyTerms[i] + t * this.keyTerms[j]);
    }

    /// <summary>
    /// Equality requires the same curve class as well as equal base data.
    /// </summary>
    public override bool Equals(IVectorLike other)
    {
        return other is LinearCurve && base.Equals(other);
    }

    [Constructor]
    public LinearCurve()
        : base(Descriptor, false)
    {
    }
}
