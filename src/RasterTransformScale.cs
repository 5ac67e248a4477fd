/// <summary>
/// Wraps a raster transform and scales its coordinates by separate X and Y factors. Project
/// multiplies by the scale before handing the point to the inner raster. Sample multiplies the
/// inner result by the cached reciprocals. Only the raster and the two scales are serialized, so
/// the reciprocals are rebuilt by UpdateInverse after both construction and decoding.
/// </summary>
internal sealed class RasterTransformScale : RasterTransform {
    /// <summary>
    /// The reciprocals of the scales let Sample multiply rather than divide. They are valid only
    /// after UpdateInverse has run.
    /// </summary>
    private double inverseScaleX;
    private double inverseScaleY;
    private double scaleX;
    private double scaleY;
    private IOrigin raster;
    public override ConfigValue ToConfig() {
        return RasterSchemaRegistry.Instance.GetInstance().ScaleType.CreateValue().NewInstance().SetChild("raster", RasterTransform.Registry.ToValue(raster)).SetChild("scale", Converter.Point2Type.ToValue(new Point2(scaleX, scaleY))).Resolve(this);
    }
    public override Matrix3 Matrix {
        get {
            // The inner matrix is multiplied by a scaling matrix with a Z factor of one.
            return raster.Matrix.Multiply(Matrix3.Scaling(scaleX, scaleY, 1d));
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream) {
        raster = (IOrigin)stream.ReadObject();
        scaleX = stream.ReadDouble();
        scaleY = stream.ReadDouble();
        // Must follow the reads of scaleX and scaleY; without it, Sample would use stale or zero
        // reciprocals.
        UpdateInverse();
        return this;
    }
    public override Vector3 Sample(double x, double y) {
        // Z is divided by the Y scale, matching Project, which multiplies Z by scaleY.
        return raster.Sample(x, y).Multiply(inverseScaleX, inverseScaleY, inverseScaleY);
    }
    public override IOrigin Offset(double x, double y) {
        return raster.Offset(scaleX * x, scaleY * y);
    }
    public override Point2 Project(double x, double y, double z = 0d) {
        // For example, with scales (2, 4), Project(1, 1, 1) calls raster.Project(2, 4, 4).
        return raster.Project(x * scaleX, y * scaleY, z * scaleY);
    }
    /// <summary>
    /// The reciprocals are not written; Decode recomputes them.
    /// </summary>
    public override void Encode(int version, BinaryStream2 stream) {
        stream.WriteObject(raster);
        stream.WriteDouble(scaleX);
        stream.WriteDouble(scaleY);
    }
    protected override bool IsSameAs(IOrigin other) {
        RasterTransformScale that;
        if ((that = other as RasterTransformScale) == null) {
            return false;
        }
        if (!raster.Equals(that.raster)) {
            return false;
        }
        return MathUtil.AreClose(scaleX, that.scaleX) && MathUtil.AreClose(scaleY, that.scaleY);
    }
    [Constructor]
    public RasterTransformScale() : base(TypeKey) {
    }
    internal RasterTransformScale(IOrigin raster, double scaleX, double scaleY) : base(TypeKey) {
        this.raster = raster;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        UpdateInverse();
    }
    private void UpdateInverse() {
        // A zero scale yields an infinite reciprocal here under floating-point division.
        inverseScaleX = 1d / scaleX;
        inverseScaleY = 1d / scaleY;
    }
    public static readonly ReadContext TypeKey = new ComponentFormatOf<RasterTransformScale>("RasterTransform_Scale", 55);
}
