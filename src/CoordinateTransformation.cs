using System;

internal sealed class CoordinateTransformation : IHasOpenState, IVectorFactory
{
    private readonly ICopyable transform;
    private ICopyable inverseTransform;
    private int identityState;
    private readonly double scale;
    private readonly CoordinateSystem sourceCrs;
    private readonly IRangeValue sourceFrame;
    private readonly CoordinateSystem targetCrs;
    private readonly IRangeValue targetFrame;

    /// <summary>
    /// True when an odd number of source frame, target frame and transform are open; each one flips
    /// the result.
    /// </summary>
    public bool IsFlipped
    {
        get
        {
            bool fwd = sourceFrame.IsOpen;
            fwd ^= targetFrame.IsOpen;
            if (this.transform != null) fwd ^= transform.IsOpen;

            return fwd;
        }
    }

    bool IHasOpenState.IsOpen => IsFlipped;

    public bool IsIdentity
    {
        get
        {
            // Identity is computed lazily once and cached as 1 or -1; 0 means not yet known.
            if (identityState == 0) {
                identityState = transform == null && (ReferenceEquals(sourceFrame, targetFrame) || sourceCrs.Normalize().Equals(targetCrs.Normalize())) ? 1 : -1;
            }
            return identityState > 0;
        }
    }

    public IRangeValue SourceFrame { get { return sourceFrame; } }
    public CoordinateSystem TargetCrs { get { return targetCrs; } }

    [Factory]
    public static CoordinateTransformation Create(CoordinateSystem src, CoordinateSystem tgt)
    {
        // Returns null instead of an operation when either side is missing, both are the same
        // object, the registry lookup throws GeorefException, or the result is an identity.
        if (src == null || tgt == null || ReferenceEquals(src, tgt))
            return null;

        CoordinateTransformation res;

        try
        {
            res = new CoordinateTransformation(src: src, tgt: tgt,
                trans: null, fallbackIdentity: true);
        }
        catch (GeorefException)
        {
            return null;
        }

        return !res.IsIdentity ? res : null;
    }

    public CoordinateTransformation(CoordinateSystem src, CoordinateSystem tgt, ICopyable trans = null,
        bool fallbackIdentity = true)
    {
        this.transform = ResolveMath(src, tgt, trans, fallbackIdentity);
        this.sourceCrs = src;
        this.targetCrs = tgt;

        // Equal systems share one frame object, which Create and IsIdentity detect by reference.
        if (src.Equals(tgt))
        {
            this.sourceFrame = this.targetFrame = src.CreateTransform();
        }
        else
        {
            this.sourceFrame = src.CreateTransform();
            this.targetFrame = tgt.CreateTransform();
        }

        this.scale = this.ComputeScale();
    }

    // Resolve the transformation between two coordinate systems, looking it up in the registry
    // when none is given and a fallback is wanted.
    [HotPath]
    public static ICopyable ResolveMath(CoordinateSystem src, CoordinateSystem tgt,
        ICopyable trans = null, bool fallbackIdentity = true)
    {
        if (trans == null)
        {
            return fallbackIdentity ? TransformLookupExtensions.FindTransform(GeoRegistry.Current, src, tgt) : null;
        }

        return trans;
    }

    public CoordinateTransformation Inverse()
    {
        // The inverse transform is computed once and cached; the new operation gets both
        // directions, so inverting it again needs no recomputation.
        if (this.transform != null)
            if (this.inverseTransform == null)
                this.inverseTransform = this.transform.Inverse();

        return new CoordinateTransformation(this.inverseTransform, this.transform, this.targetCrs, this.targetFrame, this.sourceCrs, this.sourceFrame);
    }

    public Point2 Create(double x, double y)
    {
        Point2 point;

        if (this.transform == null)
        {
            if (!ReferenceEquals(this.sourceFrame, this.targetFrame))
            {
                point = this.sourceFrame.Extrapolate(x, y);

                // A point is dropped when the source frame yields an empty point or the target
                // frame's IsInRange check returns true.
                if (point.IsEmpty || this.targetFrame.IsInRange(point.Y, point.X))
                    return Point2.Empty;

                return this.targetFrame.Interpolate(point.Y, point.X);
            }

            return new Point2(x, y);
        }


        point = sourceFrame.Extrapolate(x, y);

        if (point.IsEmpty)
            return Point2.Empty;

        point = Converter.ToPoint2(transform.Transform(point.Y, point.X, 0));

        if (this.targetFrame.IsInRange(point.Y, point.X))
            return Point2.Empty;

        return this.targetFrame.Interpolate(point.Y, point.X);
    }

    [HotPath]
    public double Scale(double value)
    {
        return value * this.scale;
    }

    internal CoordinateTransformation(ICopyable transform, ICopyable inverse, CoordinateSystem source, IRangeValue sourceFrame,
        CoordinateSystem target, IRangeValue targetFrame)
    {
        this.transform = transform;
        this.inverseTransform = inverse;
        this.sourceCrs = source;
        this.sourceFrame = sourceFrame;
        this.targetCrs = target;
        this.targetFrame = targetFrame;

        this.scale = this.ComputeScale();
    }

    /// <summary>
    /// Ratio of source to target unit factors; e.g. degrees to metres via a geographic source
    /// multiplies by the source Scale. Two geographic systems use angular factors only.
    /// </summary>
    private double ComputeScale()
    {
        double b;

        if (this.sourceCrs.IsGeographic && this.targetCrs.IsGeographic)
        {
            b = this.sourceCrs.GeographicUnit.Factor / this.targetCrs.GeographicUnit.Factor;
        }
        else
        {
            b = this.sourceCrs.PrimaryUnit.Factor / this.targetCrs.PrimaryUnit.Factor;

            if (this.sourceCrs.IsGeographic)
                b *= this.sourceCrs.Scale;

            if (this.targetCrs.IsGeographic)
                b /= this.targetCrs.Scale;
        }

        return b;
    }
}
