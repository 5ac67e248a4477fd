/*
 * Sample count for multisampling, compared and ordered by count and printed in the form 8xMSAA.
 */
using System;

[TestHook, Flag, Inline]
internal struct Multisample : IEquatable<Multisample>, IComparable<Multisample>
{
    public readonly int count;

    public static IBinder<Multisample> Registry => MultisampleSchema.Instance.GetInstance();

    /// <summary>
    /// Counts are clamped to 1..64, so 0 becomes 1 and 128 becomes 64; default(Multisample) skips
    /// this and holds 0.
    /// </summary>
    public Multisample(int count) => this.count = MathUtil.Clamp(count, 1, 64);

    public int CompareTo(Multisample other) => ArrayUtil.Compare(count, other.count);

    public bool Equals(Multisample other) => count == other.count;

    public override string ToString() => TextBuilder.CreateParser("#xMSAA").Arg((long)count, NumberStyle.None);

    public static readonly Multisample Max = new Multisample(64);
    public static readonly Multisample Balanced = new Multisample(08);
    public static readonly Multisample Off = new Multisample(01);
}
