/*
 * Answers terrain queries for a view, and projection, distance measuring and intersection all go
 * through view.Scene. Intersect writes the ray into a value holder that the prebuilt query reads,
 * runs the query and takes its first result, so the holder and the query are state shared between
 * calls. Setting SampleStep rebuilds the query at the new step, and distance measuring uses the
 * same step.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed partial class FeatureSampler : ICalculator
{
    #region Fields

    private IQueryBuilder query;

    private readonly IListeningValueHolder<Box> rayHolder;

    private long sampleStep;

    #endregion
    #region Properties

    public Bounds3 Heightmap
    {
        get
        {
            return view.Scene.Terrain.Bounds;
        }
    }

    public bool HasSnapshot
    {
        get
        {
            return view.Scene.Terrain.HasSnapshot;
        }
    }

    public UnitOfMeasure Surface
    {
        get
        {
            return this.view.Scene.Terrain.Unit;
        }
    }

    internal long SampleStep
    {
        get
        {
            return sampleStep;
        }
        set
        {
            sampleStep = value;
            query = query.AtTime(sampleStep);
        }
    }

    #endregion
    #region ICalculator Members

    public Vector3 Project(Vector3 point, double offset = 0.0)
    {
        // Until the data source is ready, the point is returned unchanged rather than projected.
        if (!view.Scene.DataSource.IsReady)
            return point;
        return view.Scene.Terrain.Project(point, offset);
    }

    public double MeasureDistance(Vector3 point)
    {
        return this.view.ComputeDistance(point, double.MaxValue, this.sampleStep);
    }

    public bool Intersect(Box ray, out Vector3 position, out Vector3 normal, out Vector3 surfaceNormal)
    {
        rayHolder.Value = ray;
        INamedValue result = QueryRunner.First(query.Build(), ValueFlags.Any);
        if (result is SurfaceSample sample)
        {
            position = sample.Position;
            surfaceNormal = sample.Normal;

            // The normal output comes from TryProject on the hit position and falls back to the
            // unit Y vector (0, 1, 0) when that fails. surfaceNormal keeps the sample's own
            // normal.
            if (!TryProject(position, out normal))
                normal = new Vector3(0.0, 1.0, 0.0);

            return true;
        }
        else
        {
            position = Vector3.Zero;
            normal = Vector3.Zero;
            surfaceNormal = Vector3.Zero;
            return false;
        }
    }

    public bool TryProject(Vector3 point, out Vector3 projected)
    {
        return this.view.Scene.Terrain.TryProject(point, out projected);
    }

    #endregion
}


#endregion
