/// <summary>
/// Maps the input point to an affine vector: each coordinate is multiplied by _scale and shifted by
/// the matching component of _offset. A zero scale makes the node constant at _offset.
/// </summary>
internal sealed class InputFunction : VectorFunction
{
    public static readonly ReadContext InputKind =
        new ComponentFormatOf<InputFunction>("VectorFunction_Input", 86);

    private Vector3 _offset;
    private double _scale;

    public override ConfigValue ToConfigValue()
    {
        return VectorFunctionFactory.Instance.GetInstance().InputType
            .CreateValue()
            .NewInstance()
            .SetNumber("scale", _scale)
            .SetChild("offset", Converter.Vector.ToValue(_offset))
            .Resolve(this);
    }

    public override bool IsConstant
    {
        get { return _scale == 0.0; }
    }

    public override Vector3 Evaluate(
        double x, double y, double z)
    {
        // Returning early also stops infinite or NaN coordinates from turning x * 0 into NaN.
        if (_scale == 0.0)
            return _offset;

        // For example, scale 2 and offset (1, 0, 0) turn the point (1, 1, 1) into (3, 2, 2).
        return new Vector3(
            x * _scale + _offset.X,
            y * _scale + _offset.Y,
            z * _scale + _offset.Z);
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        // The stream order is offset then scale, the reverse of the config order, and Encode must
        // match it.
        _offset = Vector3.Codec.Read(reader);
        _scale = reader.ReadDouble();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as InputFunction);
        if (that == null)
            return false;
        if (!_offset.Equals(that._offset))
            return false;
        if (_scale != that._scale)
            return false;
        return true;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        Vector3.Codec.Write(writer, _offset);
        writer.WriteDouble(_scale);
    }

    [Constructor]
    public InputFunction() : base(InputKind)
    {
    }

    internal InputFunction(
        double scale, Vector3 offset) : base(InputKind)
    {
        _scale = scale;
        _offset = offset;
    }
}
