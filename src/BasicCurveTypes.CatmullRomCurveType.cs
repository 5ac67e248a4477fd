/// <summary>Represents a Catmull-Rom spline curve</summary>
internal sealed class CatmullRomCurve : CurveBase
{
    /// <summary>The Catmull-Rom curve type</summary>
    public static readonly ReadContext Descriptor = new ComponentFormatOf<CatmullRomCurve>("Curve_CatmullRom", 124);

    /// <summary>
    /// Each point gets a tangent derived from its neighbours, so the curve keeps tangent continuity
    /// through every key.
    /// </summary>
    public override Kind Kind => Kind.Tangent;

    /// <summary>
    /// Evaluates the first component at curve parameter x, where the integer part picks the segment
    /// and the fraction is the position within it.
    /// </summary>
    public override double Evaluate(double x)
    {
        // An empty curve has no value at all, which is told apart from a curve that simply lacks
        // this component.
        if (this.pointCount == 0)
        {
            return MathUtil.NaN;
        }

        // A missing component array reads as zero rather than failing.
        if (this.keyValues == null)
        {
            return 0;
        }

        int z;

        // Out-of-range x is pinned to the first or last key, so x = -3 uses segment 0.
        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        // At the ends the outer neighbours repeat the edge key; with 5 points and x = 0.5 the
        // indices are 0, 0, 1, 2.
        z = MathUtil.Max(i - 1, 0);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var k = MathUtil.Min(i + 2, this.lastIndex);
        // t is not clamped, so x = 7.5 with 5 points gives i = 4 and t = 3.5, which extrapolates
        // past the last key.
        var t = x - i;

        return MathUtil.CatmullRom(this.keyValues[z], this.keyValues[i], this.keyValues[j], this.keyValues[k], t);
    }

    /// <summary>
    /// Same segment lookup as Evaluate, applied to the first two components.
    /// </summary>
    public override Point2 EvaluateSegment(double x)
    {
        // An empty curve yields the maximum marker value instead of NaN.
        if (this.pointCount == 0)
        {
            return Point2.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var z = MathUtil.Max(i - 1, 0);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var k = MathUtil.Min(i + 2, this.lastIndex);
        var t = x - i;

        return new Point2(
        this.keyValues == null ? 0 : MathUtil.CatmullRom(this.keyValues[z], this.keyValues[i], this.keyValues[j], this.keyValues[k], t),
        this.keyWeights == null ? 0 : MathUtil.CatmullRom(this.keyWeights[z], this.keyWeights[i], this.keyWeights[j], this.keyWeights[k], t));
    }

    /// <summary>
    /// Same lookup over the first three components; each missing array contributes zero.
    /// </summary>
    public override Vector3 SampleBasis(double x)
    {
        if (this.pointCount == 0)
        {
            return Vector3.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var z = MathUtil.Max(i - 1, 0);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var k = MathUtil.Min(i + 2, this.lastIndex);
        var t = x - i;

        return new Vector3(
        this.keyValues == null ? 0 : MathUtil.CatmullRom(this.keyValues[z], this.keyValues[i], this.keyValues[j], this.keyValues[k], t),
        this.keyWeights == null ? 0 : MathUtil.CatmullRom(this.keyWeights[z], this.keyWeights[i], this.keyWeights[j], this.keyWeights[k], t),
        this.keyBiases == null ? 0 : MathUtil.CatmullRom(this.keyBiases[z], this.keyBiases[i], this.keyBiases[j], this.keyBiases[k], t));
    }

    /// <summary>
    /// Same lookup over all four components.
    /// </summary>
    public override DoubleVector4 EvaluateTangent(double x)
    {
        if (this.pointCount == 0)
        {
            return DoubleVector4.Maximum;
        }

        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var z = MathUtil.Max(i - 1, 0);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        var k = MathUtil.Min(i + 2, this.lastIndex);
        var t = x - i;

        return new DoubleVector4(
        this.keyValues == null ? 0 : MathUtil.CatmullRom(this.keyValues[z], this.keyValues[i], this.keyValues[j], this.keyValues[k], t),
        this.keyWeights == null ? 0 : MathUtil.CatmullRom(this.keyWeights[z], this.keyWeights[i], this.keyWeights[j], this.keyWeights[k], t),
        this.keyBiases == null ? 0 : MathUtil.CatmullRom(this.keyBiases[z], this.keyBiases[i], this.keyBiases[j], this.keyBiases[k], t),
        this.keyTerms == null ? 0 : MathUtil.CatmullRom(this.keyTerms[z], this.keyTerms[i], this.keyTerms[j], this.keyTerms[k], t));
    }

    /// <summary>
    /// Equality requires the same curve class, so a linear and a Catmull-Rom curve with identical
    /// keys differ.
    /// </summary>
    public override bool Equals(IVectorLike other)
    {
        return other is CatmullRomCurve && base.Equals(other);
    }

    [Constructor]
    public CatmullRomCurve()
        : base(Descriptor, false)
    {
    }
}
