/// <summary>
/// Wraps a raster transform so that it works in the UV coordinates of one cubemap face. Sample
/// converts the inner raster's sampled vector into face coordinates. Project goes the other way: it
/// builds a cube vector from face UV and projects it through the inner raster. The face and raster
/// are stored; index is derived from the raster's Size.
/// </summary>
internal sealed class RasterTransformFace : RasterTransform {
    private Orientation face;
    private int index;
    private IOrigin raster;
    public override ConfigValue ToConfig() {
        return RasterSchemaRegistry.Instance.GetInstance().CubeFaceType.CreateValue().NewInstance().SetConfigured("raster", (IFactory)raster).SetChild("face", CubemapMath.FaceEnum.ToValue(face)).Resolve(this);
    }
    public override ISerializable Decode(int version, BinaryStream2 stream) {
        raster = (IOrigin)stream.ReadObject();
        face = (Orientation)stream.ReadInt32();
        // Index is not written by Encode. It is recomputed from the decoded raster after the read,
        // so raster must be read first.
        index = raster.Size;
        return this;
    }
    public override Vector3 Sample(double x, double y) {
        // When the sampled vector does not land on this face, the result is Vector3.Undefined.
        // Otherwise the face UV is widened to a Vector3.
        CubeDirection direction = CubemapMath.VectorToFaceCoord(raster.Sample(x, y), face, index);
        if (direction.IsInvalid) {
            return Vector3.Undefined;
        }
        return Converter.ToVector3(direction.Uv);
    }
    public override Point2 Project(double x, double y, double z = 0d) {
        // Uses the same face and index as Sample, so Project feeds back through the same face
        // geometry.
        return ViewportExtensions.ProjectToScreen(raster, CubemapMath.FaceUvToVector(x, y, face, index));
    }
    /// <summary>
    /// The field order here, raster then face, must match the read order in Decode.
    /// </summary>
    public override void Encode(int version, BinaryStream2 stream) {
        stream.WriteObject(raster);
        stream.WriteInt32((int)face);
    }
    protected override bool IsSameAs(IOrigin other) {
        RasterTransformFace that;
        if ((that = other as RasterTransformFace) == null) {
            return false;
        }
        // Index is left out of the comparison because it follows from the raster.
        return face == that.face && raster.Equals(that.raster);
    }
    [Constructor]
    public RasterTransformFace() : base(TypeKey) {
    }
    internal RasterTransformFace(IOrigin raster, Orientation face) : base(TypeKey) {
        this.raster = raster;
        this.face = face;
        index = this.raster.Size;
    }
    public static readonly ReadContext TypeKey = new ComponentFormatOf<RasterTransformFace>("RasterTransform_Face", 146);
}
