/// <summary>Represents a uniform-b spline curve</summary>
internal sealed class UniformBSplineCurve : CurveBase
{
    /// <summary>The Uniform B curve type</summary>
    public static readonly ReadContext Descriptor = new ComponentFormatOf<UniformBSplineCurve>("Curve_UniformB", 126);

    /// <summary>
    /// Uniform B-splines are curvature-continuous, but the curve generally does not pass through
    /// its keys.
    /// </summary>
    public override Kind Kind => Kind.Curvature;

    /// <summary>
    /// Blends four neighbouring keys around segment i with the uniform cubic B-spline basis.
    /// </summary>
    public override double Evaluate(double x)
    {
        if (this.pointCount == 0)
        {
            return MathUtil.NaN;
        }

        // A missing value array evaluates to zero, while an empty curve evaluates to NaN.
        if (this.keyValues == null)
        {
            return 0;
        }

        // Edge keys are repeated for out-of-range neighbours, which pulls the curve toward the end
        // keys.
        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);

        var iM1 = MathUtil.Max(i - 1, 0);
        var iP1 = MathUtil.Min(i + 1, this.lastIndex);
        var iP2 = MathUtil.Min(i + 2, this.lastIndex);

        // t is not clamped, so x past the last key extrapolates the last segment's basis.
        var t = x - i;

        return MathUtil.BSpline(this.keyValues[iM1], this.keyValues[i], this.keyValues[iP1], this.keyValues[iP2], t);
    }

    /// <summary>
    /// Same four-key blend over the first two components.
    /// </summary>
    public override Point2 EvaluateSegment(double x)
    {
        if (this.pointCount == 0)
        {
            return Point2.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var iM1 = MathUtil.Max(i - 1, 0);
        var iP1 = MathUtil.Min(i + 1, this.lastIndex);
        var iP2 = MathUtil.Min(i + 2, this.lastIndex);
        var t = x - i;

        return new Point2(
        this.keyValues == null
        ? 0
        : MathUtil.BSpline(
        this.keyValues[iM1],
        this.keyValues[i],
        this.keyValues[iP1],
        this.keyValues[iP2],
        t),
        this.keyWeights == null
        ? 0
        :
        MathUtil.BSpline(
        this.keyWeights[iM1],
        this.keyWeights[i],
        this.keyWeights[iP1],
        this.keyWeights[iP2],
        t));
    }

    /// <summary>
    /// Same four-key blend over the first three components.
    /// </summary>
    public override Vector3 SampleBasis(double x)
    {
        if (this.pointCount == 0)
        {
            return Vector3.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var iM1 = MathUtil.Max(i - 1, 0);
        var iP1 = MathUtil.Min(i + 1, this.lastIndex);
        var iP2 = MathUtil.Min(i + 2, this.lastIndex);
        var t = x - i;

        return new Vector3(
        this.keyValues == null
        ? 0
        : MathUtil.BSpline(
        this.keyValues[iM1],
        this.keyValues[i],
        this.keyValues[iP1],
        this.keyValues[iP2],
        t),
        this.keyWeights == null
        ? 0
        :
        MathUtil.BSpline(
        this.keyWeights[iM1],
        this.keyWeights[i],
        this.keyWeights[iP1],
        this.keyWeights[iP2],
        t),
        this.keyBiases == null
        ? 0
        :
        MathUtil.BSpline(
        this.keyBiases[iM1],
        this.keyBiases[i],
        this.keyBiases[iP1],
        this.keyBiases[iP2],
        t));
    }

    /// <summary>
    /// Same four-key blend over all four components.
    /// </summary>
    public override DoubleVector4 EvaluateTangent(double x)
    {
        if (this.pointCount == 0)
        {
            return DoubleVector4.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var iM1 = MathUtil.Max(i - 1, 0);
        var iP1 = MathUtil.Min(i + 1, this.lastIndex);
        var iP2 = MathUtil.Min(i + 2, this.lastIndex);
        var t = x - i;

        return new DoubleVector4(
        this.keyValues == null
        ? 0
        : MathUtil.BSpline(
        this.keyValues[iM1],
        this.keyValues[i],
        this.keyValues[iP1],
        this.keyValues[iP2],
        t),
        this.keyWeights == null
        ? 0
        :
        MathUtil.BSpline(
        this.keyWeights[iM1],
        this.keyWeights[i],
        this.keyWeights[iP1],
        this.keyWeights[iP2],
        t),
        this.keyBiases == null
        ? 0
        :
        MathUtil.BSpline(
        this.keyBiases[iM1],
        this.keyBiases[i],
        this.keyBiases[iP1],
        this.keyBiases[iP2],
        t),
        this.keyTerms == null
        ? 0
        :
        MathUtil.BSpline(
        this.keyTerms[iM1],
        this.keyTerms[i],
        this.keyTerms[iP1],
        this.keyTerms[iP2],
        t));
    }

    /// <summary>
    /// Equality requires the same curve class as well as equal base data.
    /// </summary>
    public override bool Equals(IVectorLike other)
    {
        return other is UniformBSplineCurve && base.Equals(other);
    }

    [Constructor]
    public UniformBSplineCurve()
        : base(Descriptor, false)
    {
    }
}
