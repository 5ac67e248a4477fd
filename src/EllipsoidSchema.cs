/// <summary>
/// Configuration binder for Ellipsoid. It declares the attribute schema, requires a semi-major axis
/// on nodes without an id, and turns such nodes into Ellipsoid instances through the constructor,
/// which applies sphere folding and the metre default.
/// </summary>
internal sealed class EllipsoidSchema :
    GeoObjectConfigurator<Ellipsoid>
{
    #region Constructor & Destructor

    [Constructor]
    public EllipsoidSchema()
    {
        geoSchema = BuildSchema("Solvedex.Georef.Ellipsoid").
                    Attribute("semiMajorAxis", ConfigType.Real, ConfigValue.ZeroValue, "# >= 0").
                    Attribute("semiMinorAxis", ConfigType.Real, ConfigValue.ZeroValue, "# >= 0").
                    Attribute("inverseFlattening", ConfigType.Real, ConfigValue.ZeroValue, null).
                    Attribute("unit", UnitOfMeasure.Descriptor, null, null).
                    Build();
    }

    #endregion

    #region Protected methods

    public override void Apply(
        ConfigValue         node,
        ErrorCollector      errors)
    {
        base.Apply(node, errors);

        if (ReferenceEquals(node.ValueType, geoSchema))
        {
            // A node with an id is left unchecked here. Only nodes without one must give a
            // semi-major axis, and its zero default counts as missing.
            if (!node.GetChild("id", false).IsNull)
                return;

            if (node.GetNumber("semiMajorAxis") == 0)
                errors.Add(ConfigMessageFactory.Required());
        }
    }

    protected override Ellipsoid Deserialize(
        ConfigValue         node)
    {
        if (!ReferenceEquals(node.ValueType, geoSchema))
            return base.Deserialize(node);

        {
            // An object that ReadObject already resolves from the node is returned in place of a
            // new instance.
            if (ReadObject(node, null) is Ellipsoid ell)
                return ell;
        }

        double  semiMajorAxis     = node.GetNumber("semiMajorAxis");
        double  semiMinorAxis     = node.GetNumber("semiMinorAxis");
        double  inverseFlattening = node.GetNumber("inverseFlattening");
        var     unit              = UnitOfMeasure.Descriptor.Read(node, "unit");
        string  name              = node.GetString("name", false);

        return new Ellipsoid(
                semiMajorAxis:      semiMajorAxis,
                semiMinorAxis:      semiMinorAxis,
                inverseFlattening:  inverseFlattening,
                unit:               unit,
                name:               name);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Shared instance, also reached through Ellipsoid.Provider and Ellipsoid.ToConfigValue.
    /// </summary>
    internal static readonly SingletonBase<EllipsoidSchema> Holder = new DefaultSingleton<EllipsoidSchema>();

    #endregion
}
