/// <summary>
/// Holds a projection derived from the bounded reference, settings written through setters, and
/// reusable collections: an ordered map of slices, an ordered set of doubles, and a list and a hash
/// map with small initial capacities. SampleStep sets _exaggeration, and SampleScale sets
/// _lowerLimit, which starts at 65536. Reset empties the set, the list and the map and clears
/// _halted, but keeps _slices and the settings.
/// </summary>
internal sealed class SceneAnalyzer
{
    readonly GeocentricTransform _projection;
    readonly IBoundedReference _slicing;

    double _exaggeration;
    double _lowerLimit;

    readonly RankedTreeMap<double, PointBounds2> _slices;
    readonly OrderedTreeSet<double> _verticalPool;
    bool _halted;

    readonly ArrayList<double> _worldPointsPool;
    readonly ConfigHashMap<double, Pair<LatLon, Vector3>> _worldPointsCe90Pool;
    bool _enabled;

    public double SampleStep { set => _exaggeration = value; }
    public double SampleScale { set => _lowerLimit = value; }

    public bool IsEnabled { set => _enabled = value; }

    public SceneAnalyzer(IBoundedReference slicing, GeocentricTransform projection = null)
    {
        _slicing = slicing;
        _projection = BoundedReferenceExtensions.CreateProjection(slicing, projection);
        _lowerLimit = 65536.0;

        _slices = new RankedTreeMap<double, PointBounds2>(ArrayUtil.DoubleOrder, 256);
        _verticalPool = new OrderedTreeSet<double>(ArrayUtil.DoubleOrder, 256);
        _worldPointsPool = new ArrayList<double>(12);
        _worldPointsCe90Pool = new ConfigHashMap<double, Pair<LatLon, Vector3>>(ArrayUtil.DoubleHash, ArrayUtil.DoubleEquals, 12);
    }

    public void Reset()
    {
        _verticalPool.Clear();
        _worldPointsPool.Clear();
        _worldPointsCe90Pool.Clear();
        _halted = false;
    }
}
