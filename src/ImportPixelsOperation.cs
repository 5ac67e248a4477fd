/*
 * Imports pixel data into a heightmap canvas through a work queue: each queued
 * `HeightmapRegionUpdate` is handed to `UpdateRegion`, which applies it to the target canvas. The
 * target, measurement and context are held until `ReleaseResources`. That method completes the
 * queue first, then disposes the context, target and measurement. Static helpers give the vertical
 * unit scale between two rasters, create a dataset from a measurement and measure distance to the
 * integer grid. `ComputeTransform` derives the axis transform and integer offset that place image
 * pixels on the target, on a cubemap face when the target is a cubemap.
 */
using System;

/// <summary>
/// Operation that imports pixel data into a heightmap dataset.
/// </summary>
internal sealed partial class ImportPixelsOperation : Operation {
    [Borrowed]
    private ILayerCanvas target;
    private FilePath path;
    private IUnitValue source;
    [Borrowed]
    private IMutableMeasurement measurement;
    private readonly IntVector4 colours;
    [Borrowed]
    private IContext context;
    private WorkQueue<HeightmapRegionUpdate, HeightmapRegionUpdate> report;
    private readonly CubeCoord topLeft;
    private readonly ErrorCode transform;
    private readonly Boolean validate;

    /// <summary>
    /// The factory that creates instances of this operation.
    /// </summary>
    public static IBinder<Drawing> Factory {
        get {
            return HeightmapImportFactory.Instance.GetInstance();
        }
    }

    /// <summary>
    /// <see cref="Operation.Name"/>
    /// </summary>
    public override String Name {
        get {
            return "Heightmap.ImportPixels";
        }
    }

    /// <summary>
    /// <see cref="Operation.Cancel()"/>
    /// </summary>
    public override void Cancel() {
        base.Cancel();
        IContext context_0;
        // The field is read once into a local, so the null check and the call see the same
        // reference even if `ReleaseResources` clears the field in between.
        if ((context_0 = context) == null) {
            return;
        }
        context_0.Cancel(false);
    }

    /// <summary>
    /// <see cref="DisposableBase.ReleaseResources"/>
    /// </summary>
    protected override void ReleaseResources() {
        try {
            // The queue is completed before the context and target that `UpdateRegion` uses are
            // disposed. A `TaskFailedException` is only logged, so the disposals below still run.
            report.Complete();
        } catch (TaskFailedException e) {
            if (Logger.IsError(Log)) {
                Logger.Error(Log, e);
            }
        }
        if (context != null) {
            context.Dispose();
            context = null;
        }
        if (target != null) {
            target.Dispose();
            target = null;
        }
        if (measurement != null) {
            measurement.Dispose();
            measurement = null;
        }
        this.source = null;
        this.report = null;
        this.path = null;
        base.ReleaseResources();
    }

    internal ImportPixelsOperation([Borrowed] ILayerCanvas target, FilePath path, IUnitValue source, [Borrowed] IMutableMeasurement measurement, Boolean validate, CubeCoord topLeft, ErrorCode transform, IntVector4 colours) {
        this.target = target;
        this.path = path;
        this.source = source;
        this.measurement = measurement;
        this.validate = validate;
        this.topLeft = topLeft;
        this.transform = transform;
        this.colours = colours;
        this.context = new IContext("Heightmap_ImportPixels");
        IWorkBuilder<HeightmapRegionUpdate, HeightmapRegionUpdate> builder = WorkFactory<HeightmapRegionUpdate, HeightmapRegionUpdate>.Create(new WorkCallback<HeightmapRegionUpdate, HeightmapRegionUpdate>(this.UpdateRegion), "UpdateRegion", JobPriority.Normal, context, null, null);
        this.report = builder.Build(false, false, 16);
    }

    /// <summary>
    /// Only elevation and displacement are rescaled; every other kind returns 1.0. Either raster
    /// may be null.
    /// </summary>
    private static Double GetUnitScale(Raster fromRaster, BufferOptions kind, Raster toRaster) {
        switch (kind) {
            case BufferOptions.Elevation:
            case BufferOptions.Displacement:
                UnitOfMeasure fromUnit = null;
                if (fromRaster != null) {
                    fromUnit = fromRaster.CoordSystem.VerticalUnit;
                }
                if (fromUnit == null) {
                    fromUnit = UnitOfMeasure.Metre;
                }
                UnitOfMeasure toUnit = null;
                if (toRaster != null) {
                    toUnit = toRaster.CoordSystem.VerticalUnit;
                }
                if (toUnit == null) {
                    toUnit = UnitOfMeasure.Metre;
                }
                // This is the ratio of the two vertical unit factors; either side falls back to
                // metres when it has no unit. Going from metres to a unit with factor 0.3048 gives
                // 1 / 0.3048.
                return fromUnit.Factor / toUnit.Factor;
        }
        return 1.0;
    }

    [Configure]
    private static ISurfaceCanvas CreateDataset(FilePath file, IMutableMeasurement to1) {
        FilePath name;
        // Without a file name, the name is the measurement's location cut by `BeforeLast('.')`
        // with ".hgt" appended.
        if (file == null) {
            name = to1.Location.BeforeLast('.').Append(".hgt");
        }
        else {
            name = file;
        }
        if (Logger.IsInfo(Log)) {
            Logger.Info(Log, TextBuilder.CreateParser("Creating new dataset: #").Argument((object)name));
        }
        // The new dataset takes its count, precision, unit, source, vertical range and format from
        // the measurement.
        return BaseLayer.Configure(to1.Count, to1.Precision, to1.Unit).WithSource(to1.Source).WithRange(new VerticalRange(to1.Mode.Minimum, to1.Mode.Maximum)).Create(name, HeightmapFormat.ForKind(to1.Flags, to1.Render), 0);
    }

    private static Vector3 DistanceToGrid(Vector3 value) {
        // Per component, min(v - floor v, ceil v - v): 2.3 gives 0.3, 2.8 gives 0.2, and a whole
        // number gives 0.
        Vector3 result = value.Subtract(value.Floor());
        return result.Min(value.Ceiling().Subtract(value));
    }

    private ErrorCode ComputeTransform(ITransformPair pair, Int32 column, Int32 row, Int32 size, out CubeCoord rect) {
        rect = CubeCoord.Invalid;
        // The image position is taken at half the column and row. The pair maps that point and its
        // one-unit steps right and down, and the two differences then describe the axes.
        Double x = column * 0.5;
        Double y = row * 0.5;
        Vector3 offset = pair.Apply(x, y, 0.0);
        Vector3 right = pair.Apply(x + 1.0, y, 0.0);
        Vector3 down = pair.Apply(x, y + 1.0, 0.0);
        Orientation face;
        // On a cubemap target the three points must share one face and each must convert to that
        // face's coordinates; any failure returns `ErrorCode.None` with `rect` left invalid.
        if (target.Layer.Shape == SwitchState.Cubemap) {
            if ((face = CubemapMath.FaceOfThreeDirections(Converter.Normalize(offset), Converter.Normalize(right), Converter.Normalize(down), size)) == Orientation.Invalid) {
                return ErrorCode.None;
            }
            CubeDirection absolute = CubemapMath.VectorToFaceCoord(offset, face, size);
            if (absolute.IsInvalid) {
                return ErrorCode.None;
            }
            offset = Converter.ToVector3(absolute.Uv);
            absolute = CubemapMath.VectorToFaceCoord(right, face, size);
            if (absolute.IsInvalid) {
                return ErrorCode.None;
            }
            right = Converter.ToVector3(absolute.Uv);
            absolute = CubemapMath.VectorToFaceCoord(down, face, size);
            if (absolute.IsInvalid) {
                return ErrorCode.None;
            }
            down = Converter.ToVector3(absolute.Uv);
        }
        else {
            face = Orientation.None;
        }
        Vector3 vector = right.Subtract(offset);
        Vector3 vector_0 = down.Subtract(offset);
        Int32 code;
        // A negative classification means the step vectors match no supported transform, so
        // `ErrorCode.None` is returned.
        if ((code = ResolutionUtil.Classify(vector.X, vector.Y, vector_0.X, vector_0.Y)) < 0) {
            return ErrorCode.None;
        }
        // The offset is the mapped position minus the image position, plus 0.5 before the cast.
        // This rounds to nearest for non-negative values, while the cast truncates negatives
        // toward zero. For column 10 and row 4 (x 5, y 2) mapped to (105.2, 42.0), the offset is
        // (100, 40).
        rect = new CubeCoord((Int32)(offset.X - x + 0.5), (Int32)(offset.Y - y + 0.5), face);
        return (ErrorCode)code;
    }

    /// <summary>
    /// Queue callback: runs on the work queue and returns the same update object after painting it
    /// into the target.
    /// </summary>
    private HeightmapRegionUpdate UpdateRegion(HeightmapRegionUpdate update) {
        update.ApplyTo(target);
        return update;
    }

    public static readonly LogChannel Log = LogFactory.GetChannel("Solvedex.Terrain.Heightmaps.Heightmap_ImportPixels");
}
