/// <summary>
/// Wraps a raster transform and shifts its coordinates by a fixed X and Y offset. Project adds the
/// offset before handing the point to the inner raster, and Sample subtracts it from what the inner
/// raster returns. Matrix appends a translation to the inner matrix. Encode and Decode store the
/// inner raster followed by the two offsets.
/// </summary>
internal sealed class RasterTransformOffset : RasterTransform {
    private double offsetX;
    private double offsetY;
    private IOrigin raster;
    public override ConfigValue ToConfig() {
        return RasterSchemaRegistry.Instance.GetInstance().OffsetType.CreateValue().NewInstance().SetChild("raster", RasterTransform.Registry.ToValue(raster)).SetChild("offset", Converter.Point2Type.ToValue(new Point2(offsetX, offsetY))).Resolve(this);
    }
    public override Matrix3 Matrix {
        get {
            // The inner matrix is multiplied by a translation built from the two offsets.
            return raster.Matrix.Multiply(Matrix3.Translation(offsetX, offsetY));
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream) {
        raster = (IOrigin)stream.ReadObject();
        offsetX = stream.ReadDouble();
        offsetY = stream.ReadDouble();
        return this;
    }
    public override Vector3 Sample(double x, double y) {
        // The offset is subtracted from X and Y only; Z is passed through unchanged.
        return raster.Sample(x, y).Subtract(offsetX, offsetY, 0d);
    }
    public override IOrigin Translate(double x, double y) {
        // Translate folds this offset into the inner raster's own translation, so the returned
        // transform no longer wraps this one. For example, an offset of (10, 5) translated by (1,
        // 2) becomes raster.Translate(11, 7).
        return raster.Translate(offsetX + x, offsetY + y);
    }
    public override IOrigin Offset(double x, double y) {
        return raster.Offset(x, y).Translate(offsetX / x, offsetY / y);
    }
    public override Point2 Project(double x, double y, double z = 0d) {
        // For example, with an offset of (10, 5), Project(2, 3, z) calls raster.Project(12, 8, z).
        // Sampling that point then subtracts the offset again.
        return raster.Project(x + offsetX, y + offsetY, z);
    }
    /// <summary>
    /// The fields are written as raster, offsetX, offsetY; Decode reads them back in that same
    /// order.
    /// </summary>
    public override void Encode(int version, BinaryStream2 stream) {
        stream.WriteObject(raster);
        stream.WriteDouble(offsetX);
        stream.WriteDouble(offsetY);
    }
    protected override bool IsSameAs(IOrigin other) {
        RasterTransformOffset that;
        if ((that = other as RasterTransformOffset) == null) {
            return false;
        }
        if (!raster.Equals(that.raster)) {
            return false;
        }
        // Offsets are compared with MathUtil.AreClose, so nearly equal offsets on equal rasters
        // count as the same transform.
        return MathUtil.AreClose(offsetX, that.offsetX) && MathUtil.AreClose(offsetY, that.offsetY);
    }
    [Constructor]
    public RasterTransformOffset() : base(TypeKey) {
    }
    internal RasterTransformOffset(IOrigin raster, double offsetX, double offsetY) : base(TypeKey) {
        this.raster = raster;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
    }
    public static readonly ReadContext TypeKey = new ComponentFormatOf<RasterTransformOffset>("RasterTransform_Offset", 54);
}
