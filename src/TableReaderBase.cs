/*
 * Holds per-component reading settings for table-based sample readers: a fallback value, a source
 * column and a linear transform for each component of the layout. The arrays are sized from the
 * layout's ComponentCount. Subclasses map columns with GetColumnIndex and convert parsed values
 * with ApplyTransform. The setters return this for chaining.
 */
using System;

internal abstract class TableReaderBase<T0, T1> : SampleSource<T0, T1>, IRangeSource<T0>, ICountedSource, IIndexedSource2, Disposable, IDisposableResource, IDisposable, IBufferSource<T0>
    where T0 : struct
    where T1 : struct, IComponentLayout<T0>
{
    readonly T1 _point;
    double[] _deviceValueArray;
    int[] _dimensionsMap;
    Point2[] _dimensionsRange;

    public abstract int ColumnCount { get; }

    public abstract string GetColumnName(int index);

    public int ValueCount
    {
        get
        {
            var point = _point;

            return point.ComponentCount;
        }
    }

    public IRangeSource<T0> SetValue(int index, double value)
    {
        _deviceValueArray[index] = value;

        return this;
    }

    public int FindColumn(string name)
    {
        for (var index = 0; index < ColumnCount; index++)
        {
            if (name == GetColumnName(index))
                return index;
        }

        return -1;
    }

    public IRangeSource<T0> SetColumn(int index, int includedIndex)
    {
        _dimensionsMap[index] = includedIndex;

        return this;
    }

    public IRangeSource<T0> SetTransform(int index, double locationCorrection = 0, double scaleCorrection = 1)
    {
        // The transform is stored as (scale, offset), so SetTransform(i, 10, 2) maps 3.5 to 2 *
        // 3.5 + 10 = 17.
        _dimensionsRange[index] = new Point2(scaleCorrection, locationCorrection);

        return this;
    }

    protected TableReaderBase() : base()
    {
        // A default layout is enough to size the arrays through ValueCount.
        _point = default;

        var dimensionsCount = ValueCount;

        _deviceValueArray = new double[dimensionsCount];
        _dimensionsMap = new int[dimensionsCount];
        _dimensionsRange = new Point2[dimensionsCount];

        for (var index = 0; index < dimensionsCount; index++)
        {
            // -1 marks a component with no column; fallback values start at 0 and transforms at
            // identity.
            _dimensionsMap[index] = -1;
            _dimensionsRange[index] = new Point2(1, 0);
        }
    }

    protected override void ReleaseResources()
    {
        _deviceValueArray = null;
        _dimensionsMap = null;
        _dimensionsRange = null;

        base.ReleaseResources();
    }

    protected int GetColumnIndex(int index) => _dimensionsMap[index];

    protected double ApplyTransform(int index, double value)
    {
        // NaN, as from an unmapped or unparsed column, takes the component's fallback value
        // untransformed.
        if (MathUtil.IsNaN(value))
            return _deviceValueArray[index];

        Point2 range = _dimensionsRange[index];

        return range.X * value + range.Y;
    }
}
