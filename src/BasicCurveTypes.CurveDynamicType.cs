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
    protected override IVectorLike Deserialize(ConfigValue a)
    {
        var b = a.ValueType;

        if (b == this.varType || b == this.varType2 || b == this.varType3 || b == this.varType4)
        {
            // The continuity value chooses which curve class is created, so the same points may
            // give a linear, Catmull-Rom or B-spline curve.
            var x = CurveBase.Create(this.property1.GetValue(a, "continuity"));
            var c = a.GetChild("points", false).Elements;

            // Only the loop matching the value type runs; the dimension of each point decides how
            // many components the curve fills.
            if (b == this.varType)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    x.AddCurvePoint(c.Get(i).AsNumber);
                }
            }

            if (b == this.varType2)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    TransformExtensions.Apply(x, Converter.Point2Configurator.FromValue(c.Get(i)));
                }
            }

            if (b == this.varType3)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    TransformExtensions.Apply(x, Converter.Vector3Configurator.FromValue(c.Get(i)));
                }
            }

            if (b == this.varType4)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    TransformExtensions.Apply(x, Converter.Vector4Configurator.FromValue(c.Get(i)));
                }
            }

            return x;
        }

        // Tangent types always build the default curve, which takes explicit tangents.
        if (b == this.varType5 || b == this.varType6 || b == this.varType7 || b == this.varType8)
        {
            var c = a.GetChild("points", false).Elements;
            // Tangents are read at the same index as points, so the tangent list is expected to be
            // at least as long as the points list.
            var d = a.GetChild("tangents", false).Elements;

            var x = CurveBase.CreateDefault();

            if (b == this.varType5)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    x.AddCurvePointWithTangent(c.Get(i).AsNumber, d.Get(i).AsNumber);
                }
            }

            if (b == this.varType6)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    var y = Converter.Point2Configurator.FromValue(c.Get(i));
                    var z = Converter.Point2Configurator.FromValue(d.Get(i));
                    TransformExtensions.Apply(x, y, z);
                }
            }

            if (b == this.varType7)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    var y = Converter.Vector3Configurator.FromValue(c.Get(i));
                    var z = Converter.Vector3Configurator.FromValue(d.Get(i));
                    TransformExtensions.Apply(x, y, z);
                }
            }

            if (b == this.varType8)
            {
                for (var i = 0; i < c.Count; i++)
                {
                    var y = Converter.Vector4Configurator.FromValue(c.Get(i));
                    var z = Converter.Vector4Configurator.FromValue(d.Get(i));
                    TransformExtensions.Apply(x, y, z);
                }
            }

            return x;
        }

        // Any other value type is left to the base configurator.
        return base.Deserialize(a);
    }

    /// <summary>
    /// Writes a curve back to a configuration value, choosing the smallest point dimension that
    /// keeps every non-zero component.
    /// </summary>
    protected override ConfigValue ToValueCore(IVectorLike a)
    {
        // c counts dimensions from 1 to 4; the loop stops once 4 is reached since nothing can
        // raise it further.
        var c = 1;
        for (var i = 0; i < a.Dimension && c < 4; i++)
        {
            var v = a.GetKeyTangents(i, false);
            // The highest non-zero component sets a lower bound, so a point (1, 0, 5, 0) needs
            // three dimensions.
            if (v.W != 0)
            {
                c = 4;
            }
            else if (v.Z != 0)
            {
                c = MathUtil.Max(c, 3);
            }
            else if (v.Y != 0)
            {
                c = MathUtil.Max(c, 2);
            }
        }

        // Curves that report IsValid are written with tangents (T types), all others with a
        // continuity (P types).
        var d = a.IsValid
            ? (c == 4 ? this.varType8 : c == 3
                ? this.varType7
                : c == 2 ? this.varType6 : this.varType5)
            : (c == 4 ? this.varType4 : c == 3
                ? this.varType3
                : c == 2
                    ? this.varType2 : this.varType);

        // Points are written truncated to c components, so dropped components were zero for every
        // key.
        var e = d.Instantiate().NewInstance();

        var x = e.GetChild("points", false).NewInstance().Elements;
        for (var i = 0; i < a.Dimension; i++)
        {
            var y = x.Add();

            var v = a.GetKeyTangents(i, false);
            switch (c)
            {
                case 1:
                    y.AsNumber = v.X;
                    break;
                case 2:
                    y.CopyFrom(Converter.Point2Configurator.ToValue(Converter.ToPoint2(v)));
                    break;
                case 3:
                    y.CopyFrom(Converter.Vector3Configurator.ToValue(Converter.ToVector3(v)));
                    break;
                default:
                    y.CopyFrom(Converter.Vector4Configurator.ToValue(v));
                    break;
            }
        }

        // The tangent list uses the same dimension c as the points, chosen from point values only.
        if (a.IsValid)
        {
            x = e.GetChild("tangents", false).NewInstance().Elements;
            for (int i = 0; i < a.Dimension; i++)
            {
                var y = x.Add();
                var v = a.GetKeyTangents(i, true);

                switch (c)
                {
                    case 1:
                        y.AsNumber = v.X;
                        break;
                    case 2:
                        y.CopyFrom(Converter.Point2Configurator.ToValue(Converter.ToPoint2(v)));
                        break;
                    case 3:
                        y.CopyFrom(Converter.Vector3Configurator.ToValue(Converter.ToVector3(v)));
                        break;
                    default:
                        y.CopyFrom(Converter.Vector4Configurator.ToValue(v));
                        break;
                }
            }
        }
        else
        {
            // Curves without explicit tangents store continuity, which picks the curve class when
            // read back.
            e.SetChild("continuity", this.property1.ToValue(a.Category));
        }

        return e;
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
        var a = EnumFactory<Kind>.Create("Tinman.Curve.Continuity", TerrainCacheConfig.Instance, null, null, false);
        a.Add("Position", Kind.Position, null);
        a.Add("Tangent", Kind.Tangent, null);
        a.Add("Curvature", Kind.Curvature, null);

        return a.Finish(false, false);
    }

    /// <summary>
    /// Fills the computed length field from the curve's magnitude.
    /// </summary>
    private static void CreateProperty(IFactory a, string b, ConfigValue x)
    {
        x.AsNumber = ((IVectorLike)a).Magnitude;
    }

    /// <summary>
    /// Fills the computed continuity field from the curve's category.
    /// </summary>
    private void CreateProperty2(IFactory a, string b, ConfigValue x)
    {
        x.CopyFrom(this.property1.ToValue(((IVectorLike)a).Category));
    }
}
