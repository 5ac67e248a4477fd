/*
 * Abstract base for every ramp kind: subclasses supply Domain, Equals, ColorAt and IndexAt. Tint
 * and Transform by default wrap the ramp in a modulating or transforming ramp, and return it
 * unchanged for the identity arguments (tint -1, or offset 0 with scale 1).
 */
using System;

/// <summary>
/// Representation of a colormap.
/// </summary>
internal abstract partial class ColorRampBase
    : SerializableBase,
        INumber,
        ISerializable,
        IFactory,
        IEquatable<INumber> {
    #region ZSource
    #region Visitable
    public virtual ConfigValue ToConfigValue() => ToConfig();

    public abstract Interval Domain {
        get;
    }
    #endregion
    #region Testable
    public abstract bool Equals(INumber other);
    #endregion
    #region Visitable
    public abstract long ColorAt(double v);

    public abstract double IndexAt(double v);

    public virtual INumber Tint(long tint) {
        if (tint == -1L) {
            return this;
        }

        return new ColorRampModulate(this, tint);
    }

    /// <summary>
    /// The wrapper's constructor takes scale before offset.
    /// </summary>
    public virtual INumber Transform(
        double offset, double scale = 1d) {
        if (offset == 0d && scale == 1d) {
            return this;
        }

        return new ColorRampTransform(this, scale, offset);
    }
    #endregion
    #endregion

    #region ZInit
    protected ColorRampBase(ReadContext kind)
        : base(kind) {
    }
    #endregion
}
