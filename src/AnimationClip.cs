/*
 * Holds the settings PaddedVisual reads to size and draw a bordered frame. StartTime is the fill
 * value, Duration the stroke value, Index is passed to DrawBorder, Count2 is the border size, and
 * Offset and Origin are the margins. The constructor starts with a count of one and zero margins,
 * and HasFrames decides whether the border counts at all.
 */
using System;

internal sealed class AnimationClip : StampedBase
{
    public bool HasFrames
    {
        get
        {
            // A count of one is not enough on its own: the start value must also not be
            // transparent per PackedColor.
            return this.count > 0 && (this.count > 1 || !PackedColor.IsTransparent(this.startTime));
        }
    }

    public AnimationClip()
    {
        this.origin = Margin.Zero;
        this.offset = Margin.Zero;
        this.count = 1;
    }

    private long startTime;
    private int index;
    private int count;
    private long duration;
    private Margin origin;
    private Margin offset;

    public long StartTime
    {
        get
        {
            return this.startTime;
        }
    }

    public int Index
    {
        get
        {
            return this.index;
        }
    }

    public int Count2
    {
        get
        {
            return this.count;
        }
    }

    public long Duration
    {
        get
        {
            return this.duration;
        }
    }

    public Margin Origin
    {
        get
        {
            return this.origin;
        }
    }

    public Margin Offset
    {
        get
        {
            return this.offset;
        }
    }
}
