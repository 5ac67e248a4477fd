using System;

/// <summary>
/// An immutable object representing a coordinate system, defined by a datum, an optional
/// projection, an optional vertical datum and the units of each. A coordinate system
/// without a datum is a local coordinate system. Transforms into the coordinates of this
/// system are created with CreateTransform. Since coordinate systems are immutable, they
/// are highly reusable and can be shared across multiple geographies.
/// </summary>
[Singleton]
internal sealed class CoordinateSystem : GeoObject
{

    #region Fields
    #region Static
    /// <summary>
    /// The flags binder is built lazily on first use through CreateFlagsFactory.
    /// </summary>
    private static readonly SingletonBase<IBinder<LayerFlags>> flagsFactory
        = new FactorySingleton<IBinder<LayerFlags>>( new FactoryMethod<IBinder<LayerFlags>>( CreateFlagsFactory ) );

    public static readonly ReadContext Descriptor
        = new ComponentFormatOf<CoordinateSystem>( "CoordinateSystem", 38 );

    #endregion Static

    /// <summary>
    /// Having no datum and no projection, this is a local system whose local unit defaults to
    /// metres.
    /// </summary>
    public static readonly CoordinateSystem Empty = new CoordinateSystem( null, null, null, null, null, null, null, LayerFlags.None, null );

    public static readonly CoordinateSystem PseudoMercator = CreatePseudoMercator();

    /// <summary>
    /// A sphere of radius 1,737,400 m with zero flattening values and a prime meridian at 0.
    /// </summary>
    public static readonly CoordinateSystem MoonME = new CoordinateSystem( new Datum( new Ellipsoid(
        1.7374e+06, 0.0, 0.0, (UnitOfMeasure)null, (string)null ), new Meridian( 0.0, (UnitOfMeasure)null, (string)null ),
        "Moon ME (DE421)" ), null, null, null, null, null, null, LayerFlags.None, null );

    public static readonly CoordinateSystem WGS84 = new CoordinateSystem( Datum.Wgs84, null, null, null, null, null,
        null, LayerFlags.None, "WGS 84" );

    private LayerFlags flags;
    private Datum geographic;
    private UnitOfMeasure geographicUnit;
    private UnitOfMeasure localUnit;
    private IBindingLookup projection;
    private UnitOfMeasure projectedUnit;
    private VerticalDatum elevation;
    private UnitOfMeasure verticalUnit;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Units are normalised here so that equal systems compare equal whatever defaults the caller
    /// passed: a unit is cleared when its part is absent and defaulted when its part is present.
    /// </summary>
    public CoordinateSystem( Datum geographic, IBindingLookup projection = null, VerticalDatum elevation = null,
        UnitOfMeasure geographicUnit = null, UnitOfMeasure projectedUnit = null, UnitOfMeasure verticalUnit = null, UnitOfMeasure localUnit = null,
        LayerFlags flags = LayerFlags.None, String name = null )
        : base( Descriptor, TokenKind.CoordinateSystem, false, name )
    {
        this.geographic = geographic;
        this.projection = projection;

        this.elevation = elevation;

        // Without a datum there is no geographic unit; with one, degrees are the default.
        if( geographic == null )
            geographicUnit = null;
        else if( geographicUnit == null )
            geographicUnit = UnitOfMeasure.Degree;

        // Without a projection there is no projected unit; with one, metres are the default.
        if( projection == null )
            projectedUnit = null;
        else if( projectedUnit == null )
            projectedUnit = UnitOfMeasure.Metre;

        // The vertical unit always defaults to metres, even with no vertical datum.
        if( verticalUnit == null )
            verticalUnit = UnitOfMeasure.Metre;

        // The local unit is kept only when there is neither a datum nor a projection, defaulting
        // to metres.
        if( geographic != null || projection != null )
            localUnit = null;
        else if( localUnit == null )
            localUnit = UnitOfMeasure.Metre;

        this.geographicUnit = geographicUnit;
        this.projectedUnit = projectedUnit;
        this.verticalUnit = verticalUnit;

        this.localUnit = localUnit;

        this.flags = flags;
    }

    /// <summary>
    /// Used when reading from storage; every field is filled in by ReadState afterwards.
    /// </summary>
    [Constructor]
    public CoordinateSystem()
        : base( Descriptor, TokenKind.CoordinateSystem, false )
    {
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Units equal to their defaults are written as null, so the configuration stays minimal and
    /// reads back to the same values through the constructor defaults.
    /// </summary>
    public override ConfigValue ToConfigValue()
    {
        UnitOfMeasure geoUnit = geographicUnit;
        if( UnitOfMeasure.Degree.Equals( (INamedItem)geoUnit ) )
            geoUnit = null;

        UnitOfMeasure projUnit = projectedUnit;
        if( UnitOfMeasure.Metre.Equals( (INamedItem)projUnit ) )
            projUnit = null;

        UnitOfMeasure vertUnit = verticalUnit;
        if( UnitOfMeasure.Metre.Equals( (INamedItem)vertUnit ) )
            vertUnit = null;

        UnitOfMeasure locUnit = localUnit;
        if( UnitOfMeasure.Metre.Equals( (INamedItem)locUnit ) )
            locUnit = null;

        return CoordSysFactory.SchemaRegistry.GetInstance().geoSchema.DefaultValue().NewInstance()
            .SetConfigured( "id", (IFactory)GeoObjectRef.Of( (INamedItem)this ) )
            .SetString( "name", Name )
            .SetConfigured( "geographic", (IFactory)geographic )
            .SetConfigured( "projection", (IFactory)projection )
            .SetConfigured( "vertical", (IFactory)elevation )
            .SetConfigured( "geographicUnit", (IFactory)geoUnit )
            .SetConfigured( "projectionUnit", (IFactory)projUnit )
            .SetConfigured( "verticalUnit", (IFactory)vertUnit )
            .SetConfigured( "localUnit", (IFactory)locUnit )
            .SetChild( "flags", FlagsFactory.ToValue( flags ) )
            .Resolve( this );
    }

    #region Public

    public static IBinder<CoordinateSystem> Factory => CoordSysFactory.SchemaRegistry.GetInstance();

    public static IBinder<LayerFlags> FlagsFactory => flagsFactory.GetInstance();

    /// <summary>
    /// Gets the extent of the datum of this coordinate system, or an empty rectangle if
    /// this is a local coordinate system.
    /// </summary>
    public Rect2d Axes => geographic != null ? geographic.Extent : Rect2d.Empty;

    public LayerFlags Flags => flags;

    /// <summary>
    /// Gets the datum of this coordinate system, or null if this is a local coordinate system.
    /// </summary>
    public Datum Geographic => geographic;

    /// <summary>
    /// Returns the length of one geographic unit on the ellipsoid for a geographic coordinate
    /// system, or 1.0 otherwise.
    /// </summary>
    public double Scale
    {
        get
        {
            if( !IsGeographic )
                return 1.0;
            // The length of one geographic unit, taken from the ellipsoid, so geographic
            // coordinates can be compared with linear distances.
            return geographic.Ellipsoid.DegreeLength( geographicUnit );
        }
    }

    /// <summary>
    /// Gets the unit of measure of geographic coordinates (ex. degrees), or null if this
    /// coordinate system has no datum.
    /// </summary>
    public UnitOfMeasure GeographicUnit => geographicUnit;

    /// <summary>
    /// Returns the unit of the primary coordinates of this coordinate system: the local unit,
    /// the projection unit or the unit of the ellipsoid.
    /// </summary>
    public UnitOfMeasure PrimaryUnit
    {
        get
        {
            // An empty system returns its local unit, which is null if a projection is present
            // without a datum.
            if( IsEmpty )
                return LocalUnit;
            if( IsProjected )
                return ProjectionUnit;
            if( IsGeographic )
                return geographic.Ellipsoid.UnitValue;
            return UnitOfMeasure.Metre;
        }
    }

    /// <summary>
    /// Returns true if this coordinate sytem is a geographic coordinate system
    /// (defines latitude and longitude) without a projection.
    /// </summary>
    public bool IsGeographic => geographic != null && projection == null;

    /// <summary>
    /// Returns true if this coordinate system has no datum.
    /// </summary>
    public bool IsEmpty => geographic == null;

    /// <summary>
    /// Returns true if this coordinate system has both a datum and a projection.
    /// </summary>
    public bool IsProjected => geographic != null && projection != null;

    /// <summary>
    /// Gets the unit of local coordinates of this coordinate system, or null if this
    /// coordinate system has a datum or a projection.
    /// </summary>
    public UnitOfMeasure LocalUnit => localUnit;

    public IBindingLookup Projection => projection;

    /// <summary>
    /// Gets the unit of measure of projected coordinates (ex. meters or feet).
    /// </summary>
    public UnitOfMeasure ProjectionUnit => projectedUnit;

    public VerticalDatum Vertical => elevation;

    /// <summary>
    /// Gets the unit of measure of the vertical (elevation) coordinates of this coordinate system.
    /// </summary>
    public UnitOfMeasure VerticalUnit => verticalUnit;

    /// <summary>
    /// Despite its name, this returns a WKT parser over the given text, not an operation.
    /// </summary>
    [Factory]
    public static CoordinateSystemWktParser CreateCoordinateOperation( string text, IItemCatalog catalog = null, IBindingLookup projection = null )
    {
        return new CoordinateSystemWktParser( text, catalog, projection );
    }

    /// <summary>
    /// Returns a transform which converts from geographic coordinates (longitude, latitude)
    /// to this coordinate system.
    /// </summary>
    /// <returns>A coordinate transform into the coordinates of this coordinate system.</returns>
    /// <exception cref="GeorefException"></exception>
    public IRangeValue CreateTransform()
    {
        IRangeValue result;

        // The projection is looked up with the ellipsoid converted to the projected unit, so the
        // transform produces coordinates in that unit. A projection without a datum makes
        // geographic null here and fails on dereference rather than with a GeorefException.
        if( projection != null )
        {
            result = projection.Lookup( geographic.Ellipsoid.WithUnit( projectedUnit ) );
        }
        else if( geographic != null )
        {
            result = new UnitScaledProjection( geographicUnit );
        }
        else
        {
            throw GeorefException.Create( "CoordinateSystem.CreateCoordinateTransform", "coordinate system must be geographic or projected" );
        }

        // The axis flags are applied to whichever transform was made.
        return result.WithFlags( flags );
    }

    /// <summary>
    /// Same as CreateTransform, but returns null where no transform can be created.
    /// </summary>
    public IRangeValue TryCreateTransform()
    {
        // Only GeorefException is swallowed; any other exception still propagates.
        try
        {
            return CreateTransform();
        }
        catch( GeorefException )
        {
        }

        return null;
    }

    /// <summary>
    /// Reads state from a binary stream.
    /// </summary>
    public override ISerializable Decode( int what, BinaryStream2 archive )
    {
        // Fields must be read in exactly the order WriteState writes them; changing either side
        // breaks existing stored data.
        base.Decode( what, archive );

        geographic = (Datum)archive.ReadObject();
        geographicUnit = (UnitOfMeasure)archive.ReadObject();
        // The projection is cast to CoordinateOperation when read, so only that type round-trips
        // through binary storage.
        projection = (CoordinateOperation)archive.ReadObject();

        projectedUnit = (UnitOfMeasure)archive.ReadObject();
        elevation = (VerticalDatum)archive.ReadObject();
        verticalUnit = (UnitOfMeasure)archive.ReadObject();

        localUnit = (UnitOfMeasure)archive.ReadObject();

        // The flags are stored as a 32-bit integer after all objects.
        flags = (LayerFlags)archive.ReadInt32();

        return this;
    }

    /// <summary>
    /// Every field and the base state take part, matching the fields mixed into ComputeHashCode.
    /// </summary>
    public override bool Equals( INamedItem other )
    {
        CoordinateSystem rhs = other as CoordinateSystem;
        if( rhs == null ) return false;
        return this.flags == rhs.flags
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.geographic, (INamedItem)rhs.geographic )
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.projection, (INamedItem)rhs.projection )
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.elevation, (INamedItem)rhs.elevation )
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.geographicUnit, (INamedItem)rhs.geographicUnit )
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.projectedUnit, (INamedItem)rhs.projectedUnit )
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.verticalUnit, (INamedItem)rhs.verticalUnit )
            && EqualityHelper<INamedItem>.AreEqual( (INamedItem)this.localUnit, (INamedItem)rhs.localUnit )
            && base.Equals( other );
    }

    /// <summary>
    /// Writes state to a binary stream.
    /// </summary>
    public override void Encode( int what, BinaryStream2 archive )
    {
        base.Encode( what, archive );

        archive.WriteObject( geographic );
        archive.WriteObject( geographicUnit );
        archive.WriteObject( projection );

        archive.WriteObject( projectedUnit );
        archive.WriteObject( elevation );
        archive.WriteObject( verticalUnit );

        archive.WriteObject( localUnit );

        archive.WriteInt32( (int)flags );
    }

    /// <summary>
    /// Returns a copy of this coordinate system projected onto the given cubemap face, or this
    /// coordinate system if it has no datum.
    /// </summary>
    [HotPath]
    public CoordinateSystem WithProjection( Orientation face )
    {
        // A local system has no datum to project, so it is returned unchanged.
        if( IsGeographic || IsProjected )
        {
            // The cubemap-face projection's unit is the ellipsoid unit, and flags are reset to
            // None rather than copied.
            return new CoordinateSystem( geographic,
                (IBindingLookup)new CoordinateOperation( CoordinateOperationMethod.MethodD, (string)null ).SetParameters( LatLon.FromCubemapFace( face ) ),
                elevation, geographicUnit, geographic == null ? null : geographic.Ellipsoid.UnitValue, verticalUnit, null, LayerFlags.None, null );
        }

        return this;
    }

    /// <summary>
    /// Returns the geographic coordinate system of a projected coordinate system, or this
    /// coordinate system if it is not projected.
    /// </summary>
    [HotPath]
    public CoordinateSystem WithoutProjection()
    {
        // The result is swapped for a registered equivalent system when one exists, so callers
        // tend to get a shared instance.
        if( !IsProjected )
            return this;

        CoordinateSystem result = new CoordinateSystem( geographic, null, elevation, geographicUnit, null, verticalUnit, null, flags, null );
        return (CoordinateSystem)TransformLookupExtensions.FindAlternate( GeoRegistry.Current, (INamedItem)result );
    }

    /// <summary>
    /// Returns a copy of this coordinate system without its name and without the name of its datum.
    /// </summary>
    [HotPath]
    public CoordinateSystem Normalize()
    {
        // Returns this when there is neither a system name nor a datum name to strip, avoiding an
        // allocation.
        if( Name == null )
        {
            if( geographic == null || geographic.Name == null )
                return this;
        }

        return new CoordinateSystem( geographic == null ? null : geographic.WithoutName(), projection, elevation,
            geographicUnit, projectedUnit, verticalUnit, localUnit, flags, null );
    }

    /// <summary>
    /// Returns a copy of this coordinate system with the given vertical unit and vertical datum.
    /// </summary>
    [HotPath]
    public CoordinateSystem WithVertical( UnitOfMeasure verticalUnit = null, VerticalDatum vertical = null )
    {
        // Passing null for verticalUnit gives metres through the constructor default, not the
        // current vertical unit.
        CoordinateSystem result = new CoordinateSystem( geographic, projection, vertical, geographicUnit, projectedUnit, verticalUnit, localUnit, flags, null );
        return (CoordinateSystem)TransformLookupExtensions.FindAlternate( GeoRegistry.Current, (INamedItem)result );
    }

    #endregion Public

    #region Protected
    #endregion Protected

    #region Private

    /// <summary>
    /// Must mix in the same fields that Equals compares, so equal systems hash alike.
    /// </summary>
    protected override int ComputeHash( int hash )
    {
        hash = base.ComputeHash( hash );
        hash = HashCodeCombiner.MixInt( (int)flags, hash );
        hash = HashCodeCombiner.CombineObject( (object)geographic, hash );
        hash = HashCodeCombiner.CombineObject( (object)geographicUnit, hash );
        hash = HashCodeCombiner.CombineObject( (object)projection, hash );
        hash = HashCodeCombiner.CombineObject( (object)projectedUnit, hash );
        hash = HashCodeCombiner.CombineObject( (object)elevation, hash );
        hash = HashCodeCombiner.CombineObject( (object)verticalUnit, hash );
        hash = HashCodeCombiner.CombineObject( (object)localUnit, hash );
        return hash;
    }

    private static IBinder<LayerFlags> CreateFlagsFactory()
    {
        IBuilder<LayerFlags> builder = EnumFactory<LayerFlags>.Create( "Tinman.Georef.CoordSys.Flags", (TinmanModule)TerrainCacheConfig.Instance,
            (Equality<LayerFlags>)null, (ItemAction<LayerFlags>)null, false );
        // None is the default flag value; the names here are the names used in configuration.
        builder.AddDefault( "None", LayerFlags.None, null );
        builder.Add( "InverseXY", LayerFlags.InverseXY, null );
        builder.Add( "InverseZ", LayerFlags.InverseZ, null );
        builder.Add( "FlipXY", LayerFlags.FlipXY, null );
        return builder.Build( false, false ).WithComparer( new EnumNameComparer<LayerFlags>() );
    }

    /// <summary>
    /// Built on the WGS 84 datum with zero central meridian and zero false easting and northing.
    /// </summary>
    private static CoordinateSystem CreatePseudoMercator()
    {
        CoordinateOperation operation = new CoordinateOperation( CoordinateOperationMethod.MethodK, (string)null );
        operation.SetParameter( SlotIndex.CENTRAL_MERIDIAN, 0.0, null );
        operation.SetParameter( SlotIndex.FALSE_EASTING, 0.0, null );
        operation.SetParameter( SlotIndex.FALSE_NORTHING, 0.0, null );
        return new CoordinateSystem( Datum.Wgs84, operation, null, null, null, null, null, LayerFlags.None, "WGS 84 / Pseudo-Mercator" );
    }

    #endregion Private

    #endregion Methods
}
