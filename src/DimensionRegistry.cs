/*
 * Tracks one DimensionCounter per Dimension, created on first request, and hands the same object
 * out as a writer for recorded values and as a reader for results. counterIndex maps a dimension's
 * Id to its position in counters, and dimensions receives each new dimension as its counter is
 * created. Adding a dimension marks two derived views stale, the name-sorted dimension list and
 * the per-unit interval table, and each is rebuilt only when next read.
 */
using System;

internal sealed class DimensionRegistry : IAudioSource
{
    private readonly IntHashTable counterIndex;

    private readonly IDictionaryBase<string, Interval> unitRanges;

    private bool unitRangesDirty;

    private readonly int sampleCount;

    private readonly IIndexedList<Dimension> dimensions;

    private bool dimensionsUnsorted;

    private readonly IIndexedList<DimensionCounter> counters;

    public IReadOnlyList<Dimension> Dimensions
    {
        get
        {
            // Sorting here rather than in GetCounter lets a burst of new dimensions be sorted
            // once; counters are found by Id, so reordering this list does not disturb them.
            if (dimensionsUnsorted)
            {
                dimensionsUnsorted = false;
                ArrayUtil2<Dimension>.Sort(dimensions, CompareByName);
                return dimensions;
            }

            return dimensions;
        }
    }

    public IGainReader GetTracker(Dimension dimension)
    {
        return GetCounter(dimension);
    }

    public bool Contains(Dimension dimension)
    {
        // Only looks the Id up; unlike GetTracker and GetStatistic it never creates a counter.
        return counterIndex.Get(dimension.Id, -1) >= 0;
    }

    public IGainWriter GetStatistic(Dimension dimension)
    {
        return GetCounter(dimension);
    }

    public Interval GetUnitFactor(Unit unit)
    {
        if (unitRangesDirty)
        {
            unitRangesDirty = false;
            unitRanges.Clear();
            var count = dimensions.Length;
            for (var i = 0; i < count; i++)
            {
                var dimension = dimensions.GetAt(i);
                // Entries are keyed by unit symbol, so all dimensions whose units share a symbol
                // fold into one union of their intervals.
                var key = dimension.Unit.ToString();
                var range = unitRanges.GetValueOrDefault(key, Interval.Empty);
                range = range.Union(dimension.GetExponent(Orientation2.Normal));
                unitRanges.SetValue(key, range);
            }
        }

        // A unit with no tracked dimension yields an empty interval.
        return unitRanges.GetValueOrDefault(unit.ToString(), Interval.Empty);
    }

    internal static int CompareByName(Dimension first, Dimension second)
    {
        return StringUtil.Compare(first.QualifiedName, second.QualifiedName);
    }

    private DimensionCounter GetCounter(Dimension dimension)
    {
        var index = counterIndex.Get(dimension.Id, -1);
        DimensionCounter counter;
        if (index < 0)
        {
            // The new counter's index is the list length before the Add, which is exactly where
            // the Add places it.
            counterIndex.Put(dimension.Id, counters.Length);
            counter = new DimensionCounter(dimension, sampleCount);
            counters.Add(counter);
            dimensions.Add(dimension);
            dimensionsUnsorted = true;
            unitRangesDirty = true;
        }
        else
        {
            counter = counters.GetAt(index);
        }

        return counter;
    }
}
