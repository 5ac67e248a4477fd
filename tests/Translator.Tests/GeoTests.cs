using System;
using Xunit;

public class GeoTests
{
    [Fact]
    public void ProjectionMath_LevelsFollowTheGridSize()
    {
        // log2(2^30 / size), capped at 22: 256 gives 22 and 2^20 gives 10.
        Assert.Equal(22, ProjectionMath.ComputeLevel(256));
        Assert.Equal(22, ProjectionMath.ComputeLevel(1));
        Assert.Equal(10, ProjectionMath.ComputeLevel(1 << 20));
        // Sizes round up to a power of two, no lower than the bound (256 by default).
        Assert.Equal(512, ProjectionMath.ClampLevel(300));
        Assert.Equal(256, ProjectionMath.ClampLevel(10));
        Assert.Equal(1024, ProjectionMath.ClampLevel(0, 1000));
        Assert.Equal(1 << 30, ProjectionMath.ClampLevel(int.MaxValue));
    }

    [Fact]
    public void ProjectionMath_TransformPointWrapsClampsOrRejects()
    {
        WrapOrClamp wrap = WrapOrClamp.CreateWrapping(360);
        WrapOrClamp clamp = WrapOrClamp.Create(180);
        Point2 p = ProjectionMath.TransformPoint(new Point2(-30, 200), wrap, clamp);
        Assert.Equal(330, p.X);
        Assert.Equal(180, p.Y);
        // An exact multiple of the period maps to the maximum, not to zero.
        Assert.Equal(360, wrap.Normalize(720));
        // A coordinate outside an unclamped range rejects the whole point.
        Assert.Equal(Point2.Maximum, ProjectionMath.TransformPoint(new Point2(10, -1), wrap, WrapOrClamp.CreateNonWrapping(180)));
    }

    static CoordinateOperation Params(CoordinateOperationMethod method, double lat0 = 40, double lon0 = -100, double scale = 0.9996)
    {
        return new CoordinateOperation(method)
            .SetParameter(SlotIndex.LatitudeOfOrigin, lat0, UnitOfMeasure.Degree)
            .SetParameter(SlotIndex.CentralMeridian, lon0, UnitOfMeasure.Degree)
            .SetParameter(SlotIndex.FalseEasting, 500000)
            .SetParameter(SlotIndex.FalseNorthing, 100000)
            .SetParameter(SlotIndex.StandardParallel1, 33, UnitOfMeasure.Degree)
            .SetParameter(SlotIndex.StandardParallel2, 45, UnitOfMeasure.Degree)
            .SetParameter(SlotIndex.ScaleFactor, scale);
    }

    static void AssertRoundTrip(IRangeValue projection, double latDeg, double lonDeg, double tolerance = 1e-7)
    {
        double lat = latDeg * Math.PI / 180, lon = lonDeg * Math.PI / 180;
        Point2 en = projection.Interpolate(lat, lon);
        Assert.True(double.IsFinite(en.X) && double.IsFinite(en.Y), projection + " gave " + en.X + "," + en.Y);
        Point2 back = projection.Extrapolate(en.X, en.Y);
        Assert.True(Math.Abs(back.X - lon) < tolerance && Math.Abs(back.Y - lat) < tolerance,
            projection + ": " + back.Y * 180 / Math.PI + "," + back.X * 180 / Math.PI);
    }

    [Fact]
    public void ProjectionMethods_ForwardThenInverseReturnsThePoint_OnEllipsoidAndSphere()
    {
        var methods = new CoordinateOperationMethod[]
        {
            new AlbersMethod(), new CassiniMethod(), new EquirectangularMethod(), new LambertAzimuthalMethod(),
            new LambertConicMethod(), new LambertCylindricalMethod(), new MercatorMethod(), new ObliqueStereographicMethod(),
            new SinusoidalMethod(), new TransverseMercatorMethod(false), new PopularMercatorMethod(),
        };
        foreach (Ellipsoid ellipsoid in new[] { Ellipsoid.WGS84, Ellipsoid.GRS1980AuthalicSphere })
            foreach (var method in methods)
                AssertRoundTrip(Params(method).Lookup(ellipsoid), 42.5, -97.25);
    }

    [Fact]
    public void TransverseMercatorSouth_MeasuresSouthingFromTheFalseNorthing()
    {
        foreach (Ellipsoid ellipsoid in new[] { Ellipsoid.WGS84, Ellipsoid.GRS1980AuthalicSphere })
        {
            Point2 north = Params(new TransverseMercatorMethod(false)).Lookup(ellipsoid).Interpolate(0.8, -1.7);
            Point2 south = Params(new TransverseMercatorMethod(true)).Lookup(ellipsoid).Interpolate(0.8, -1.7);
            Assert.Equal(200000 - north.Y, south.Y, 6);
        }
    }

    [Fact]
    public void PolarStereographic_RoundTripsNearThePoleOnEllipsoidAndSphere()
    {
        foreach (Ellipsoid ellipsoid in new[] { Ellipsoid.WGS84, Ellipsoid.GRS1980AuthalicSphere })
        {
            IRangeValue polar = Params(new PolarStereographicMethod(), 90, 0, 1).Lookup(ellipsoid);
            AssertRoundTrip(polar, 75, 30);
            // Straight beyond the pole from the central meridian lies the opposite meridian.
            Assert.Equal(Math.PI, Math.Abs(polar.Extrapolate(500000, 200000).X), 9);
            // The stereographic method picks the polar form for a pole origin.
            AssertRoundTrip(Params(new ObliqueStereographicMethod(), 90, 0, 1).Lookup(ellipsoid), 80, -120);
        }
    }

    [Fact]
    public void Mercator_OriginMapsToFalseOriginAndWebMercatorSpansPiTimesRadius()
    {
        IRangeValue mercator = Params(new MercatorMethod(), 0, 0, 1).Lookup(Ellipsoid.WGS84);
        Point2 origin = mercator.Interpolate(0, 0);
        Assert.Equal(500000, origin.X, 6);
        Assert.Equal(100000, origin.Y, 6);
        IRangeValue web = new CoordinateOperation(new PopularMercatorMethod())
            .SetParameter(SlotIndex.FalseEasting, 0).SetParameter(SlotIndex.FalseNorthing, 0)
            .SetParameter(SlotIndex.CentralMeridian, 0).Lookup(Ellipsoid.WGS84);
        Assert.Equal(20037508.34, web.Interpolate(0, Math.PI).X, 2);
        // Beyond about 85 degrees the Mercator is out of range (IsInRange is true outside).
        Assert.True(web.IsInRange(89 * Math.PI / 180, 0));
        Assert.False(web.IsInRange(10 * Math.PI / 180, 0));
    }

    [Fact]
    public void Toast_ForwardThenInverseReturnsThePoint_AnalyticAndQuadtree()
    {
        foreach (double zone in new[] { 0.0, -3.0 })
        {
            IRangeValue toast = new CoordinateOperation(new ToastMethod()).SetParameter(SlotIndex.ScaleFactor, zone)
                .Lookup(Ellipsoid.WGS84);
            AssertRoundTrip(toast, 30, 40, 1e-6);
        }
    }

    [Fact]
    public void CoordinateOperation_UnsetOrNaNSlotsThrowOnMeasure()
    {
        var op = new CoordinateOperation(new MercatorMethod()).SetParameter(SlotIndex.ScaleFactor, 2);
        Assert.Equal(2, op.Measure(SlotIndex.ScaleFactor));
        // Without a target unit an angle is read in degrees, the default angular unit.
        Assert.Equal(180, op.SetParameter(SlotIndex.Longitude, Math.PI, UnitOfMeasure.Radian).Measure(SlotIndex.Longitude), 12);
        Assert.Equal(Math.PI, op.Measure(SlotIndex.Longitude, UnitOfMeasure.Radian), 12);
        op.SetParameter(SlotIndex.ScaleFactor, double.NaN);
        Assert.False(op.Supports(SlotIndex.ScaleFactor));
        Assert.ThrowsAny<Exception>(() => op.Measure(SlotIndex.ScaleFactor));
        Assert.ThrowsAny<Exception>(() => op.Measure(SlotIndex.Azimuth));
    }

    [Fact]
    public void Ellipsoid_RadiiFlatteningAndUnits()
    {
        Ellipsoid wgs = Ellipsoid.WGS84;
        Assert.Equal(1 / 298.257223563, wgs.Flattening, 12);
        Assert.Equal(6371007.18, wgs.AuthalicRadius, 1);
        Assert.Equal(111195.08, wgs.DegreeLength(UnitOfMeasure.Degree), 1);
        Assert.Equal(6378137.0, wgs.PrimeVerticalRadius(0), 6);
        Assert.Equal(6378137.0 * (1 - wgs.EccentricitySquared), wgs.MeridionalRadius(0), 6);
        Assert.True(wgs.MeridionalRadius(Math.PI / 2) > wgs.MeridionalRadius(0));
        Assert.Equal(6378.137, wgs.WithUnit(UnitOfMeasure.Kilometre).SemiMajorAxisValue, 9);
        Assert.Same(wgs, wgs.WithUnit(UnitOfMeasure.Metre));
        // Equal axes fold into a sphere whose radii are the major axis.
        var sphere = new Ellipsoid(1000, 1000);
        Assert.True(sphere.IsSphere);
        Assert.Equal(1000, sphere.AuthalicRadius);
        Assert.Equal(1000, sphere.MeridionalRadius(1));
    }

    [Fact]
    public void UnitOfMeasure_ConvertsBetweenUnitsAndPicksBaseUnits()
    {
        Assert.Equal(1, UnitOfMeasure.Kilometre.ConvertFrom(1000, UnitOfMeasure.Metre), 12);
        Assert.Equal(3280.839895, UnitOfMeasure.Kilometre.ConvertTo(1, UnitOfMeasure.Foot), 5);
        Assert.Equal(Math.PI, UnitOfMeasure.Degree.ConvertTo(180), 12);
        Assert.Equal(UnitOfMeasure.Metre, UnitOfMeasure.ForType(AnchorPoint.Linear));
        Assert.Equal(UnitOfMeasure.Degree, UnitOfMeasure.ForType(AnchorPoint.Angular));
    }

    [Fact]
    public void GeocentricTransform_RoundTripsThroughEarthCentredCoordinates()
    {
        GeocentricTransform wgs = GeocentricTransform.Create(Datum.Wgs84);
        Vector3 equator = wgs.ToGeocentric(new LatLon(0, 0));
        Assert.Equal(6378137.0, equator.X, 6);
        Vector3 pole = wgs.ToGeocentric(new LatLon(90, 0), 0);
        Assert.Equal(6356752.314, pole.Z, 3);
        Vector3 p = wgs.ToGeocentric(new LatLon(45, 10), 100);
        GeoPosition back = wgs.ToGeodetic(p, Corner.None);
        Assert.Equal(45, back.Coordinates.Latitude, 9);
        Assert.Equal(10, back.Coordinates.Longitude, 9);
        Assert.Equal(100, back.Height, 5);
        // A prime meridian east of Greenwich shifts the geocentric longitude by its offset.
        var paris = GeocentricTransform.Create(Ellipsoid.WGS84, Meridian.Paris);
        Vector3 q = paris.ToGeocentric(new LatLon(0, 0));
        Assert.Equal(Meridian.Paris.AngleUnit.ConvertTo(Meridian.Paris.Longitude), Math.Atan2(q.Y, q.X), 9);
    }

    [Fact]
    public void GeoRegistry_FindsEpsgCodesPerKindAndThrowsForUnknownOnes()
    {
        IItemCatalog registry = GeoRegistry.Default;
        Assert.Same(Ellipsoid.WGS84, registry.Find(TokenKind.Ellipsoid, "7030", Authority.Epsg));
        Assert.Same(CoordinateSystem.WGS84, registry.Find(TokenKind.CoordinateSystem, "4326", Authority.Epsg));
        Assert.Same(Meridian.Paris, registry.Find(TokenKind.Meridian, "8903", Authority.Create("EPSG")));
        Assert.Null(registry.Search(TokenKind.Ellipsoid, "4326", Authority.Epsg));
        Assert.ThrowsAny<Exception>(() => registry.Find(TokenKind.Datum, "999999", Authority.Epsg));
    }

    [Fact]
    public void GeoObjectRef_ParsesNamespaceIdAndKindAndRejectsMalformedText()
    {
        GeoObjectRef id = GeoObjectRef.Parse(" EPSG ::4326 /CS");
        Assert.Same(Authority.Epsg, id.Namespace);
        Assert.Equal("4326", id.Id);
        Assert.Equal(TokenKind.CoordinateSystem, id.Type);
        Assert.Equal(id, GeoObjectRef.Parse(id.ToString()));
        Assert.Null(GeoObjectRef.Parse("EPSG:4326/CS"));
        Assert.Null(GeoObjectRef.Parse("a/b::c"));
        Assert.Null(GeoObjectRef.Parse("EPSG:: /CS"));
        Assert.Null(GeoObjectRef.Parse("EPSG::1/ CS"));
        Assert.Null(GeoObjectRef.Parse(null));
    }

    [Fact]
    public void GeorefUtil_CompassPointsRoundToTheNearestAndAngleDifferenceWraps()
    {
        Assert.Equal("NNE", GeorefUtil.CompassPoint(30, 4));
        Assert.Equal("N", GeorefUtil.CompassPoint(355, 4));
        Assert.Equal("W", GeorefUtil.CompassPoint(-90, 4));
        Assert.Equal(-20, GeorefUtil.AngleDifference(170 * Math.PI / 180, -170 * Math.PI / 180), 9);
        Assert.Equal(10, GeorefUtil.AngleDifference(30 * Math.PI / 180, 20 * Math.PI / 180), 9);
    }

    [Fact]
    public void LatLon_ParsesDmsAndDecimalAndFormatsAtEachPrecision()
    {
        LatLon p = LatLon.Parse("12°30'15\"S 45°15'00\"W");
        Assert.Equal(-12.504166666, p.Latitude, 6);
        Assert.Equal(-45.25, p.Longitude, 9);
        Assert.Equal("12°30'15\"S 45°15'00\"W", p.Format(OpenFlags.Seconds));
        Assert.Equal("13°S 45°W", p.Format(OpenFlags.Degrees));
        Assert.Equal("12°30'S 45°15'W", p.Format(OpenFlags.Minutes | OpenFlags.TrimZeros));
        Assert.Equal(p, LatLon.Parse(p.Format(OpenFlags.Milliseconds)));
        LatLon d = LatLon.Parse("12.5, -45.25");
        Assert.Equal(12.5, d.Latitude);
        Assert.Equal(-45.25, d.Longitude);
        Assert.True(LatLon.TryParse("?", out var invalid) && invalid.IsInvalid);
        Assert.Equal("?", invalid.Format(OpenFlags.Seconds));
        Assert.False(LatLon.TryParse(null, out _));
        Assert.False(LatLon.TryParse("north", out _));
        Assert.ThrowsAny<Exception>(() => LatLon.Parse("12 x"));
    }

    [Fact]
    public void CoordinateSystem_GeographicTransformScalesUnitsAndALocalSystemHasNone()
    {
        IRangeValue geographic = CoordinateSystem.WGS84.CreateTransform();
        Point2 lonLat = geographic.Extrapolate(10, 20);
        Assert.Equal(10 * Math.PI / 180, lonLat.X, 12);
        Assert.Equal(20 * Math.PI / 180, lonLat.Y, 12);
        Assert.ThrowsAny<Exception>(() => CoordinateSystem.Empty.CreateTransform());
        Assert.Null(CoordinateSystem.Empty.TryCreateTransform());
        IRangeValue web = CoordinateSystem.PseudoMercator.CreateTransform();
        Assert.Equal(20037508.34, web.Interpolate(0, Math.PI).X, 2);
    }

    [Fact]
    public void CoordinateOperation2_ProjectsGeographicPointsToWebMercatorAndBack()
    {
        Assert.Null(CoordinateTransformation.Create(CoordinateSystem.WGS84, CoordinateSystem.WGS84));
        CoordinateTransformation op = CoordinateTransformation.Create(CoordinateSystem.WGS84, CoordinateSystem.PseudoMercator);
        Point2 en = op.Create(180, 0);
        Assert.Equal(20037508.34, en.X, 2);
        Assert.Equal(0, en.Y, 6);
        Point2 back = op.Inverse().Create(en.X, en.Y);
        Assert.Equal(180, back.X, 6);
    }

    [Fact]
    public void WktParser_RefusesToRunWithoutALicence()
    {
        // The WKT grammar sits behind the 'solvedex_3d' licence domain; without a key it reports a bad state.
        string wkt = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        Assert.ThrowsAny<TinmanException>(() => CoordinateSystem.CreateCoordinateOperation(wkt, GeoRegistry.Default));
    }

    static Raster World360 => new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180, 90, 180, -90, 360, 180));

    [Fact]
    public void RasterTransform_ExtentMapsPixelsToMapAndBack()
    {
        IOrigin t = RasterTransform.CreateFromExtent(-180, 90, 180, -90, 360, 180);
        Point2 map = t.Project(90, 45);
        Assert.Equal(-90, map.X, 12);
        Assert.Equal(45, map.Y, 12);
        Vector3 px = t.Sample(-90, 45);
        Assert.Equal(90, px.X, 9);
        Assert.Equal(45, px.Y, 9);
        // Translate shifts in pixels, Offset scales the pixel axes; 0 and 1 leave the transform as it is.
        Assert.Equal(-80, t.Translate(10, 0).Project(90, 45).X, 12);
        Assert.Equal(0, t.Offset(2, 1).Project(90, 45).X, 12);
        Assert.Same(t, t.Translate(0, 0));
        Assert.Same(t, t.Offset(1, 1));
    }

    [Fact]
    public void Raster_CoversFullCircleOnlyForGlobalExtents()
    {
        Assert.True(World360.CoversFullCircle(360, 180));
        var half = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(0, 90, 180, -90, 180, 180));
        Assert.False(half.CoversFullCircle(180, 180));
        Assert.True(Raster.WebMercator.CoversFullCircle(1 << 30, 1 << 30));
        Assert.False(new Raster(CoordinateSystem.Empty, RasterTransform.Identity).CoversFullCircle(10, 10));
        Assert.Same(World360.Translate(0, 0).GetType(), typeof(Raster));
    }

    [Fact]
    public void Distortion_OneDegreePixelAtTheEquatorIsAbout111Km()
    {
        DoubleVector4 d = World360.ToExtent().CalculateDistortion(new Point2(180, 90));
        Assert.Equal(111318.08, d.X, 2); // the chord of one degree
        Assert.InRange(d.Y, 110570, 110580);
        Assert.Equal(90, d.W, 1);
        Assert.Equal(111.31808, World360.ToExtent().CalculateDistortion(new Point2(180, 90), UnitOfMeasure.Kilometre).X, 3);
    }

    [Fact]
    public void RasterBind_ComposesARectToRectPixelTransform()
    {
        // Raster.WebMercator spans 2^30 pixels; scaling its pixels by 2^20 gives a 1024-pixel square.
        ITransformSource factory = World360.Bind(Raster.WebMercator.Scale(1 << 20, 1 << 20));
        ITransformPair pair = factory.Compose(RasterGridPosition.CreateRegion(360, 180), RasterGridPosition.CreateRegion(1024, 1024));
        Vector3 centre = pair.Apply(180, 90, 0);
        Assert.Equal(512, centre.X, 6);
        Assert.Equal(512, centre.Y, 6);
        Vector3 east = pair.Apply(270, 90, 0);
        Assert.Equal(768, east.X, 6);
        Vector3 back = pair.Invert().Apply(east.X, east.Y, 0);
        Assert.Equal(270, back.X, 6);
    }

    [Fact]
    public void MapProjection_MercatorRejectsPairsItCannotBuild()
    {
        ITransformSource mercator = MapProjectionBase.CreateMercator();
        var cube = RasterGridPosition.CreateDefault(256);
        Assert.ThrowsAny<TinmanException>(() => mercator.Compose(cube, cube));
        Assert.Null(mercator.Blend(cube, cube));
        Assert.NotNull(mercator.Compose(RasterGridPosition.CreateRegion(256, 256), cube));
    }

    [Fact]
    public void FlippedProjection_SwapsAndNegatesAndUndoesItOnInverse()
    {
        IRangeValue plain = CoordinateSystem.WGS84.CreateTransform();
        IRangeValue flipped = plain.WithFlags(LayerFlags.Flip | LayerFlags.Invert);
        Point2 p = flipped.Interpolate(0.2, 0.5);
        Point2 q = plain.Interpolate(0.2, 0.5);
        Assert.Equal(-q.Y, p.X, 12);
        Assert.Equal(-q.X, p.Y, 12);
        Point2 back = flipped.Extrapolate(p.X, p.Y);
        Assert.Equal(plain.Extrapolate(q.X, q.Y).X, back.X, 12);
        // Applying the same flags again unwraps to the plain projection's behaviour.
        Assert.Equal(q.X, flipped.WithFlags(LayerFlags.Flip | LayerFlags.Invert).Interpolate(0.2, 0.5).X, 12);
        Assert.Same(plain, plain.WithFlags(LayerFlags.None));
    }

    [Fact]
    public void FlippedProjection_FlipTogglesTheInnerProjectionsWrapping()
    {
        IRangeValue face = Params(new CubemapFaceMethod(), 0, 0).Lookup(Ellipsoid.WGS84);
        Assert.False(face.WithFlags(LayerFlags.Flip).IsOpen);
    }

    [Fact]
    public void CubemapFaceMethod_QuadTreeProjectionRoundTripsOnItsFace()
    {
        IRangeValue face = new CoordinateOperation(new CubemapFaceMethod())
            .SetParameter(SlotIndex.LatitudeOfOrigin, 0).SetParameter(SlotIndex.CentralMeridian, 0).Lookup(Ellipsoid.WGS84);
        AssertRoundTrip(face, 10, 15, 1e-6);
    }

    [Fact]
    public void GeoBox_IncludeAndExtendGrowTheBox()
    {
        GeoBox box = GeoBox.Include(10, 20).ExtendTo(-5, 30).Include(new LatLon(12, 25));
        Assert.Equal(17, box.LatitudeSpan, 12);
        Assert.Equal(10, box.LongitudeSpan, 12);
        Assert.True(GeoBox.Empty.IsEmpty);
    }

    static T RoundTrip<T>(T value) where T : class, ISerializable
    {
        var output = new MemoryDataStream(1024);
        new BinaryStream2(output).WriteObject(value);
        sbyte[] bytes = output.Buffer.Flip().ToArray();
        return (T)new BinaryStream2(MemoryDataStream.FromBytes(bytes)).ReadObject();
    }

    [Fact]
    public void GeoObjects_BinaryArchiveRoundTripsRasterSystemAndOperation()
    {
        CoordinateOperation op = Params(new LambertConicMethod());
        Assert.True(op.Equals((INamedItem)RoundTrip(op)));
        Raster world = World360;
        Raster back = RoundTrip(world);
        Assert.True(world.Equals((INamedItem)back));
        Assert.Equal(world.ToExtent().CalculateDistortion(new Point2(10, 20)).X, back.ToExtent().CalculateDistortion(new Point2(10, 20)).X, 6);
        Assert.True(CoordinateSystem.PseudoMercator.Equals((INamedItem)RoundTrip(CoordinateSystem.PseudoMercator)));
        // A decoded standard unit is swapped for the shared instance.
        Assert.Same(UnitOfMeasure.Metre, RoundTrip(UnitOfMeasure.Metre));
        Assert.Same(UnitOfMeasure.Radian, RoundTrip(UnitOfMeasure.Radian));
    }

    [Fact]
    public void LatLonAndGeoBoxSerializers_RoundTripInBinary()
    {
        var output = new MemoryDataStream(256);
        var writer = new BinaryStream2(output);
        LatLon.Serializer.Write(writer, new LatLon(12.5, -45.25));
        GeoBox.Serializer.Write(writer, GeoBox.Include(1, 2).ExtendTo(3, 4));
        var reader = new BinaryStream2(MemoryDataStream.FromBytes(output.Buffer.Flip().ToArray()));
        Assert.Equal(new LatLon(12.5, -45.25), LatLon.Serializer.Read(reader));
        Assert.True(GeoBox.Include(1, 2).ExtendTo(3, 4).Equals(GeoBox.Serializer.Read(reader)));
    }

    [Fact]
    public void FindTransform_UsesRegisteredDatumOperationsBothWaysAndRejectsAmbiguity()
    {
        var ed50 = new CoordinateSystem(new Datum(Ellipsoid.International1924, Meridian.Greenwich, "ED50"));
        ICopyable helmert = ProjectionFactory.CreateHelmert(ed50.Geographic, Datum.Wgs84,
            new Vector3(-87, -98, -121), Vector3.Zero, 0);
        var registry = new GeoRegistry();
        registry.Register("1", Authority.Epsg, new ToWgs84Transform(ed50, CoordinateSystem.WGS84, helmert, 1, Point2.Zero, Point2.Zero));
        Assert.Same(helmert, registry.FindTransform(ed50, CoordinateSystem.WGS84));
        ICopyable inverse = registry.FindTransform(CoordinateSystem.WGS84, ed50);
        // Datum transforms take (latitude, longitude, height) and return (longitude, latitude, height).
        Vector3 there = helmert.Transform(0.8, 0.1, 0);
        Vector3 back = inverse.Transform(there.Y, there.X, there.Z);
        Assert.Equal(0.1, back.X, 9);
        Assert.Equal(0.8, back.Y, 9);
        Assert.True(Math.Abs(there.Y - 0.8) > 1e-6);
        registry.Register("2", Authority.Epsg, new ToWgs84Transform(ed50, CoordinateSystem.WGS84, helmert.Inverse(), 1, Point2.Zero, Point2.Zero));
        Assert.Null(registry.FindTransform(ed50, CoordinateSystem.WGS84));
    }

    [Fact]
    public void HelmertTransform_KeepsThePrimeMeridianOfEachDatum()
    {
        // NTF (Paris) in grads to NTF (Greenwich) in degrees: 0.5 gr east of Paris is 0.45 + 2.33722917 degrees.
        var ntf = new CoordinateSystem(new Datum(Ellipsoid.Clarke1880IGN, Meridian.Paris), null, null, UnitOfMeasure.Grad);
        var greenwich = new CoordinateSystem(new Datum(Ellipsoid.Clarke1880IGN));
        var op = new CoordinateTransformation(ntf, greenwich, ProjectionFactory.CreateHelmert(ntf.Geographic, greenwich.Geographic, Vector3.Zero, Vector3.Zero, 0));
        Point2 p = op.Create(0.5, 53.5);
        Assert.Equal(2.78722917, p.X, 6);
        Assert.Equal(48.15, p.Y, 9);
    }

    [Fact]
    public void CoordinateSystem_DerivedSystemsKeepTheDatumAndDropWhatIsAsked()
    {
        CoordinateSystem face = CoordinateSystem.WGS84.WithProjection(Orientation.PositiveX);
        Assert.True(face.IsProjected);
        Assert.Same(CoordinateSystem.WGS84, face.WithoutProjection());
        Assert.Same(CoordinateSystem.Empty, CoordinateSystem.Empty.WithProjection(Orientation.PositiveX));
        CoordinateSystem plain = CoordinateSystem.WGS84.Normalize();
        Assert.Null(plain.Name);
        Assert.Null(plain.Geographic.Name);
        Assert.Same(plain, plain.Normalize());
        Assert.Same(CoordinateSystem.WGS84, CoordinateSystem.PseudoMercator.WithoutProjection());
    }

    [Fact]
    public void InterpolatedTrajectory_InterpolatesStatesBetweenKnotsInTimeOrder()
    {
        var track = new InterpolatedTrajectory<AircraftState, StateVectorAccessor>();
        Assert.True(track.Add(new AircraftState(0, 10, 20, 1000, 90)));
        Assert.True(track.Add(new AircraftState(10, 12, 22, 3000, 90)));
        Assert.Equal(2, track.PointCount);
        // Altitudes go through the transform's vertical shift; without a transform they read 0.
        Assert.Equal(0, track.GetStateAt(5).altitude);
        AircraftState mid = track.GetStateAt(5, GeocentricTransform.WGS84);
        Assert.Equal(11, mid.latitude, 6);
        Assert.Equal(21, mid.longitude, 6);
        Assert.Equal(2000, mid.altitude, 3);
        // Interpolation is cubic: with only two knots it eases in, so a quarter of the way is not a quarter of the change.
        Assert.Equal(10.3125, track.GetCoordinateAt(2.5).Latitude, 6);
        Assert.Equal(1, track.FindIndex(10));
        Assert.Equal(0, track.FindIndex(3));
        Assert.Equal(10, track.TimeRange.Length, 9);
    }

    [Fact]
    public void InterpolatedTrajectory_EndsAndPosesFollowTheEllipsoidalFlagAndOnePointResamples()
    {
        var track = new InterpolatedTrajectory<AircraftState, StateVectorAccessor>();
        track.Add(new AircraftState(0, 10, 20, 1000, 90));
        track.Add(new AircraftState(10, 12, 22, 3000, 90));
        GeocentricTransform geoid = ConstantGeoid(30);
        // Past the last knot the state and vector clamp to it, with the caller's flag as inside.
        Assert.Equal(track.GetStateAtIndex(1, geoid, false).altitude, track.GetStateAt(20, geoid, false).altitude, 6);
        Assert.Equal(track.GetVectorAtIndex(1, false).Vertical, track.GetVectorAt(20, false).Vertical);
        // A pose above the geoid is the ellipsoidal height less the geoid height.
        Assert.Equal(1970, track.GetPointAt(5, geoid, false).Height, 3);
        // One point takes the start offset: aligned to the ground, excluded from blending, at 0.
        var single = new InterpolatedTrajectory<AircraftState, StateVectorAccessor>();
        single.Add(new AircraftState(0, 10, 20, 1000, 90));
        var resampled = (InterpolatedTrajectory<AircraftState, StateVectorAccessor>)single.Resample(GeocentricTransform.WGS84, Interval.Create(0, 100), Interval.Create(-1, 1), 0);
        Assert.Equal(0, resampled.GetValueAtIndex(0).altitude, 6);
    }

    [Fact]
    public void TryGetBounds_AcceptsOnlyScaleAndTranslateMatrices()
    {
        IOrigin world = RasterTransform.CreateFromExtent(-180, 90, 180, -90, 360, 180);
        Assert.False(world.TryGetBounds(false, false, out _, out _));
        Assert.True(world.TryGetBounds(false, true, out Point2 scale, out Point2 offset));
        Assert.Equal(1, scale.X, 12);
        Assert.Equal(-1, scale.Y, 12);
        Assert.Equal(-180, offset.X, 12);
        Assert.Equal(90, offset.Y, 12);
        Assert.False(RasterTransform.Identity.TryGetBounds(true, true, out _, out _));
        Assert.False(RasterTransform.CreateAffine(1, 0.5, 0, 0, 1, 0).TryGetBounds(true, true, out _, out _));
        Assert.False(RasterTransform.CreateFromExtent(0, 0, 10, 20, 10, 10).TryGetBounds(false, true, out _, out _));
    }

    [Fact]
    public void GeocentricTransform_GeoidGridShiftsHeightsBetweenVerticalReferences()
    {
        var range = new VerticalRange(-100, 100);
        ILayerCanvas geoid = BaseLayer.Create(257).Georef(new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube())).Range(range)
            .Constant(new Sample(range.ToIndex(30)), BufferOptions.Elevation);
        GeocentricTransform wgs = GeocentricTransform.Create(Datum.Wgs84).SetGrids(geoid, null, false);
        Assert.Equal(30, wgs.GetVerticalShift(new LatLon(10, 20), Corner.Geoid), 3);
        Assert.Equal(0, wgs.GetVerticalShift(new LatLon(10, 20), Corner.None));
        // A height above the geoid is 30 higher above the ellipsoid, and converting back restores it.
        var onGeoid = new GeoPosition(new LatLon(10, 20), 100, Corner.Geoid);
        GeoPosition onEllipsoid = onGeoid.Transform(wgs, Corner.None);
        Assert.Equal(130, onEllipsoid.Height, 3);
        Assert.Equal(100, onEllipsoid.Transform(wgs, Corner.Geoid).Height, 3);
        Assert.Equal(Corner.Down, new GeoPosition(new LatLon(0, 0), 1, Corner.Up).SetVerticalReference(true).Vertical);
    }

    static GeocentricTransform ConstantGeoid(double height)
    {
        var range = new VerticalRange(-100, 100);
        ILayerCanvas geoid = BaseLayer.Create(257).Georef(new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube())).Range(range)
            .Constant(new Sample(range.ToIndex(height)), BufferOptions.Elevation);
        return GeocentricTransform.Create(Datum.Wgs84).SetGrids(geoid, null, false);
    }

    static IRangeSource<AircraftState> OpenCsv(string text)
    {
        string file = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory().FullName, "track.csv");
        System.IO.File.WriteAllText(file, text);
        var reader = new CsvTableReader<AircraftState, StateVectorAccessor>(FilePath.Parse(file));
        // Components: altitude 0, latitude 1, longitude 2, time 5, heading 6 (unmapped: a fixed value).
        return reader.SetColumn(5, reader.FindColumn("t")).SetColumn(1, reader.FindColumn("lat"))
            .SetColumn(2, reader.FindColumn("lon")).SetColumn(0, reader.FindColumn("ft")).SetTransform(0, 1, 0.3048).SetValue(6, 45);
    }

    [Fact]
    public void CsvTableReader_ReadsMappedColumnsSkipsBlankLinesAndScalesValues()
    {
        AircraftState[] points = ((SampleSource<AircraftState, StateVectorAccessor>)OpenCsv("lat,lon,t,ft\n10,20,0,100\n\n\"11\",21,5,1000\n")).ToArray();
        Assert.Equal(2, points.Length);
        Assert.Equal(11, points[1].latitude);
        Assert.Equal(5, points[1].time);
        Assert.Equal(305.8, points[1].altitude, 9);
        Assert.Equal(45, points[0].heading);
        // A cell that is not a number stops the read with the row and column named.
        var bad = (SampleSource<AircraftState, StateVectorAccessor>)OpenCsv("lat,lon,t,ft\n10,x,0,100\n");
        Assert.Contains("column 1", Assert.ThrowsAny<Exception>(() => bad.ToArray()).Message);
    }

    [Fact]
    public void SampleSource_WithCorrectionShiftsAltitudesByTheGeoidAndBuildsATrajectory()
    {
        var source = (SampleSource<AircraftState, StateVectorAccessor>)OpenCsv("lat,lon,t,ft\n10,20,0,0\n12,22,10,0\n");
        // Altitudes read on the layout's own (ellipsoid) reference need no correction.
        Assert.Same(source, source.WithCorrection(GeocentricTransform.WGS84, Corner.Ellipsoid));
        var corrected = (SampleSource<AircraftState, StateVectorAccessor>)source.WithCorrection(ConstantGeoid(30), Corner.Geoid);
        IVectorValue<AircraftState> track = corrected.ToTrajectory();
        Assert.Equal(2, track.PointCount);
        Assert.Equal(31, track.GetValueAtIndex(1).altitude, 3);
    }

    sealed class MoveState : ConverterBase<AircraftState, StateVectorAccessor, AircraftState>
    {
        public override AircraftState Compose(AircraftState p, double latitude, double longitude, double altitude) =>
            new AircraftState(p.time, latitude, longitude, altitude, p.heading);
    }

    [Fact]
    public void CoordinateConverter_ConvertsEachPointAndAppliesTheFrames()
    {
        var converter = new CoordinateConverter<AircraftState, StateVectorAccessor, AircraftState, StateVectorAccessor>(new MoveState());
        AircraftState same = converter.ConvertPoint(new AircraftState(0, 10, 20, 100, 90));
        Assert.Equal(10, same.latitude, 9);
        Assert.Equal(100, same.altitude, 9);
        var track = new InterpolatedTrajectory<AircraftState, StateVectorAccessor>();
        track.Add(new AircraftState(0, 10, 20, 100, 90));
        track.Add(new AircraftState(1, 11, 21, 200, 90));
        IVectorValue<AircraftState> converted = converter.SetFrames(ConstantGeoid(30)).Convert(track);
        Assert.Equal(2, converted.PointCount);
        Assert.Equal(21, converted.GetValueAtIndex(1).longitude, 9);
    }

    [Fact]
    public void CoordinateConverter_TagsTheResultWithTheTargetDatum()
    {
        var converter = new CoordinateConverter<AircraftState, StateVectorAccessor, AircraftState, StateVectorAccessor>(new MoveState());
        var track = new InterpolatedTrajectory<AircraftState, StateVectorAccessor>();
        track.Add(new AircraftState(0, 10, 20, 100, 90));
        var converted = (InterpolatedTrajectory<AircraftState, StateVectorAccessor>)converter.SetFrames(Datum.Wgs84, new Datum(Ellipsoid.Bessel1841)).Convert(track);
        Assert.Equal(Ellipsoid.Bessel1841.SemiMajorAxisValue, converted.Datum.Ellipsoid.SemiMajorAxisValue, 3);
    }

    // The job a pose layer is attached to: only its model and layout are read.
    private sealed class PoseJob : IDataSource
    {
        public IMathModel Model { get; init; }
        public ILayerCanvas Layout { get; init; }
        public bool IsReady => true;
        public IContext Settings => null;
        public MeshTree Renderer => null;
        public Triangulator3 Palette => null;
        public Mesh Cache => null;
        public DisposeState State => DisposeState.Active;
        public bool IsActive => true;
        public Disposable TryAcquire() => this;
        public Disposable Acquire() => this;
        public void Dispose() { }
    }

    [Fact]
    public void SampleLayer_PlacesTheAircraftAtItsGeocentricPointOnceAttached()
    {
        var world = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180, 90, 180, -90, 16, 16));
        var layout = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.Elevation, world, new VerticalRange(-100, 100), true);
        var layer = new SampleLayer();
        layer.Pose = new AircraftState(0, 0, 0, 1000, 90);
        Assert.Equal(Affine3d.Identity, layer.Transform);
        layer.Attach(new PoseJob { Model = ProjectedGeometryFactory.ForCoordinateSystem(CoordinateSystem.WGS84, RasterGridPosition.CreateShaped(SwitchState.Cubemap, 16, 16, Visibility.Full)), Layout = layout });
        Assert.Equal(6378137 + 1000, layer.Transform.Offset.Length, 3);
    }

    static void AssertPairRoundTrips(ITransformPair pair, double x, double y, double z, double tolerance = 1e-6)
    {
        Vector3 there = pair.Apply(x, y, z);
        Assert.True(double.IsFinite(there.X) && there != Vector3.Maximum, pair + " gave " + there);
        Vector3 back = pair.Invert().Apply(there.X, there.Y, there.Z);
        Assert.True(Math.Abs(back.X - x) < tolerance && Math.Abs(back.Y - y) < tolerance, pair + ": " + back);
    }

    [Fact]
    public void PlateCaree_LatitudeBandToCubeAndBackReturnsThePixel()
    {
        // Rect to cube is the Lambert conic band, its inverse (cube to rect) the Albers conic band.
        ITransformSource band = MapProjectionBase.CreatePlateCaree(-180, 60, -60);
        ITransformPair pair = band.Compose(RasterGridPosition.CreateRegion(360, 120), RasterGridPosition.CreateDefault(256));
        AssertPairRoundTrips(pair, 100, 30, 0);
    }

    [Fact]
    public void Mercator_SinusoidalRectToCubeAndBackReturnsThePixel()
    {
        ITransformPair pair = MapProjectionBase.CreateMercator().Compose(RasterGridPosition.CreateRegion(256, 256), RasterGridPosition.CreateDefault(256));
        // Rows go through asin(tanh), the inverse of the Mercator rows of the cube-to-rect pair, so
        // pixels in the upper and in the lower half both come back.
        AssertPairRoundTrips(pair, 100, 30, 0);
        AssertPairRoundTrips(pair, 100, 200, 0);
    }

    [Fact]
    public void RasterBind_CubeToCubeAndCubeToRectPairsRoundTripAndChain()
    {
        var cube = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube());
        RasterGridPosition cubeGrid = RasterGridPosition.CreateDefault(256);
        Vector3 p = CubemapMath.FaceCoordToCube(40.0, 100.0, Orientation.PositiveX, 256);
        ITransformPair cubeToCube = cube.Bind(cube).Compose(cubeGrid, cubeGrid);
        AssertPairRoundTrips(cubeToCube, p.X, p.Y, p.Z);
        ITransformPair cubeToRect = cube.Bind(World360).Compose(cubeGrid, RasterGridPosition.CreateRegion(360, 180));
        AssertPairRoundTrips(cubeToRect, p.X, p.Y, p.Z);
        // Chaining applies the first pair, then the second; the chain's inverse undoes both.
        ITransformPair chain = cubeToCube.Compose(cubeToRect);
        Vector3 direct = cubeToRect.ProjectPoint(cubeToCube.ProjectPoint(p));
        Assert.Equal(direct.X, chain.ProjectPoint(p).X, 9);
        Assert.Equal(direct.Y, chain.ProjectPointWithValue(new DoubleVector4(p.X, p.Y, p.Z, 1)).Y, 9);
        AssertPairRoundTrips(chain, p.X, p.Y, p.Z);
    }

    [Fact]
    public void GeorefUtil_CreateProjectionBindsTheSourcesRastersOrRefusesWithoutOne()
    {
        var range = new VerticalRange(-100, 100);
        ILayerCanvas world = BaseLayer.Create(257).Georef(World360).Range(range).Constant(new Sample(0), BufferOptions.Elevation);
        ITransformSource factory = GeorefUtil.CreateProjection(world, world);
        AssertPairRoundTrips(factory.Compose(RasterGridPosition.CreateRegion(360, 180), RasterGridPosition.CreateRegion(360, 180)), 10, 20, 0);
        Assert.ThrowsAny<GeorefException>(() => GeorefUtil.CreateProjection(BaseLayer.Create(257).Range(range).Constant(new Sample(0), BufferOptions.Elevation), world));
    }

    [Fact]
    public void PointExtensions_ProjectCoordsTakesDegreesAndProjectPointReturnsRadians()
    {
        IRangeValue web = CoordinateSystem.PseudoMercator.CreateTransform();
        Point2 en = web.ProjectCoords(new LatLon(0, 180));
        Assert.Equal(20037508.34, en.X, 2);
        Assert.Equal(Math.PI, web.ProjectPoint(en).X, 9);
    }

    [Fact]
    public void AircraftState_CreateTakesTheHeightFromTheTransformedWaypoint()
    {
        var waypoint = new GeoPosition(new LatLon(10, 20), 100, Corner.Geoid);
        AircraftState state = AircraftState.Create(5, waypoint, new Vector3(90, 5, -3), ConstantGeoid(30));
        Assert.Equal(130, state.altitude, 3);
        Assert.Equal(10, state.latitude);
        Assert.Equal(90, state.heading);
        Assert.Equal(-3, state.roll);
    }

    [Fact]
    public void MapTransform_ProjectsDatasetPixelsToTheMapAndBack()
    {
        var range = new VerticalRange(-100, 100);
        ILayerCanvas world = BaseLayer.Create(360, 180, Visibility.Point).Georef(World360).Range(range).Constant(new Sample(0), BufferOptions.Elevation);
        var map = new MapTransform(world, CoordinateSystem.PseudoMercator, Rect2d.FromCorners(0, 0, 360, 180));
        Point2 east = map.Project(360, 90, 0.0);
        Assert.Equal(20037508.34, east.X, 2);
        Assert.Equal(0, east.Y, 6);
        Vector3 px = map.Unproject(east.X / 2, 0);
        Assert.Equal(270, px.X, 6);
        Assert.Equal(90, px.Y, 6);
        Assert.ThrowsAny<GeorefException>(() => new MapTransform(world, null, Rect2d.FromCorners(0, 0, 1, 1)));
    }

    static void AssertModelRoundTrips(IMathModel model, LatLon p)
    {
        Vector3 v = model.Solve(p);
        LatLon back = model.Build(v.X, v.Y, v.Z);
        Assert.True(Math.Abs(back.Latitude - p.Latitude) < 1e-6 && Math.Abs(back.Longitude - p.Longitude) < 1e-6, model + ": " + back);
    }

    [Fact]
    public void ProjectedGeometryFactory_ModelsPickedByCrsKindSolveAndBuildLatLon()
    {
        var cube = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube());
        AssertModelRoundTrips(ProjectedGeometryFactory.ForGeoreference(cube, RasterGridPosition.CreateDefault(256)), new LatLon(10, 20));
        IMathModel web = ProjectedGeometryFactory.ForGeoreference(Raster.WebMercator.Scale(1 << 20, 1 << 20), RasterGridPosition.CreateRegion(1024, 1024));
        AssertModelRoundTrips(web, new LatLon(10, 20));
        LatLon centre = web.Build(512, 512, 0);
        Assert.Equal(0, centre.Latitude, 6);
        Assert.Equal(0, centre.Longitude, 6);
        // A geographic system needs a cube-map grid; a projected one needs the raster transform.
        Assert.ThrowsAny<GeorefException>(() => ProjectedGeometryFactory.ForCoordinateSystem(CoordinateSystem.WGS84, RasterGridPosition.CreateRegion(8, 8)));
        Assert.ThrowsAny<GeorefException>(() => ProjectedGeometryFactory.ForCoordinateSystem(CoordinateSystem.PseudoMercator, RasterGridPosition.CreateRegion(8, 8)));
    }

    [Fact]
    public void CrsBuilder_BuildsAProjectedSystemFromCatalogRefsAndReportsUnknownOnes()
    {
        var builder = new CrsBuilder(GeoRegistry.Default)
        {
            GeographicCrsRef = GeoObjectRef.Parse("EPSG::4326/CS"),
            ProjectionKind = new MercatorMethod(),
            ProjectedCrsName = "World Mercator",
        };
        builder.SetAxisValue(SlotIndex.CentralMeridian, 0, UnitOfMeasure.Degree).SetAxisValue(SlotIndex.ScaleFactor, 1)
            .SetAxisValue(SlotIndex.FalseEasting, 0).SetAxisValue(SlotIndex.FalseNorthing, 0);
        CoordinateSystem crs = builder.Build();
        Assert.Empty(builder.Errors);
        Assert.True(crs.IsProjected);
        Assert.Same(CoordinateSystem.WGS84, crs.WithoutProjection());
        Assert.Equal(20037508.34, crs.CreateTransform().Interpolate(0, Math.PI).X, 2);
        var unknown = new CrsBuilder(GeoRegistry.Default) { DatumRef = new GeoObjectRef(TokenKind.Datum, "999999", Authority.Epsg) };
        unknown.Build();
        Assert.NotEmpty(unknown.Errors);
    }

    [Fact]
    public void ProjectionSerializer_PlateCareeConfigRoundTripsItsBand()
    {
        ITransformSource band = MapProjectionBase.CreatePlateCaree(-90, 60, -60);
        ITransformSource back = MapProjectionBase.Descriptor.FromValue(((MapProjectionBase)band).ToConfig());
        var rect = RasterGridPosition.CreateRegion(360, 120);
        var cube = RasterGridPosition.CreateDefault(256);
        Assert.Equal(band.Compose(rect, cube).Apply(100, 30, 0).X, back.Compose(rect, cube).Apply(100, 30, 0).X, 9);
        Assert.IsType<MercatorProjection>(MapProjectionBase.Descriptor.FromValue(((MapProjectionBase)MapProjectionBase.CreateMercator()).ToConfig()));
    }

    [Fact]
    public void TrajectoryElevationAt_ReadsTheAltitudeOfTheInterpolatedPoint()
    {
        var track = new InterpolatedTrajectory<AircraftState, StateVectorAccessor>();
        track.Add(new AircraftState(0, 10, 20, 1000, 90));
        track.Add(new AircraftState(10, 12, 22, 3000, 90));
        GeocentricTransform wgs = track.CreateProjection();
        Assert.Same(wgs, track.CreateProjection(wgs));
        Assert.Equal(2000, track.ElevationAt(wgs, 5, true), 3);
    }

    [Fact]
    public void ProjectedGeometry_LocalGridIsAFlatViewportAndTheOtherHandednessWrapsIt()
    {
        // An empty system whose raster only scales and shifts: grid x/y go to world x/z, height to y.
        IOrigin raster = RasterTransform.CreateFromExtent(100, 50, 132, 18, 16, 16);
        IMathModel flat = ProjectedGeometryFactory.ForCoordinateSystem(CoordinateSystem.Empty, RasterGridPosition.CreateRegion(16, 16), raster);
        Vector3 p = flat.Sample(3, 4, 0, 7);
        Assert.Equal((106.0, 7.0, 58.0), (p.X, p.Y, p.Z));
        Assert.Equal(7, flat.ProjectPoint(p, out Vector3 grid));
        Assert.Equal((3.0, 4.0), (grid.X, grid.Y));
        // The other handedness wraps the model in a matrix that negates z, and undoes it on lookup.
        IMathModel mirrored = flat.WithAxis(Axis.Negative);
        Assert.Equal(Axis.Negative, mirrored.Axis);
        Vector3 q = mirrored.Sample(3, 4, 0, 7);
        Assert.Equal(-58, q.Z, 9);
        Assert.Equal(7, mirrored.ProjectPoint(q, out grid), 9);
        Assert.Equal(4, grid.Y, 9);
    }

    [Fact]
    public void MeasureExtent_BoundsTheGlobeUpToItsHighestPoint()
    {
        var cube = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube());
        IMathModel globe = ProjectedGeometryFactory.ForGeoreference(cube, RasterGridPosition.CreateDefault(256));
        Bounds3 bounds = globe.MeasureExtent(new VerticalRange(0, 1000));
        Assert.True(bounds.Center.Length < 1);
        Assert.Equal(6378137 + 1000, bounds.Radius, 0);
    }

    static Point2 SphereEN(CoordinateOperation op, double latDeg, double lonDeg)
    {
        Point2 en = op.Lookup(Ellipsoid.GRS1980AuthalicSphere).Interpolate(latDeg * Math.PI / 180, lonDeg * Math.PI / 180);
        return new Point2(en.X - 500000, en.Y - 100000);
    }

    [Fact]
    public void AlbersSphere_MatchesSnyderSphericalFormulas()
    {
        // n = (sin φ1 + sin φ2) / 2, C = cos² φ1 + 2n sin φ1, ρ = R √(C − 2n sin φ) / n.
        Point2 en = SphereEN(Params(new AlbersMethod(), 23, -96)
            .SetParameter(SlotIndex.StandardParallel1, 29.5, UnitOfMeasure.Degree)
            .SetParameter(SlotIndex.StandardParallel2, 45.5, UnitOfMeasure.Degree), 35, -75);
        Assert.Equal(1881180.023, en.X, 1);
        Assert.Equal(1539728.721, en.Y, 1);
    }

    [Fact]
    public void LambertAzimuthalSphere_MatchesSnyderObliqueAndPolarFormulas()
    {
        // k' = √(2 / (1 + sin φ1 sin φ + cos φ1 cos φ cos λ)); polar ρ = 2R sin(π/4 − φ/2).
        Point2 oblique = SphereEN(Params(new LambertAzimuthalMethod(), 45, 0), 50, 10);
        Assert.Equal(713036.577, oblique.X, 1);
        Assert.Equal(600873.818, oblique.Y, 1);
        Point2 polar = SphereEN(Params(new LambertAzimuthalMethod(), 90, 0), 60, 30);
        Assert.Equal(1648937.948, polar.X, 1);
        Assert.Equal(-2856044.305, polar.Y, 1);
    }

    [Fact]
    public void LambertCylindricalSphere_NorthingIsRadiusTimesSineOverScale()
    {
        Point2 en = SphereEN(Params(new LambertCylindricalMethod(), 0, 20).SetParameter(SlotIndex.StandardParallel1, 30, UnitOfMeasure.Degree), 45, 50);
        Assert.Equal(2888932.112, en.X, 1);
        Assert.Equal(5201905.433, en.Y, 1);
    }

    [Fact]
    public void BarycentricRaster_TranslateShiftsPixelsLikeTheAffineTransform()
    {
        // Three tiepoints of map = (100 + 2 px, 200 - 3 py); the same transform as an affine one.
        IOrigin tiepoints = RasterTransform.CreateBarycentric(new Point2(0, 0), new Point2(100, 200),
            new Point2(10, 0), new Point2(120, 200), new Point2(0, 10), new Point2(100, 170));
        IOrigin affine = RasterTransform.CreateAffine(2, 0, 100, 0, -3, 200);
        Raster shifted = new Raster(CoordinateSystem.WGS84, tiepoints).Translate(1, 2);
        // Pixel (5, 4) of the shifted raster is pixel (6, 6) of the original: map (112, 182).
        Point2 map = shifted.Transform.Project(5, 4);
        Assert.Equal(affine.Translate(1, 2).Project(5, 4), map);
        Assert.Equal(112, map.X, 9);
        Assert.Equal(182, map.Y, 9);
        Vector3 pixel = shifted.Transform.Sample(112, 182);
        Assert.Equal(5, pixel.X, 9);
        Assert.Equal(4, pixel.Y, 9);
    }

    [Fact]
    public void WithProjection_EachFaceProjectionIsCentredOnThatFace()
    {
        // The centre of each face as the cube maths place it: PosX at longitude 90, NegY at the north pole.
        for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
        {
            LatLon centre = LatLon.FromVector(CubemapMath.FaceToCube(512, 512, face, 1024), 1024);
            IRangeValue projection = CoordinateSystem.WGS84.WithProjection(face).CreateTransform();
            Point2 p = projection.Interpolate(centre.LatitudeRadians, centre.LongitudeRadians);
            Assert.Equal(0, p.X, 6);
            Assert.Equal(0, p.Y, 6);
        }
    }
}
