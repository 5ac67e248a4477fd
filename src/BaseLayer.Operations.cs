using System;

/// <summary>The canvas operations that wrap this layer in an operation layer and release it.</summary>
internal abstract partial class BaseLayer
{
    public ILayerCanvas Fill(Sample sample, int count)
    {
        return Wrap(new BorderHeightmap(this, sample, count));
    }

    public ILayerCanvas Clip([Borrowed] ILayerCanvas canvas, bool inverse = false)
    {
        return Wrap(new ClipHeightmap(this, canvas, inverse));
    }

    public ILayerCanvas Blend([Borrowed] ILayerCanvas canvas, ColorOperation mode = ColorOperation.SourceOver, ScalarOperation blend = ScalarOperation.Normal)
    {
        return Wrap(new CombineHeightmap(this, canvas, mode, blend));
    }

    public ILayerCanvas Invert([Borrowed] ILayerCanvas canvas)
    {
        return Wrap(new MergeHeightmap(this, canvas));
    }

    public ILinkedLayer Start()
    {
        LinkedHeightmap linked = new LinkedHeightmap(this);
        Dispose();
        return linked;
    }

    public ILayerCanvas Restrict(VerticalRange range, UnitOfMeasure unit = null, bool inclusive = false)
    {
        return Wrap(new RangeHeightmap(this, range, unit, inclusive));
    }

    public ILayerCanvas ApplyBit(INumber number)
    {
        return Wrap(new RampHeightmap(this, number));
    }

    /// <summary>The operation layer holds this one now, so the caller's hold is given up.</summary>
    private ILayerCanvas Wrap(ILayerCanvas operation)
    {
        Dispose();
        return operation;
    }
}
