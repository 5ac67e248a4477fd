/// <summary>Represents a hermite curve</summary>
internal sealed class HermiteCurve : CurveBase
{
    /// <summary>The Hermite curve type</summary>
    public static readonly ReadContext Descriptor = new ComponentFormatOf<HermiteCurve>("Curve_Hermite", 150);

    /// <summary>
    /// Tangents are given per key, so the curve is tangent-continuous with the slopes specified
    /// explicitly.
    /// </summary>
    public override Kind Kind => Kind.Tangent;

    /// <summary>
    /// Evaluates the first component between key i and the next key, using their stored tangents.
    /// </summary>
    public override double Evaluate(double x)
    {
        if (this.pointCount == 0)
        {
            return MathUtil.NaN;
        }

        // A missing value array yields zero; tangent arrays are read only when a value array is
        // present.
        if (this.keyValues == null)
        {
            return 0;
        }

        // Out-of-range x is pinned to the end keys, and at the last key both ends of the segment
        // are the same key.
        var i = MathUtil.Clamp((int)x, 0, this.lastIndex);
        var j = MathUtil.Min(i + 1, this.lastIndex);
        // t is not clamped, so x beyond the last key extrapolates with that key's tangent.
        var t = x - i;

        return MathUtil.Hermite(this.keyValues[i], this.inTangents[i], this.keyValues[j], this.inTangents[j], t);
    }

    /// <summary>
    /// The second component pairs keyWeights with outTangents, so each component has its own
    /// tangent array.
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

        return new Point2(
        this.keyValues == null ? 0 : MathUtil.Hermite(this.keyValues[i], this.inTangents[i], this.keyValues[j], this.inTangents[j], t),
        this.keyWeights == null ? 0 : MathUtil.Hermite(this.keyWeights[i], this.outTangents[i], this.keyWeights[j], this.outTangents[j], t));
    }

    /// <summary>
    /// The third component uses inWeights as its tangents.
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

        return new Vector3(
        this.keyValues == null ? 0 : MathUtil.Hermite(this.keyValues[i], this.inTangents[i], this.keyValues[j], this.inTangents[j], t),
        this.keyWeights == null ? 0 : MathUtil.Hermite(this.keyWeights[i], this.outTangents[i], this.keyWeights[j], this.outTangents[j], t),
        this.keyBiases == null ? 0 :
        MathUtil.Hermite(this.keyBiases[i], this.inWeights[i], this.keyBiases[j], this.inWeights[j], t));
    }

    /// <summary>
    /// The fourth component uses outWeights as its tangents.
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

        return new DoubleVector4(
        this.keyValues == null ? 0 : MathUtil.Hermite(this.keyValues[i], this.inTangents[i], this.keyValues[j], this.inTangents[j], t),
        this.keyWeights == null ? 0 : MathUtil.Hermite(this.keyWeights[i], this.outTangents[i], this.keyWeights[j], this.outTangents[j], t),
        this.keyBiases == null ? 0 : MathUtil.Hermite(this.keyBiases[i], this.inWeights[i], this.keyBiases[j], this.inWeights[j], t),
        this.keyTerms == null ? 0 : MathUtil.Hermite(this.keyTerms[i], this.outWeights[i], this.keyTerms[j], this.outWeights[j], t));
    }

    /// <summary>
    /// Equality requires the same curve class as well as equal base data.
    /// </summary>
    public override bool Equals(IVectorLike other)
    {
        return other is HermiteCurve && base.Equals(other);
    }

    /// <summary>
    /// The true flag marks this class as one that stores explicit tangents.
    /// </summary>
    [Constructor]
    public HermiteCurve()
        : base(Descriptor, true)
    {
    }
}
