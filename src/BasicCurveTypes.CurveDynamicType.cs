/// <summary>The configuration schema of curves</summary>
internal sealed class CurveSchemaBuilder : ConfiguratorObject<IVectorLike>
{
    internal static readonly SingletonBase<CurveSchemaBuilder> Factory = new DefaultSingleton<CurveSchemaBuilder>();

    private readonly IBinder<Kind> property1;
    private readonly ClassType varType;
    private readonly ClassType varType2;
    private readonly ClassType varType3;
    private readonly ClassType varType4;
    private readonly ClassType varType5;
    private readonly ClassType varType6;
    private readonly ClassType varType7;
    private readonly ClassType varType8;
    private readonly ClassType varType10;

    /// <summary>Gets the schema being supported by this instance</summary>
    public override ConfigType Schema => this.varType10;

    /// <summary>
    /// Reads a curve from a configuration value; P types carry points and a continuity, T types
    /// carry points with explicit tangents.
    /// </summary>
    protected override IVectorLike Deserialize(ConfigValue value)
    {
        var type = value.ValueType;

        if (type == this.varType || type == this.varType2 || type == this.varType3 || type == this.varType4)
        {
            // The continuity value chooses which curve class is created, so the same points may
            // give a linear, Catmull-Rom or B-spline curve.
            var curve = CurveBase.Create(this.property1.GetValue(value, "continuity"));
            var points = value.GetChild("points", false).Elements;

            // Only the loop matching the value type runs; the dimension of each point decides how
            // many components the curve fills.
            if (type == this.varType)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    curve.AddCurvePoint(points.Get(i).AsNumber);
                }
            }

            if (type == this.varType2)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    TransformExtensions.Apply(curve, Converter.Point2Configurator.FromValue(points.Get(i)));
                }
            }

            if (type == this.varType3)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    TransformExtensions.Apply(curve, Converter.Vector3Configurator.FromValue(points.Get(i)));
                }
            }

            if (type == this.varType4)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    TransformExtensions.Apply(curve, Converter.Vector4Configurator.FromValue(points.Get(i)));
                }
            }

            return curve;
        }

        // Tangent types always build the default curve, which takes explicit tangents.
        if (type == this.varType5 || type == this.varType6 || type == this.varType7 || type == this.varType8)
        {
            var points = value.GetChild("points", false).Elements;
            // Tangents are read at the same index as points, so the tangent list is expected to be
            // at least as long as the points list.
            var tangents = value.GetChild("tangents", false).Elements;

            var curve = CurveBase.CreateDefault();

            if (type == this.varType5)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    curve.AddCurvePointWithTangent(points.Get(i).AsNumber, tangents.Get(i).AsNumber);
                }
            }

            if (type == this.varType6)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    var point = Converter.Point2Configurator.FromValue(points.Get(i));
                    var tangent = Converter.Point2Configurator.FromValue(tangents.Get(i));
                    TransformExtensions.Apply(curve, point, tangent);
                }
            }

            if (type == this.varType7)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    var point = Converter.Vector3Configurator.FromValue(points.Get(i));
                    var tangent = Converter.Vector3Configurator.FromValue(tangents.Get(i));
                    TransformExtensions.Apply(curve, point, tangent);
                }
            }

            if (type == this.varType8)
            {
                for (var i = 0; i < points.Count; i++)
                {
                    var point = Converter.Vector4Configurator.FromValue(points.Get(i));
                    var tangent = Converter.Vector4Configurator.FromValue(tangents.Get(i));
                    TransformExtensions.Apply(curve, point, tangent);
                }
            }

            return curve;
        }

        // Any other value type is left to the base configurator.
        return base.Deserialize(value);
    }

    /// <summary>
    /// Writes a curve back to a configuration value, choosing the smallest point dimension that
    /// keeps every non-zero component.
    /// </summary>
    protected override ConfigValue ToValueCore(IVectorLike instance)
    {
        // dimension counts from 1 to 4; the loop stops once 4 is reached since nothing can
        // raise it further.
        var dimension = 1;
        for (var i = 0; i < instance.Dimension && dimension < 4; i++)
        {
            var v = instance.GetKeyTangents(i, false);
            // The highest non-zero component sets a lower bound, so a point (1, 0, 5, 0) needs
            // three dimensions.
            if (v.W != 0)
            {
                dimension = 4;
            }
            else if (v.Z != 0)
            {
                dimension = MathUtil.Max(dimension, 3);
            }
            else if (v.Y != 0)
            {
                dimension = MathUtil.Max(dimension, 2);
            }
        }

        // Curves that report IsValid are written with tangents (T types), all others with a
        // continuity (P types).
        var type = instance.IsValid
            ? (dimension == 4 ? this.varType8 : dimension == 3
                ? this.varType7
                : dimension == 2 ? this.varType6 : this.varType5)
            : (dimension == 4 ? this.varType4 : dimension == 3
                ? this.varType3
                : dimension == 2
                    ? this.varType2 : this.varType);

        // Points are written truncated to dimension components, so dropped components were zero for every
        // key.
        var result = type.Instantiate().NewInstance();

        var elements = result.GetChild("points", false).NewInstance().Elements;
        for (var i = 0; i < instance.Dimension; i++)
        {
            var element = elements.Add();

            var v = instance.GetKeyTangents(i, false);
            switch (dimension)
            {
                case 1:
                    element.AsNumber = v.X;
                    break;
                case 2:
                    element.CopyFrom(Converter.Point2Configurator.ToValue(Converter.ToPoint2(v)));
                    break;
                case 3:
                    element.CopyFrom(Converter.Vector3Configurator.ToValue(Converter.ToVector3(v)));
                    break;
                default:
                    element.CopyFrom(Converter.Vector4Configurator.ToValue(v));
                    break;
            }
        }

        // The tangent list uses the same dimension as the points, chosen from point values only.
        if (instance.IsValid)
        {
            elements = result.GetChild("tangents", false).NewInstance().Elements;
            for (int i = 0; i < instance.Dimension; i++)
            {
                var element = elements.Add();
                var v = instance.GetKeyTangents(i, true);

                switch (dimension)
                {
                    case 1:
                        element.AsNumber = v.X;
                        break;
                    case 2:
                        element.CopyFrom(Converter.Point2Configurator.ToValue(Converter.ToPoint2(v)));
                        break;
                    case 3:
                        element.CopyFrom(Converter.Vector3Configurator.ToValue(Converter.ToVector3(v)));
                        break;
                    default:
                        element.CopyFrom(Converter.Vector4Configurator.ToValue(v));
                        break;
                }
            }
        }
        else
        {
            // Curves without explicit tangents store continuity, which picks the curve class when
            // read back.
            result.SetChild("continuity", this.property1.ToValue(instance.Category));
        }

        return result;
    }

    /// <summary>
    /// Builds the abstract base schema and its eight concrete point and tangent variants.
    /// </summary>
    [Constructor]
    public CurveSchemaBuilder()
    {
        this.property1 = CreateProperty();

        // The base type exposes continuity and length as computed fields filled from the curve
        // object.
        this.varType10 = ClassType.NewBuilder("Tinman.Curve", TerrainCacheConfig.Instance)
            .Abstract()
            .ResolvedBy(this)
            .Field("continuity", this.property1.Name, new Handler(this.CreateProperty2), null)
            .Field("length", ConfigType.Number, new Handler(CreateProperty), null)
            .Build();

        // P types default continuity to Tangent when it is left out of the configuration.
        this.varType = ClassType.NewBuilder("Tinman.Curve.P1", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", ConfigType.Number.ArrayOf(), "# != null")
            .Field("continuity", this.property1, this.property1.ToValue(Kind.Tangent), null)
            .Build();

        this.varType2 = ClassType.NewBuilder("Tinman.Curve.P2", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", Converter.Point2Configurator.Name.ArrayOf(), "# != null")
            .Field("continuity", this.property1, this.property1.ToValue(Kind.Tangent), null)
            .Build();

        this.varType3 = ClassType.NewBuilder("Tinman.Curve.P3", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", Converter.Vector3Configurator.Name.ArrayOf(), "# != null")
            .Field("continuity", this.property1, this.property1.ToValue(Kind.Tangent), null)
            .Build();

        this.varType4 = ClassType.NewBuilder("Tinman.Curve.P4", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", Converter.Vector4Configurator.Name.ArrayOf(), "# != null")
            .Field("continuity", this.property1, this.property1.ToValue(Kind.Tangent), null)
            .Build();

        // T types have no continuity field, because reading them always creates the default curve.
        this.varType5 = ClassType.NewBuilder("Tinman.Curve.T1", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", ConfigType.Number.ArrayOf(), "# != null")
            .Field("tangents", ConfigType.Number.ArrayOf(), null)
            .Build();

        this.varType6 = ClassType.NewBuilder("Tinman.Curve.T2", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", Converter.Point2Configurator.Name.ArrayOf(), "# != null")
            .Field("tangents", Converter.Point2Configurator.Name.ArrayOf(), null)
            .Build();

        this.varType7 = ClassType.NewBuilder("Tinman.Curve.T3", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", Converter.Vector3Configurator.Name.ArrayOf(), "# != null")
            .Field("tangents", Converter.Vector3Configurator.Name.ArrayOf(), null)
            .Build();

        this.varType8 = ClassType.NewBuilder("Tinman.Curve.T4", TerrainCacheConfig.Instance)
            .Extends(this.varType10)
            .Field("points", Converter.Vector4Configurator.Name.ArrayOf(), "# != null")
            .Field("tangents", Converter.Vector4Configurator.Name.ArrayOf(), null)
            .Build();
    }

    /// <summary>
    /// Maps the continuity names Position, Tangent and Curvature to their Kind values.
    /// </summary>
    private static IBinder<Kind> CreateProperty()
    {
        var builder = EnumFactory<Kind>.Create("Tinman.Curve.Continuity", TerrainCacheConfig.Instance, null, null, false);
        builder.Add("Position", Kind.Position, null);
        builder.Add("Tangent", Kind.Tangent, null);
        builder.Add("Curvature", Kind.Curvature, null);

        return builder.Finish(false, false);
    }

    /// <summary>
    /// Fills the computed length field from the curve's magnitude.
    /// </summary>
    private static void CreateProperty(IFactory factory, string name, ConfigValue value)
    {
        value.AsNumber = ((IVectorLike)factory).Magnitude;
    }

    /// <summary>
    /// Fills the computed continuity field from the curve's category.
    /// </summary>
    private void CreateProperty2(IFactory factory, string name, ConfigValue value)
    {
        value.CopyFrom(this.property1.ToValue(((IVectorLike)factory).Category));
    }
}
