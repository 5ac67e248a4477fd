/// <summary>
/// Builds raster-to-raster projections between a source Raster and an optional target Raster, each
/// either cubemap or rectangular. The constructor records both dimensions and treats a missing
/// target as cubemap. The four Create methods each return null unless the dimension pair matches
/// their case. When it matches, each one builds the map transforms, picks the forward or inverse
/// Metadata transform, and passes the raster transforms and wrap flags to the matching projection
/// class. Metadata supplies the transform between the two systems, falling back to a registry
/// lookup and then to a fixed similarity.
/// </summary>
internal sealed class RasterProjectionFactory : MapProjectionBase {
    /// <summary>
    /// The only mutable field, since the Metadata setter replaces it; null means the transform is
    /// derived on each read.
    /// </summary>
    private ICopyable transform;
    internal readonly Raster source;
    private readonly SwitchState sourceDimension;
    internal readonly Raster target;
    private readonly SwitchState targetDimension;
    public static IBinder<ITransformSource> ConfigType {
        get {
            return RasterProjectionFactoryConfig.Factory.GetInstance();
        }
    }
    public override ConfigValue ToConfig() {
        return RasterProjectionFactoryConfig.Factory.GetInstance().Schema.CreateValue().NewInstance().SetConfigured("source", (IFactory)source).SetConfigured("target", (IFactory)target).SetConfigured("transform", (IFactory)transform).Resolve(this);
    }
    /// <summary>
    /// The getter does not cache. With no explicit transform, it repeats the registry lookup on
    /// every read, and only when a target exists.
    /// </summary>
    public override ICopyable Metadata {
        get {
            ICopyable result;
            if ((result = transform) == null && target != null) {
                CoordinateSystem sourceSystem = source.CoordSystem;
                CoordinateSystem targetSystem = target.CoordSystem;
                result = TransformLookupExtensions.FindTransform(GeoRegistry.Current, sourceSystem, targetSystem);
            }
            // If both the explicit transform and the lookup are null, a similarity built from
            // fixed arguments is returned, so the getter never returns null.
            if (result == null) {
                result = ProjectionFactory.CreateSimilarity(0d, 0d, 1d, 0d);
            }
            return result;
        }
        set {
            transform = value;
        }
    }
    /// <summary>
    /// Kind is 2 for mixed dimensions, 1 for rectangular to rectangular, and 4 for cubemap to
    /// cubemap. For example, a rectangular source with no target gives 2, because a missing target
    /// counts as cubemap.
    /// </summary>
    protected override int ProjectionKind {
        get {
            int kind = 0;
            if (sourceDimension != targetDimension) {
                kind |= 2;
            } else {
                kind = sourceDimension == SwitchState.Rectangular ? 1 : 4;
            }
            return kind;
        }
    }
    protected override ITransformPair CreateCubeToCube(RasterGridPosition sourceGrid, RasterGridPosition targetGrid, bool inverse) {
        if (sourceDimension != SwitchState.Cubemap || targetDimension != SwitchState.Cubemap) {
            return null;
        }
        // The inverse direction uses the inverted transform and passes false for the centered
        // argument; the forward direction passes true.
        return new CubeToCubeProjection(this, sourceGrid, targetGrid, inverse ? Metadata.Inverse() : Metadata, !inverse);
    }
    protected override ITransformPair CreateCubeToRect(RasterGridPosition sourceGrid, RasterGridPosition targetGrid, bool strict) {
        if (sourceDimension == targetDimension) {
            return null;
        }
        ICopyable inverse;
        IRangeValue projection;
        // A cubemap source maps forward into the rectangular target, using the target's map
        // transform and raster transform.
        if (sourceDimension == SwitchState.Cubemap) {
            try {
                projection = target.CoordSystem.CreateTransform();
            } catch (GeorefException e) {
                // A failure to build the map transform is reported and turns into a null result
                // instead of an exception.
                TinmanException.ReportImpossible("Raster_MapProjectionFactory.CreateMapProjection_CubeToRect", (TinmanException)e);
                return null;
            }
            // The wrap flag comes from whether the target raster covers a full circle at the
            // target grid's size.
            return new CubeToRectProjection(this, sourceGrid, targetGrid, Metadata, target.Transform, projection, target.CoversFullCircle(targetGrid.X, targetGrid.Y), strict);
        }
        // A rectangular source with a cubemap target takes this path. The inverted transform is
        // combined with the source's map transform and raster transform, and CoversFullCircle is
        // asked with the target grid's size.
        inverse = Metadata.Inverse();
        try {
            projection = source.CoordSystem.CreateTransform();
        } catch (GeorefException e) {
            TinmanException.ReportImpossible("Raster_MapProjectionFactory.CreateMapProjection_CubeToRect", (TinmanException)e);
            return null;
        }
        return new CubeToRectProjection(this, sourceGrid, targetGrid, inverse, source.Transform, projection, source.CoversFullCircle(targetGrid.X, targetGrid.Y), strict);
    }
    protected override ITransformPair CreateRectToCube(RasterGridPosition sourceGrid, RasterGridPosition targetGrid, bool strict) {
        if (sourceDimension == targetDimension) {
            return null;
        }
        ICopyable inverse;
        IRangeValue projection;
        // A rectangular source projects into the cubemap target with the forward transform. Its
        // wrap flag is checked against the source grid's size.
        if (sourceDimension == SwitchState.Rectangular) {
            try {
                projection = source.CoordSystem.CreateTransform();
            } catch (GeorefException e) {
                TinmanException.ReportImpossible("Raster_MapProjectionFactory.CreateMapProjection_RectToCube", (TinmanException)e);
                return null;
            }
            return new RectToCubeProjection(this, sourceGrid, targetGrid, source.Transform, projection, Metadata, source.CoversFullCircle(sourceGrid.X, sourceGrid.Y), strict);
        }
        // Otherwise the target is the rectangular side and the inverted transform is used.
        inverse = Metadata.Inverse();
        try {
            projection = target.CoordSystem.CreateTransform();
        } catch (GeorefException e) {
            TinmanException.ReportImpossible("Raster_MapProjectionFactory.CreateMapProjection_RectToCube", (TinmanException)e);
            return null;
        }
        return new RectToCubeProjection(this, sourceGrid, targetGrid, target.Transform, projection, inverse, target.CoversFullCircle(sourceGrid.X, sourceGrid.Y), strict);
    }
    protected override ITransformPair CreateRectToRect(RasterGridPosition sourceGrid, RasterGridPosition targetGrid, bool inverse, bool strict) {
        // Both sides must be rectangular. A null target counts as cubemap, so this returns before
        // target is dereferenced.
        if (sourceDimension != SwitchState.Rectangular || targetDimension != SwitchState.Rectangular) {
            return null;
        }
        IRangeValue targetProjection, sourceProjection;
        try {
            // Both map transforms are created inside one try block, so a failure on either side
            // reports once and returns null.
            targetProjection = target.CoordSystem.CreateTransform();
            sourceProjection = source.CoordSystem.CreateTransform();
        } catch (GeorefException e) {
            TinmanException.ReportImpossible("Raster_MapProjectionFactory.CreateMapProjection_RectToRect", (TinmanException)e);
            return null;
        }
        if (inverse) {
            // The inverse projection swaps roles: the target's raster and map transform come
            // first, the source's come last, and centered is false.
            return new RectToRectProjection(this, sourceGrid, targetGrid, target.Transform, targetProjection, target.CoversFullCircle(sourceGrid.X, sourceGrid.Y), Metadata.Inverse(), sourceProjection, source.Transform, source.CoversFullCircle(targetGrid.X, targetGrid.Y), false, strict);
        }
        // The forward projection passes true for centered, so its rejection checks run only in
        // this direction.
        return new RectToRectProjection(this, sourceGrid, targetGrid, source.Transform, sourceProjection, source.CoversFullCircle(sourceGrid.X, sourceGrid.Y), Metadata, targetProjection, target.Transform, target.CoversFullCircle(targetGrid.X, targetGrid.Y), true, strict);
    }
    internal RasterProjectionFactory(Raster source, Raster target, ICopyable transform) {
        this.source = source;
        this.target = target;
        this.transform = transform;
        sourceDimension = this.source.Dimension;
        // A null target is recorded as cubemap, which decides which Create method accepts this
        // factory.
        targetDimension = this.target == null ? SwitchState.Cubemap : this.target.Dimension;
        // The map transforms are created here only to run their construction. The results are
        // discarded, and any exception they throw leaves this constructor.
        source.CoordSystem.CreateTransform();
        if (target != null) {
            target.CoordSystem.CreateTransform();
        }
    }
}
