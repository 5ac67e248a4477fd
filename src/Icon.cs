using System;

/// <summary>One icon of an <see cref="IconSet"/>; as a key, it creates the icon's drawable.</summary>
internal sealed class Icon : IComparableKey, IEquatable<IComparableKey>
{
    private readonly IconSet set;
    private readonly string name;
    private readonly Rect source;
    private readonly Size2 offset;

    internal Icon(IconSet set, string name, Rect source, Size2 offset)
    {
        this.set = set;
        this.name = name;
        this.source = source;
        this.offset = offset;
    }

    public string Name => name;

    /// <summary>The part of the atlas the icon is cut from.</summary>
    public Rect Source => source;

    /// <summary>Where the part sits in the set's cell.</summary>
    public Size2 Offset => offset;

    public IGridCell Create(RenderContext context)
    {
        return set.Render(this);
    }

    public bool Equals(IComparableKey other)
    {
        return object.ReferenceEquals(other, this);
    }

    /// <summary>Reaching the icon sets up the table that holds it; nothing else is needed.</summary>
    public void Touch()
    {
    }

    public override string ToString()
    {
        return name;
    }
}
