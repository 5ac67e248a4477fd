/// <summary>
/// Immutable pair of float factors that caches denominator divided by numerator; Multiply scales
/// each part independently and returns a new value.
/// </summary>
[Tag]
[Flag]
[Inline]
internal readonly struct AspectRatio {
    public readonly float Numerator;
    public readonly float Denominator;
    /// <summary>
    /// Denominator over numerator, in double: (2, 1) gives 0.5, and a zero numerator gives infinity
    /// or NaN instead of throwing.
    /// </summary>
    internal readonly double Ratio;

    public AspectRatio(float numerator, float denominator) {
        Numerator = numerator;
        Denominator = denominator;
        Ratio = (double) denominator / numerator;
    }

    public AspectRatio Multiply(float numeratorFactor, float denominatorFactor) =>
        new AspectRatio(Numerator * numeratorFactor, Denominator * denominatorFactor);

    public override string ToString() =>
        TextBuilder.CreateEncoder("(# / #)")
                   .Append(Numerator, NumberStyle.Default)
                   .AppendLast(Denominator, NumberStyle.Default);

    public static readonly AspectRatio
        Identity = new AspectRatio(1.0f, 1.0f);
}
