/// <summary>
/// Evaluates a polynomial over up to four cellular density channels: each channel value d
/// contributes (a*d + b)*d, and the constant c is added once. UpdateType chooses how many channels
/// to sample from the highest-indexed nonzero coefficient pair, so Evaluate calls only the matching
/// CellularMath density function. The nine coefficients are serialized as doubles in a0, b0, a1,
/// b1, a2, b2, a3, b3, c order. Decode and the full constructor must call UpdateType after
/// assigning them, or the channel count no longer matches the coefficients. ToConfigValue exports
/// the same nine numbers by name.
/// </summary>
internal sealed class CellularNoise : ScalarNodeBase
{
    private double _a0;
    private double _a1;
    private double _a2;
    private double _a3;
    private double _b0;
    private double _b1;
    private double _b2;
    private double _b3;
    private double _c;

    /// <summary>
    /// Channel count derived from the coefficients, never set directly. Its default of 0 falls
    /// through to the four-channel branch until UpdateType runs.
    /// </summary>
    private int _type;

    public override ConfigValue ToConfigValue() => ScalarFunctionSchema.Holder.GetInstance().CellularType.AsConfigValue().NewInstance()
        .SetNumber("b0", _b0).SetNumber("b1", _b1).SetNumber("b2", _b2).SetNumber("b3", _b3).SetNumber("a0", _a0)
        .SetNumber("a1", _a1).SetNumber("a2", _a2).SetNumber("a3", _a3).SetNumber("c", _c).Resolve(this);

    public override double Evaluate(double x, double y, double z)
    {
        switch (_type)
        {
            case 1:
                var density = CellularMath.Density1(x, y, z);
                // Example: a0 = 2, b0 = 1, c = 0.5 and density 0.3 give (0.6 + 1) * 0.3 + 0.5 =
                // 0.98.
                return (_a0 * density + _b0) * density + _c;
            case 2:
                var cellular = CellularMath.Density2(x, y, z);
                return (_a0 * cellular.X + _b0) * cellular.X + (_a1 * cellular.Y + _b1) * cellular.Y + _c;
            case 3:
                var cellular1 = CellularMath.Density3(x, y, z);
                return (_a0 * cellular1.X + _b0) * cellular1.X + (_a1 * cellular1.Y + _b1) * cellular1.Y +
                       (_a2 * cellular1.Z + _b2) * cellular1.Z + _c;
            // Handles _type 4, and also the initial value 0 on a node built by the parameterless
            // constructor that has not been decoded.
            default:
                var cellular2 = CellularMath.Density4(x, y, z);
                return (_a0 * cellular2.X + _b0) * cellular2.X + (_a1 * cellular2.Y + _b1) * cellular2.Y +
                       (_a2 * cellular2.Z + _b2) * cellular2.Z + (_a3 * cellular2.W + _b3) * cellular2.W + _c;
        }
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        _a0 = reader.ReadDouble();
        _b0 = reader.ReadDouble();
        _a1 = reader.ReadDouble();
        _b1 = reader.ReadDouble();
        _a2 = reader.ReadDouble();
        _b2 = reader.ReadDouble();
        _a3 = reader.ReadDouble();
        _b3 = reader.ReadDouble();
        _c = reader.ReadDouble();

        // Recomputes the channel count from the freshly read coefficients; skipping it would leave
        // the count from before decoding.
        UpdateType();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        // Coefficients are compared with exact ==, not the tolerance used for values. _type is
        // left out because it follows from the coefficients.
        return other is CellularNoise o && _a0 == o._a0 && _a1 == o._a1 && _a2 == o._a2 && _a3 == o._a3 &&
               _b0 == o._b0 && _b1 == o._b1 && _b2 == o._b2 && _b3 == o._b3 && _c == o._c;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        writer.WriteDouble(_a0);
        writer.WriteDouble(_b0);
        writer.WriteDouble(_a1);
        writer.WriteDouble(_b1);
        writer.WriteDouble(_a2);
        writer.WriteDouble(_b2);
        writer.WriteDouble(_a3);
        writer.WriteDouble(_b3);
        writer.WriteDouble(_c);
    }

    [Constructor]
    public CellularNoise() : base(CellularTypeInfo)
    {
    }

    internal CellularNoise(double a0, double b0, double a1, double b1, double a2, double b2, double a3, double b3, double c) : base(CellularTypeInfo)
    {
        _a0 = a0;
        _b0 = b0;
        _a1 = a1;
        _b1 = b1;
        _a2 = a2;
        _b2 = b2;
        _a3 = a3;
        _b3 = b3;
        _c = c;
        UpdateType();
    }

    private void UpdateType()
    {
        // Checked from the highest channel down. For example, a1 = 0.5 with every higher pair zero
        // gives type 2. All-zero coefficients give type 1, whose result is just c.
        if (_a3 != 0 || _b3 != 0) _type = 4;
        else if (_a2 != 0 || _b2 != 0) _type = 3;
        else if (_a1 != 0 || _b1 != 0) _type = 2;
        else _type = 1;
    }

    public static readonly ReadContext CellularTypeInfo = new ComponentFormatOf<CellularNoise>("ScalarFunction_Cellular", 74);
}
