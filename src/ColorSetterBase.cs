/// <summary>
/// Base of the colour setters: each passes the colour of one element (a pixel or a vertex), read from
/// its kind of data, to the target; a subclass overrides the one SetColorFrom* method of its data.
/// The fields are set by whoever makes the setter.
/// </summary>
internal abstract class ColorSetterBase
{
    /// <summary>Receives the colours.</summary>
    internal ColorTarget target;

    /// <summary>The image row read when intValues is null.</summary>
    internal AudioChunk source;

    /// <summary>channelCount values per element, or null.</summary>
    internal int[] intValues;

    /// <summary>One packed material value per element.</summary>
    internal long[] longValues;

    /// <summary>The channels each element has (1 to 4).</summary>
    internal int channelCount = 4;

    /// <summary>The int value that maps to 1.0.</summary>
    internal int maxValue = AudioChunk.MaxChannel;

    /// <summary>The bits of an int value that hold it.</summary>
    internal int valueMask = -1;

    /// <summary>The material identifier each colour channel shows the weight of.</summary>
    internal ChannelLayout layout;

    /// <summary>Applies the color at the specified index, from int or image channel values.</summary>
    public virtual void SetColorFromFloats(int index)
    {
    }

    /// <summary>Applies the color at the specified index, from material weights chosen by layout.</summary>
    public virtual void SetColorFromPacked(int index)
    {
    }

    /// <summary>Applies the color at the specified index, from material identifiers.</summary>
    public virtual void SetColorFromLongBits(int index)
    {
    }

    /// <summary>Applies the color at the specified index, from material weights by position.</summary>
    public virtual void SetColorFromHalfBits(int index)
    {
    }
}
