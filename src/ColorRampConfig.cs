/// <summary>
/// Metadata for color ramps.
/// </summary>
internal sealed class ColorRampConfig
    : ConfiguratorObject<INumber> {
    #region Defaults
    #region Enumerateables
    /// <summary>
    /// Schemas for the four concrete value shapes, each extending the abstract root schema;
    /// Deserialize dispatches on which one a value carries.
    /// </summary>
    internal readonly ClassType TintSchema;
    #endregion
    #region Descendables
    internal readonly ClassType NameSchema;
    #endregion
    #region Coverages
    internal readonly ClassType SplineSchema;
    #endregion
    #region Composes
    /// <summary>
    /// Enumeration of the preset names, used as the type of NameSchema's name field.
    /// </summary>
    internal readonly EnumType RampNames;
    #endregion
    #region Computeds
    internal readonly ClassType TransformSchema;
    #endregion
    #region Persistables
    private readonly ClassType schema;
    #endregion
    #endregion

    #region ZProperties
    public override ConfigType Schema {
        get {
            return this.schema;
        }
    }
    #endregion
    #region ZMethods
    /// <summary>
    /// Dispatches on the value's schema; values of none of the four shapes fall through to the
    /// base.
    /// </summary>
    protected override INumber Deserialize(
        ConfigValue configuration) {
        ConfigType state = configuration.ValueType;

        if (state == this.SplineSchema) {
            var colors = PackedColor.BaseColors.FromArray(
                configuration.GetChild("colors", false));

            var coords = configuration.GetChild("coords", false);

            var list = coords.IsNull ? null : coords.Elements;

            // One color becomes a solid ramp unless coords gives a nonzero first position; e.g.
            // colors [c] with coords [5] falls through to a one-stop ColorRamp at 5.
            if (colors.Length == 1) {
                if (list == null || (list.Count >= 1 &&
                    list.GetAt(0).AsNumber == 0)) {
                    return ColorRamp.FromColor(colors[0]);
                }
            }

            // Two colors become a range whose bounds default to 0 and 1 when coords is missing or
            // too short.
            if (colors.Length == 2) {
                return ColorRamp.FromRange(colors[0], colors[1],
                    list != null && list.Count >= 1 ? 
                    list.GetAt(0).AsNumber : 0d,
                    list != null && list.Count >= 2 ?
                    list.GetAt(1).AsNumber : 1d);
            }

            var ramp = new ColorRamp(colors.Length);

            for (int i = 0; i < colors.Length; i++) {
                // Without coords, positions are the indices 0, 1, 2 and so on, matching
                // ColorRamp.ToConfigValue, which omits coords in that case.
                ramp.Append(list == null ? i : list.GetAt(i).AsNumber,
                    colors[i]);
            }

            return ramp;
        }
        else if (state == this.TransformSchema) {
            // The child ramp is built first, then scale and offset are applied through Transform.
            var ramp = this.FromChild(configuration, "ramp");

            var scale = configuration.GetNumber("scale");

            var offset = configuration.GetNumber("offset");

            return ramp.Transform(offset, scale);
        }
        else if (state == this.NameSchema) {
            var name = configuration.GetString("name", false);

            if ("earth".Equals(name)) {
                return ColorRamp.Earth;
            }
            else if ("mars".Equals(name)) {
                return ColorRamp.Mars;
            }
            else if ("mask".Equals(name)) {
                return ColorRamp.Mask;
            }
            else if ("moon".Equals(name)) {
                return ColorRamp.Moon;
            }
            else if ("outline".Equals(name)) {
                return ColorRamp.Outline;
            }
            else if ("planet".Equals(name)) {
                return ColorRamp.Planet;
            }
            else if ("pluto".Equals(name)) {
                return ColorRamp.Pluto;
            }

            // An unrecognized name is reported and null is returned.
            TinmanException.ReportUnknownItem("ColorRamp_Config.DoFromValue",
                "name", name);

            return null;
        }
        else if (state == this.TintSchema) {
            var ramp = this.FromChild(configuration, "ramp");
            var color = PackedColor.BaseColors.FromChild(
                configuration, "color");

            return ramp.Tint(color);
        }

        return base.Deserialize(configuration);
    }
    #endregion

    #region ZInitDefaults
    [Constructor]
    public ColorRampConfig() {
        // The root schema is built first because every other schema extends it, and the transform
        // and tint schemas use it as their ramp field type; RampNames likewise comes before
        // NameSchema, which uses it.
        this.schema = 
            ClassType.NewBuilder("Tinman.Color.Ramp", (TinmanModule)TerrainCacheConfig.Instance).
            Abstract().
            Factory(this).
            Build();

        this.SplineSchema = ClassType.NewBuilder("Tinman.Color.Ramp.Spline", (TinmanModule)TerrainCacheConfig.Instance).Extends(this.schema).
            Field("colors",
            (ConfigType)PackedColor.BaseColors.Name.ToArrayType(),
            "# != null").
            Field("coords",
            (ConfigType)ConfigType.Number.ToArrayType(),
            null as ConfigValue,
            null as string).
            Build();

        // scale defaults to one and carries a nonzero constraint, and offset defaults to zero, so
        // omitting both gives the identity transform.
        this.TransformSchema = ClassType.NewBuilder("Tinman.Color.Ramp.Transform", (TinmanModule)TerrainCacheConfig.Instance).Extends(this.schema).
            Field("ramp", (ConfigType)this.schema, "# != null").
            Field("scale", ConfigType.Number, ConfigValue.OneValue, "# != 0").
            Field("offset", ConfigType.Number, ConfigValue.ZeroValue, null as string).
            Build();

        this.RampNames = EnumType.Create("Tinman.Color.Ramps", (TinmanModule)TerrainCacheConfig.Instance).
            Member("Earth", "earth").Member("Mars", "mars").
            Member("Mask", "mask").Member("Moon", "moon").
            Member("Outline", "outline").Member("Planet", "planet").
            Member("Pluto", "pluto").
            Build();

        this.NameSchema =
            ClassType.NewBuilder("Tinman.Color.Ramp.Name", (TinmanModule)TerrainCacheConfig.Instance).
            Extends(this.schema).
            Field("name",
                (ConfigType)this.RampNames,
                null as string).
            Build();

        this.TintSchema = ClassType.NewBuilder("Tinman.Color.Ramp.Tint", (TinmanModule)TerrainCacheConfig.Instance).
            Extends(this.schema).
            Field("ramp",
                (ConfigType)this.schema,
                "# != null").
            Field("color", (INamed)PackedColor.BaseColors,
            null as string).
            Build();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Shared configurator used by ColorRamp.Descriptor and by both ToConfigValue paths.
    /// </summary>
    internal static readonly SingletonBase<ColorRampConfig> Instance = new DefaultSingleton<ColorRampConfig>();
    #endregion
}
