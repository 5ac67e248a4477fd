/*
 * Models a reference ellipsoid from a semi-major axis plus either a semi-minor axis or an inverse
 * flattening, in a length unit that defaults to metre. From these stored values it derives
 * flattening, eccentricity, the curvature radii and the authalic radius. A zero in the semi-minor
 * or inverse-flattening field means that value was not given, and the constructor clears both for
 * a sphere, so the derived properties branch on those zeros. Encode and Decode move the four
 * fields through a binary stream, while ToConfigValue and EllipsoidSchema map them to and from
 * configuration nodes. Static fields supply a set of predefined ellipsoids.
 */
using System;

[Singleton]
internal sealed class Ellipsoid :
    GeoObject
{
    #region Constructor & Destructor

    public Ellipsoid(
        double          semiMajorAxis,
        double          semiMinorAxis     = 0, 
        double          inverseFlattening = 0,
        UnitOfMeasure   unit              = null, 
        string          name              = null) :
            base(EllipsoidTypeDescriptor, TokenKind.Object, false, name)
    {
        // A null unit becomes metre, so every instance built here has a non-null unit; WithUnit
        // and Equals call methods on it.
        unit ??= UnitOfMeasure.Metre;

        // Because && binds tighter than ||, the shape is a sphere when neither a minor axis nor an
        // inverse flattening is given, or when both axes match; for example, (6370997, 0, 0) and
        // (6378137, 6378137, 0) both fold.
        var foldEllipsoid = 
                    semiMinorAxis    == 0 && 
                    inverseFlattening == 0 ||
                    semiMajorAxis == semiMinorAxis;
        wSemiMajorAxis    = semiMajorAxis;
        // Clearing both fields for a sphere makes Flattening return 0 and keeps IsSphere true.
        // Otherwise the caller's values are stored as given, and when both are nonzero Flattening
        // uses the inverse flattening.
        wSemiMinorAxis    = foldEllipsoid ? 0 : semiMinorAxis;
        wInverseFlattening = foldEllipsoid ? 0 : inverseFlattening;
        wUnit = unit;
    }

    /// <summary>
    /// The fields stay zero and the unit null until Decode sets them.
    /// </summary>
    [Constructor]
    public Ellipsoid() :
            base(EllipsoidTypeDescriptor, TokenKind.Object, false)
    {
    }

    #endregion

    #region Protected methods

    protected override int ComputeHash(
         int hash)
    {
        // Only the unit is mixed in beyond the base hash. The axis and flattening doubles stay
        // out, so the hash cannot disagree with the MathUtil.AreEqual comparisons in Equals,
        // whatever tolerance those apply.
        hash = base.ComputeHash(hash);
        hash = HashCodeCombiner.CombineObject(wUnit, hash);
        return hash;
    }

    public override ISerializable Decode(
        int                 version,
        BinaryStream2       reader)
    {
        base.Decode(version, reader);
        
        // Fields are read in the order Encode writes them, after the base data. They are stored
        // raw without the constructor's folding, since Encode writes values that were already
        // folded at construction.
        wSemiMajorAxis    = reader.ReadDouble();
        wSemiMinorAxis    = reader.ReadDouble();
        wInverseFlattening = reader.ReadDouble();
        wUnit             = (UnitOfMeasure) reader.ReadObject();
        return this;
    }

    public override void Encode(
        int                 version,
        BinaryStream2       writer)
    {
        base.Encode(version, writer);

        // This order (major axis, minor axis, inverse flattening, unit) is the stream layout
        // Decode relies on; changing one side alone would misread every later value.
        writer.WriteDouble(wSemiMajorAxis);
        writer.WriteDouble(wSemiMinorAxis);
        writer.WriteDouble(wInverseFlattening);
        writer.WriteObject(wUnit);
    }

    #endregion

    #region Public methods

    public override ConfigValue ToConfigValue()
    {
        // The node is built from the schema prototype with all three numbers written even when
        // zero, so a reader sees the same not-given markers the instance holds.
        var value = EllipsoidSchema.Holder.GetInstance().geoSchema.GetPrototype().NewInstance().
                    SetConfigured("id", GeoObjectRef.Create(this)).
                    SetString("name", Name).
                    SetNumber("semiMajorAxis", wSemiMajorAxis).
                    SetNumber("semiMinorAxis", wSemiMinorAxis).
                    SetNumber("inverseFlattening", wInverseFlattening).
                    Resolve(this);

        // The unit is written only when it differs from metre, which is what the constructor
        // substitutes for a null unit.
        if (!UnitOfMeasure.Metre.Equals(wUnit))
            value.SetConfigured("unit", wUnit);

        return value;
    }

    public override bool Equals(
        INamedItem      other)
    {
        if (!(other is Ellipsoid candidate))
            return false;

        // Numbers are compared through MathUtil.AreEqual rather than ==, then the unit, then the
        // base class's own checks. The same shape in two units therefore compares unequal unless
        // UnitOfMeasure.Equals matches the units.
        return MathUtil.AreEqual(wSemiMajorAxis, candidate.wSemiMajorAxis) &&
            MathUtil.AreEqual(wSemiMinorAxis, candidate.wSemiMinorAxis) &&
            MathUtil.AreEqual(wInverseFlattening, candidate.wInverseFlattening) &&
               wUnit.Equals(candidate.wUnit) &&
                base.Equals(other);
    }

    [HotPath]
    public double DegreeLength(
        UnitOfMeasure   unit = null)
    {
        // The authalic sphere's circumference 2πR is divided by a full 360-degree turn converted
        // into unit. With degrees and WGS84 (R ≈ 6371007.2 m), this gives about 111195 m per
        // degree.
        return AuthalicRadius * (2 * Math.PI) / UnitOfMeasure.Degree.ConvertTo(360, unit);
    }

    [HotPath]
    public double MeridionalRadius(
        double          latitude)
    {
        // A sphere has zero eccentricity, and both curvature radii then equal the semi-major axis,
        // so the shortcut skips the sine and root.
        var es = EccentricitySquared;
        if (es == 0)
            return wSemiMajorAxis;

        var s = MathUtil.Sin(latitude);
        // Meridian radius M = a(1-e²)/(1-e² sin²φ)^1.5. At the equator sin is 0 and w is 1, so
        // WGS84 gives 6378137 × (1 - 0.00669438) ≈ 6335439 m, growing toward the poles.
        var w = 1 - es * s * s;

        return wSemiMajorAxis * (1 - es) / MathUtil.Sqrt(w * w * w);
    }

    [HotPath]
    public double PrimeVerticalRadius(
        double          latitude)
    {
        var es = EccentricitySquared;
        if (es == 0)
            return wSemiMajorAxis;

        var s = MathUtil.Sin(latitude);

        // Prime vertical radius N = a/√(1-e² sin²φ). It equals a at the equator and grows to
        // a/√(1-e²), about 6399594 m for WGS84, at the poles.
        return wSemiMajorAxis / MathUtil.Sqrt(1 - es * s * s);
    }

    [HotPath]
    public Ellipsoid WithUnit(
        UnitOfMeasure   unit)
    {
        // A matching unit returns this same instance instead of a copy.
        if (unit.Equals(wUnit))
            return this;

        // Lengths scale by the ratio of the two unit factors, while inverse flattening, being a
        // ratio, carries over unchanged. A zero minor axis stays zero, so the copy still derives
        // it from flattening, and the copy is unnamed because null is passed as its name.
        var rat = wUnit.Factor / unit.Factor;

        return new Ellipsoid(
            semiMajorAxis:   wSemiMajorAxis * rat,
            semiMinorAxis:   wSemiMinorAxis * rat,
            inverseFlattening: wInverseFlattening,
            unit,
            null);
    }

    public static IBinder<Ellipsoid> Provider
    {
        get
        {
            // The schema singleton doubles as the binder that builds Ellipsoid instances from
            // configuration.
            return EllipsoidSchema.Holder.GetInstance();
        }
    }

    public double Eccentricity 
    { 
        get
        {
            var es = EccentricitySquared;
            return Math.Sqrt( es );
        }
    }

    public double EccentricitySquared 
    {
        get
        {
            // The absolute value keeps e² = f(2 - f) non-negative when flattening is negative, as
            // with a minor axis longer than the major. For WGS84, f ≈ 0.0033528 gives e² ≈
            // 0.0066944.
            var f = MathUtil.Abs(Flattening);
            return f * (2 - f);
        }
    }

    public double Flattening 
    {
        get 
        {
            // Inverse flattening wins when set. A zero minor axis without it means a sphere;
            // otherwise f comes from the axes, for Clarke 1866 (6378206.4 - 6356583.8) / 6378206.4
            // ≈ 0.0033901.
            if (wInverseFlattening != 0)
                return 1 / wInverseFlattening;
            
            if (wSemiMinorAxis == 0)
                return 0;
            
            return (wSemiMajorAxis - wSemiMinorAxis) / wSemiMajorAxis;
        }
    }

    public bool IsSphere 
    {
        get
        {
            // Mirrors the constructor's folding test, so it is true for every shape the
            // constructor folded into a sphere.
            return wSemiMinorAxis == wSemiMajorAxis ||
                   wInverseFlattening == 0 && wSemiMinorAxis == 0;
        }
    }

    public Rect2d AuthalicSphere 
    {
        get
        {
            // The bounds depend only on the authalic radius, so a sphere and an ellipsoid of equal
            // surface area get the same bounds.
            return GeorefUtil.ToBounds( AuthalicRadius );
        }
    }

    public double AuthalicRadius 
    {
        get
        {
            // Despite the names, e2 holds the eccentricity e and e holds its square. The
            // expression is R = a√((1 + (1-e²)/(2e)·ln((1+e)/(1-e)))/2), written with the inverted
            // logarithm and a minus sign, and WGS84 gives about 6371007.2 m.
            var a  = wSemiMajorAxis;
            var e2 = Eccentricity;
            var e  = EccentricitySquared;

            // Zero eccentricity would divide by zero below, so a sphere returns its semi-major
            // axis.
            if (e2 == 0)
                return a;

            return a * Math.Sqrt((1 - (1 - e) / (2 * e2) * 
                        Math.Log((1-e2)/(1+e2)))/2);
        }
    }

    public double SemiMajorAxisValue 
    { 
        get
        {
            return wSemiMajorAxis;
        }
    }
    
    public double SemiMinorAxisValue
    {
        get
        {
            // A stored minor axis is returned as given. Otherwise it is derived as a(1 - f), which
            // is a for a sphere and about 6356752.3 m for WGS84.
            if (wSemiMinorAxis != 0)
                return wSemiMinorAxis;

            var f = Flattening;

            return wSemiMajorAxis * ( 1 - f );
        }
    }

    public UnitOfMeasure UnitValue 
    {
        get
        {
            return wUnit;
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Static initializers run in declaration order, so this must stay above the predefined
    /// ellipsoids; otherwise their constructors would pass null to the base class.
    /// </summary>
    public static readonly ReadContext EllipsoidTypeDescriptor =
        new ComponentFormatOf<Ellipsoid>("Ellipsoid", 43);

    /// <summary>
    /// Most predefined ellipsoids are given as semi-major axis and inverse flattening in metres,
    /// with the minor axis left at zero to be derived.
    /// </summary>
    public static readonly Ellipsoid Airy1830 =
        new Ellipsoid(
            semiMajorAxis:      6377563.396,
            semiMinorAxis:      0,
            inverseFlattening:  299.3249646,
            null,
            "Airy 1830");

    public static readonly Ellipsoid AiryModified1849 =
        new Ellipsoid(
            semiMajorAxis:      6377340.189,
            semiMinorAxis:      0,
            inverseFlattening:  299.3249646,
            null,
             "Airy Modified 1849");

    public static readonly Ellipsoid AustralianNationalSpheroid =
        new Ellipsoid(
            semiMajorAxis:      6378160,
            semiMinorAxis:      0,
            inverseFlattening:  298.25,
            null,
            "Australian National Spheroid");

    public static readonly Ellipsoid AverageTerrestrialSystem1977 =
        new Ellipsoid(
            semiMajorAxis:      6378135,
            semiMinorAxis:      0,
            inverseFlattening:  298.257,
            null,
            "Average Terrestrial System 1977");

    public static readonly Ellipsoid Bessel1841 =
        new Ellipsoid(
            semiMajorAxis:      6377397.155,
            semiMinorAxis:      0,
            inverseFlattening:  299.1528128,
            null,
            "Bessel 1841");

    public static readonly Ellipsoid BesselModified =
        new Ellipsoid(
            semiMajorAxis:      6377492.018,
            semiMinorAxis:      0,
            inverseFlattening:  299.1528128,
            null,
            "Bessel Modified");

    public static readonly Ellipsoid CGCS2000 =
        new Ellipsoid(
            semiMajorAxis:      6378137,
            semiMinorAxis:      0,
            inverseFlattening:  298.257222101,
            null,
            "CGCS2000");

    /// <summary>
    /// Given by both axes instead, so Flattening computes f from them.
    /// </summary>
    public static readonly Ellipsoid Clarke1866 =
        new Ellipsoid(
            semiMajorAxis:      6378206.4,
            semiMinorAxis:      6356583.8,
            inverseFlattening:  0,
            null,
            "Clarke 1866");

    /// <summary>
    /// With both minor axis and inverse flattening zero, this folds to a sphere of radius 6370997
    /// m.
    /// </summary>
    public static readonly Ellipsoid Clarke1866AuthalicSphere =
        new Ellipsoid(
            semiMajorAxis:      6370997,
            semiMinorAxis:      0,
            inverseFlattening:  0,
            null,
            "Clarke 1866 Authalic Sphere");

    public static readonly Ellipsoid Clarke1880Arc =
        new Ellipsoid(
            semiMajorAxis:      6378249.145,
            semiMinorAxis:      0,
            inverseFlattening:  293.4663077,
            null,
            "Clarke 1880 (Arc)");

    public static readonly Ellipsoid Clarke1880Benoit =
        new Ellipsoid(
            semiMajorAxis:      6378300.789,
            semiMinorAxis:      6356566.435,
            0,
            null,
             "Clarke 1880 (Benoit)");

    public static readonly Ellipsoid Clarke1880IGN =
        new Ellipsoid(
            6378249.2,
            6356515,
            0,
            null,
            "Clarke 1880 (IGN)");

    /// <summary>
    /// Axes are in feet, so the curvature and authalic radii of this instance come out in feet too;
    /// WithUnit(UnitOfMeasure.Metre) rescales them.
    /// </summary>
    public static readonly Ellipsoid Clarke1880InternationalFoot =
        new Ellipsoid(
            semiMajorAxis:      20926202,
            semiMinorAxis:      20854895,
            0,
            UnitOfMeasure.Foot,
            "Clarke 1880 (international foot)");

    public static readonly Ellipsoid Clarke1880RGS =
        new Ellipsoid(
            semiMajorAxis:      6378249.145,
            semiMinorAxis:      0,
            inverseFlattening:  293.465,
            null,
            "Clarke 1880 (RGS)");

    public static readonly Ellipsoid Clarke1880SGA1922 =
        new Ellipsoid(
            semiMajorAxis:      6378249.2,
            semiMinorAxis:      0,
            inverseFlattening:  293.46598,
            null,
            "Clarke 1880 (SGA 1922)");

    public static readonly Ellipsoid Danish1876 =
        new Ellipsoid(
            semiMajorAxis:      6377019.27,
            semiMinorAxis:      0,
            inverseFlattening:  300,
            null, 
            "Danish 1876");
    public static readonly Ellipsoid Everest1830Adjustment1937 =
        new Ellipsoid(
            semiMajorAxis:      6377276.345,
            semiMinorAxis:      0,
            inverseFlattening:  300.8017,
            null,
            "Everest 1830 (1937 Adjustment)");

    public static readonly Ellipsoid Everest1830Definition1962 =
        new Ellipsoid(
            semiMajorAxis:      6377301.243,
            semiMinorAxis:      0,
            inverseFlattening:  300.8017255,
            null,
            "Everest 1830 (1962 Definition)");

    public static readonly Ellipsoid Everest1830Definition1967 =
        new Ellipsoid(
            semiMajorAxis:      6377298.556,
            semiMinorAxis:      0,
            inverseFlattening:  300.8017,
            null,
            "Everest 1830 (1967 Definition)");

    public static readonly Ellipsoid Everest1830Definition1975 =
        new Ellipsoid(
            semiMajorAxis:      6377299.151,
            semiMinorAxis:      0,
            inverseFlattening:  300.8017255,
            null,
            "Everest 1830 (1975 Definition)");

    public static readonly Ellipsoid Everest1830Modified =
        new Ellipsoid(
            semiMajorAxis:      6377304.063,
            semiMinorAxis:      0,
            inverseFlattening:  300.8017,
            null,
            "Everest 1830 Modified");

    public static readonly Ellipsoid Everest1830RSO1969 =
        new Ellipsoid(
            semiMajorAxis:      6377295.664,
            semiMinorAxis:      0,
            inverseFlattening:  300.8017,
            null,
            "Everest 1830 (RSO 1969)");

    public static readonly Ellipsoid GEM10C =
        new Ellipsoid(
            semiMajorAxis:      6378137,
            semiMinorAxis:      0,
            inverseFlattening:  298.257223563,
            null,
            "GEM 10C");

    public static readonly Ellipsoid GRS1967 =
        new Ellipsoid(
            semiMajorAxis:      6378160,
            semiMinorAxis:      0,
            inverseFlattening:  298.247167427,
            null,
            "GRS 1967");

    public static readonly Ellipsoid GRS1967Modified =
        new Ellipsoid(
            semiMajorAxis:      6378160,
            semiMinorAxis:      0,
            inverseFlattening:  298.25,
            null,
            "GRS 1967 Modified");

    public static readonly Ellipsoid GRS1980 =
        new Ellipsoid(
            semiMajorAxis:      6378137,
            semiMinorAxis:      0,
            inverseFlattening:  298.257222101,
            null,
            "GRS 1980");

    public static readonly Ellipsoid GRS1980AuthalicSphere =
        new Ellipsoid(
            semiMajorAxis:      6371007,
            semiMinorAxis:      0,
            inverseFlattening:  0,
            null,
            "GRS 1980 Authalic Sphere");

    public static readonly Ellipsoid GSK2011 =
        new Ellipsoid(
            semiMajorAxis:      6378136.5,
            semiMinorAxis:      0,
            inverseFlattening:  298.2564151,
            null,
            "GSK-2011");

    public static readonly Ellipsoid Helmert1906 =
        new Ellipsoid(
            semiMajorAxis:      6378200,
            semiMinorAxis:      0,
            inverseFlattening:  298.3,
            null,
            "Helmert 1906");

    public static readonly Ellipsoid Hough1960 =
        new Ellipsoid(
            semiMajorAxis:      6378270,
            semiMinorAxis:      0,
            inverseFlattening:  297.0,
            null,
            "Hough 1960");

    public static readonly Ellipsoid Hughes1980 =
        new Ellipsoid(
            semiMajorAxis:      6378273,
            semiMinorAxis:      6356889.449,
            0,
            null,
            "Hughes 1980");

    public static readonly Ellipsoid IAG1975 =
        new Ellipsoid(
            semiMajorAxis:      6378140,
            semiMinorAxis:      0,
            inverseFlattening:  298.257,
            null,
            "IAG 1975");

    public static readonly Ellipsoid IndonesianNationalSpheroid =
        new Ellipsoid(
            semiMajorAxis:      6378160,
            semiMinorAxis:      0,
            inverseFlattening:  298.247,
            null,
            "Indonesian National Spheroid");

    public static readonly Ellipsoid International1924 =
        new Ellipsoid(
            semiMajorAxis:      6378388,
            semiMinorAxis:      0,
            inverseFlattening:  297.0,
            null,
            "International 1924");

    public static readonly Ellipsoid International1924AuthalicSphere =
        new Ellipsoid(
            semiMajorAxis:      6371228,
            semiMinorAxis:      0,
            inverseFlattening:  0,
            null,
            "International 1924 Authalic Sphere");

    public static readonly Ellipsoid Krassowsky1940 =
        new Ellipsoid(
            semiMajorAxis:      6378245,
            semiMinorAxis:      0,
            inverseFlattening:  298.3,
            null,
            "Krassowsky 1940");

    public static readonly Ellipsoid NWL9D =
        new Ellipsoid(
            semiMajorAxis:      6378145,
            semiMinorAxis:      0,
            inverseFlattening:  298.25,
            null,
            "NWL 9D");

    public static readonly Ellipsoid OSU86F =
        new Ellipsoid(
            semiMajorAxis:      6378136.2,
            semiMinorAxis:      0,
            inverseFlattening:  298.257223563,
            null,
            "OSU86F");

    public static readonly Ellipsoid OSU91A =
        new Ellipsoid(
            semiMajorAxis:      6378136.3,
            semiMinorAxis:      0,
            inverseFlattening:  298.257223563,
            null,
            "OSU91A");

    public static readonly Ellipsoid Plessis1817 =
        new Ellipsoid(
            semiMajorAxis:      6376523,
            semiMinorAxis:      0,
            inverseFlattening:  308.64,
            null,
            "Plessis 1817");

    public static readonly Ellipsoid PZ90 =
        new Ellipsoid(
            semiMajorAxis:      6378136,
            semiMinorAxis:      0,
            inverseFlattening:  298.257839303,
            null,
            "PZ-90");    
    
    public static readonly Ellipsoid Struve1860 =
        new Ellipsoid(
            semiMajorAxis:      6378298.3,
            semiMinorAxis:      0,
            inverseFlattening:  294.73,
            null,
            "Struve 1860"); 

    public static readonly Ellipsoid WarOffice =
        new Ellipsoid(
            semiMajorAxis:      6378300,
            semiMinorAxis:      0,
            inverseFlattening:  296.0,
            null,
            "War Office");    

    public static readonly Ellipsoid WGS72 =
        new Ellipsoid(
            semiMajorAxis:      6378135,
            semiMinorAxis:      0,
            inverseFlattening:  298.26,
            null,
            "WGS 72");    

    public static readonly Ellipsoid WGS84 =
        new Ellipsoid(
            semiMajorAxis:      6378137,
            semiMinorAxis:      0,
            inverseFlattening:  298.257223563,
            null,
            "WGS 84");    

    public static readonly Ellipsoid Zach1812 =
        new Ellipsoid(
            semiMajorAxis:      6376045,
            semiMinorAxis:      0,
            inverseFlattening:  310,
            null,
            "Zach 1812");   

    /// <summary>
    /// A zero here or in the minor axis means the value was not given; both zero marks a sphere.
    /// </summary>
    private double             wInverseFlattening;
    private double             wSemiMajorAxis;
    private double             wSemiMinorAxis;
    /// <summary>
    /// Set to metre when null at construction, or replaced by Decode.
    /// </summary>
    private UnitOfMeasure      wUnit;

    #endregion
}
