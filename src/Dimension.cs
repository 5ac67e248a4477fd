/*
 * Describes a named, hierarchical measurement dimension with a unit and three value intervals, and
 * forwards recorded values to a per-source statistic. Construction assigns a unique id under a
 * global lock and links the instance into a tree under Root, where children stay sorted by
 * qualified name. Equality and hashing use only that id. SetRange fills the intervals that
 * GetExponent later returns by orientation.
 */
using System;

[Singleton]
internal sealed class Dimension : IEquatable<Dimension>, IDirectoryProvider
{
    [Singleton]
    private static int nextId;

    public static readonly Dimension Root;

    /// <summary>
    /// Created on the first AddChild with room for 12; stays null for a dimension that never
    /// receives a child.
    /// </summary>
    private IIndexedList<Dimension> children;

    private readonly int level;

    private readonly string qualifiedName;

    [Expression]
    private Dimension parent;

    /// <summary>
    /// Three intervals indexed by the integer value of an Orientation2; see SetRange.
    /// </summary>
    private readonly Interval[] ranges;

    private readonly Unit unit;

    private readonly int id;

    private static readonly IReadOnlyList<Dimension> NoDimensions;

    public int Level
    {
        get
        {
            return level;
        }
    }

    public int Id
    {
        get
        {
            return id;
        }
    }

    public string QualifiedName
    {
        get
        {
            return qualifiedName;
        }
    }

    public Dimension Parent
    {
        get
        {
            return parent;
        }
    }

    public Unit Unit
    {
        get
        {
            return unit;
        }
    }

    static Dimension()
    {
        // Root has the unknown unit and no parent, so its constructor takes neither registration
        // branch and Root never adds itself as its own child.
        Root = new Dimension("Root", Unit.Unknown);
        NoDimensions = new EmptyList<Dimension>();
    }

    public Dimension(string name, Unit unit, int level = 0, Dimension parent = null)
    {
        // Example: name "Gain" under a parent named "Audio.Mix" gives "Audio.Mix.Gain"; without a
        // parent the name is used as is.
        qualifiedName = ((parent == null) ? name : TextBuilder.ConcatThree(parent.qualifiedName, ".", name));
        this.unit = unit;
        this.level = level;
        ranges = new Interval[3];
        for (var i = 0; i < ranges.Length; i++)
        {
            // Until SetRange is called, slot 0 covers everything and the other two slots are
            // empty.
            ranges[i] = ((i == 0) ? Interval.All : Interval.Empty);
        }

        ThreadLock.Enter();
        try
        {
            id = nextId++;
            if (parent != null)
            {
                parent.AddChild(this);
                // A parentless, unknown-unit parent is hung under Root once it gets a child; after
                // that its Parent is Root, so the check keeps it from being added again.
                if (parent.Unit.IsUnknown && parent.Parent == null && parent != Root)
                {
                    Root.AddChild(parent);
                }
            }
            else if (!unit.IsUnknown)
            {
                // A top-level dimension with a known unit goes straight under Root; one with the
                // unknown unit stays detached until it has a child.
                Root.AddChild(this);
            }
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    public bool Equals(Dimension other)
    {
        if (other == null)
        {
            return false;
        }

        if ((object)other == this)
        {
            return true;
        }

        // Distinct instances compare equal only if they carry the same id, which the constructor
        // never hands out twice.
        return id == other.id;
    }

    public override bool Equals(object other)
    {
        if (other == null)
        {
            return false;
        }

        if (other == this)
        {
            return true;
        }

        var dimension = other as Dimension;
        return dimension != null && dimension.id == id;
    }

    public override int GetHashCode()
    {
        return id;
    }

    public void Touch()
    {
    }

    public void Record(IAudioSource source, double value)
    {
        Record(source, value, unit);
    }

    public void Record(IAudioSource source, double value, Unit valueUnit)
    {
        // A null source makes the call a no-op.
        if (source != null)
        {
            var statistic = source.GetStatistic(this);
            statistic.AddValue(value, valueUnit);
        }
    }

    public Dimension SetRange(double low, double high)
    {
        // Example: SetRange(0, 10) stores [0, 10] in slot 0, [MinValue, 0] in slot 1 and [10,
        // MaxValue] in slot 2. With low above high the outer slots swap roles: SetRange(10, 0)
        // puts [0, MaxValue] in slot 1 and [MinValue, 10] in slot 2. Returns this so calls can
        // chain.
        ranges[0] = Interval.Between(low, high);
        if (low < high)
        {
            ranges[1] = Interval.Between(double.MinValue, low);
            ranges[2] = Interval.Between(high, double.MaxValue);
        }
        else
        {
            ranges[1] = Interval.Between(high, double.MaxValue);
            ranges[2] = Interval.Between(double.MinValue, low);
        }

        return this;
    }

    public Interval GetExponent(Orientation2 orientation)
    {
        // The orientation's integer value must be 0, 1 or 2, or the array index throws.
        return ranges[(int)orientation];
    }

    private void AddChild(Dimension child)
    {
        if (children == null)
        {
            children = new ArrayList<Dimension>(12);
        }

        children.Add(child);
        // Re-sorting after every insert keeps children ordered by qualified name at all times.
        ArrayUtil2<Dimension>.Sort(children, DimensionRegistry.CompareByName);
        child.parent = this;
    }
}
