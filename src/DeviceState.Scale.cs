using System;

internal sealed partial class DeviceState
{
    private Vector32 scale;

    /// <summary>The zoom scale of scaled lines (zero when lines are not scaled); a change marks the block for upload.</summary>
    public Vector32 Scale
    {
        get { return scale; }
        set
        {
            if (!scale.Equals(value))
            {
                scale = value;
                SetFlag(1L);
            }
        }
    }

    /// <summary>
    /// The size in clip space of zoom pixels of a width by height viewport (2 * zoom / width and
    /// 2 * zoom / height), with the zoom itself as Z.
    /// </summary>
    public static Vector32 ComputeZoomScale(float zoom, int width, int height)
    {
        return new Vector32(2f * zoom / Math.Max(1, width), 2f * zoom / Math.Max(1, height), zoom);
    }
}
