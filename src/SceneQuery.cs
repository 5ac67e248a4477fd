using System.Collections.Generic;

/// <summary>
/// A query over the values a listener reports for a session and node. The filters narrow the
/// value kinds, the layer mask and the distance range; Execute runs the listener and returns the
/// accepted values, nearest first.
/// </summary>
internal sealed class SceneQuery : IQueryBuilder
{
    /// <summary>Collects the values that pass the query's filters.</summary>
    private sealed class Matcher : IValueMatcher
    {
        private readonly SceneQuery query;

        public readonly List<INamedValue> Values = new List<INamedValue>();

        public Matcher(SceneQuery owner)
        {
            query = owner;
        }

        public Interval Range
        {
            get
            {
                return query.range;
            }
        }

        public void Add(INamedValue value)
        {
            if (!Accepts(value.Flags) || !Accepts(value.Range))
            {
                return;
            }

            if (query.distinct && Values.Contains(value))
            {
                return;
            }

            Values.Add(value);
        }

        public bool Accepts(long mask)
        {
            return (mask & query.mask) != 0L;
        }

        public bool Accepts(Interval interval)
        {
            return query.range.Overlaps(interval);
        }

        /// <summary>A kind passes unless excluded, and when kinds are asked for, only if asked for.</summary>
        public bool Accepts(ValueFlags kind)
        {
            return (kind & query.excluded) == 0 && (query.included == ValueFlags.None || (kind & query.included) != 0);
        }
    }

    private readonly IDocumentSession session;

    private readonly ISceneGraphNode node;

    private readonly IChangeListener listener;

    private ValueFlags included;

    private ValueFlags excluded;

    private Interval range = Interval.Unbounded;

    /// <summary>The layer mask; -1 accepts every layer.</summary>
    private long mask = -1L;

    private bool distinct;

    internal SceneQuery(IDocumentSession session, ISceneGraphNode node, IChangeListener listener)
    {
        this.session = session;
        this.node = node;
        this.listener = listener;
    }

    /// <summary>Drops the kind filters, so values of any kind pass.</summary>
    public IQueryBuilder Any()
    {
        included = ValueFlags.None;
        excluded = ValueFlags.None;
        return this;
    }

    public IQueryBuilder WithFlags(ValueFlags flags)
    {
        included |= flags;
        excluded &= ~flags;
        return this;
    }

    public IQueryBuilder WithoutFlags(ValueFlags flags)
    {
        excluded |= flags;
        included &= ~flags;
        return this;
    }

    public IQueryBuilder InInterval(Interval interval)
    {
        range = interval;
        return this;
    }

    /// <summary>Sets the layer mask the values must overlap.</summary>
    public IQueryBuilder AtTime(long stamp)
    {
        mask = stamp;
        return this;
    }

    /// <summary>Keeps each value once.</summary>
    public IQueryBuilder Distinct()
    {
        distinct = true;
        return this;
    }

    public IReadOnlyList<INamedValue> Execute()
    {
        Matcher matcher = new Matcher(this);
        listener.OnChanged(session, node, matcher);
        matcher.Values.Sort((a, b) => a.Range.Min.CompareTo(b.Range.Min));
        ArrayList<INamedValue> result = new ArrayList<INamedValue>(matcher.Values.Count);
        foreach (INamedValue value in matcher.Values)
        {
            result.Add(value);
        }

        return result;
    }
}
