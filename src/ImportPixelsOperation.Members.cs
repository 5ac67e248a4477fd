using System;
using System.Collections.Generic;

internal sealed partial class ImportPixelsOperation {
    /// <summary>
    /// <see cref="Operation.ToConfig()"/>
    /// </summary>
    public override ConfigValue ToConfig() {
        return HeightmapImportFactory.Instance.GetInstance().Schema.DefaultValue().NewInstance()
            .SetConfigured("image", source)
            .SetConfigured("dataset", target)
            .SetBool("validate", validate)
            .SetChild("topLeft", CubeCoord.CoordsType.ToValue(topLeft))
            .SetChild("transform", ResolutionUtil.Registry.ToValue(transform))
            .SetChild("materials", Converter.Vector4Type.ToValue(new DoubleVector4(colours.X, colours.Y, colours.Z, colours.W)))
            .Resolve(this);
    }

    /// <summary>
    /// Reads the image row by row and hands each row to the work queue, which paints it into the
    /// target. Without a target a dataset is created from the image; without a placement the
    /// image is placed by its geo-reference.
    /// </summary>
    protected override void RunCore(IProgress progress) {
        if (measurement == null) {
            measurement = source.Normalize(Axes.Data | Axes.Coordinates);
        }
        if (target == null) {
            target = CreateDataset(path, measurement);
        }
        int width = measurement.Count;
        progress.AddTotal(measurement.Precision);
        BufferOptions kind = measurement.Flags;
        ErrorCode code = transform;
        CubeCoord corner = topLeft;
        if (corner.IsInvalid) {
            if (measurement.Source == null) {
                throw GeorefException.Create("Heightmap_ImportPixels.RunCore", "image has no geo-reference");
            }
            int size = target.Layer.Extent;
            ITransformPair pair = measurement.Source.Bind(target.Source).Compose(measurement.Layer, target.Layer, false, false);
            // Sampling at the image size samples the transform at the image centre.
            code = ComputeTransform(pair, width, measurement.Precision, size, out corner);
            if (corner.IsInvalid && target.Layer.Shape == SwitchState.Cubemap) {
                throw GeorefException.Create("Heightmap_ImportPixels.RunCore", "image does not map onto the dataset grid");
            }
            if (validate) {
                // The first pixel must land on a whole cell of the dataset.
                Vector3 at = pair.Apply(0d, 0d, 0d);
                if (!corner.IsInvalid) {
                    at = Converter.ToVector3(CubemapMath.VectorToFaceCoord(at, corner.Face, size).Uv);
                }
                Vector3 distance = DistanceToGrid(at);
                if (distance.X > 0.01 || distance.Y > 0.01) {
                    throw GeorefException.Create("Heightmap_ImportPixels.RunCore", "image pixels are not aligned with the dataset cells");
                }
            }
        }
        double scale = GetUnitScale(measurement.Source, kind, target.Source);
        Stack<HeightmapRegionUpdate> free = new Stack<HeightmapRegionUpdate>();
        while (!measurement.IsValid) {
            if (IsCancelled) {
                break;
            }
            // Finished rows are taken back before a new one is queued, so their buffers are reused
            // and progress stays current.
            while (report.IsFull || report.HasRemaining) {
                free.Push(report.Dequeue());
                progress.AddDone(1);
            }
            HeightmapRegionUpdate update = free.Count > 0 ? free.Pop() : new HeightmapRegionUpdate(width, code, kind, colours);
            update.buffer.Mapping = measurement.Mode;
            int row = measurement.IndexOf(update.buffer);
            if (row < 0) {
                free.Push(update);
                break;
            }
            update.tileState = corner.Xy;
            update.lodLevel = corner.Face;
            update.seamOffset = row;
            update.scale = scale;
            report.Insert(update);
        }
        while (!report.IsEmpty) {
            report.Dequeue();
            progress.AddDone(1);
        }
        target.Flush();
    }
}
