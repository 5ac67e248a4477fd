/*
 * Turns WKT coordinate-system text into a CoordinateSystem in one constructor call. The text is
 * tokenized and parsed into a syntax tree. The Read* methods then walk that tree by keyword
 * (GEOGCS, PROJCS, COMPD_CS, VERT_CS, LOCAL_CS and their DATUM, SPHEROID, UNIT, AXIS and PARAMETER
 * blocks) and copy names, numbers, authority references and axis flags into one shared CrsBuilder.
 * Problems found during the walk go into a shared ErrorCollector instead of stopping it, and are
 * thrown together afterwards. Only then is the builder asked to assemble the result, unless a
 * compound authority resolves directly in the catalog; a non-zero TOWGS84 block also yields a
 * Helmert transform to WGS84.
 */
using System;

// Parses a WKT description of a coordinate system and builds it with a CrsBuilder.
internal sealed class CoordinateSystemWktParser
{
    /// <summary>
    /// Receives every value the Read* methods find. Nested blocks of a compound all write into this
    /// same instance, so a later block overwrites fields an earlier one set.
    /// </summary>
    private readonly CrsBuilder builder;
    /// <summary>
    /// Set only by ReadCompound, from the AUTHORITY of a COMPD_CS. When the catalog resolves it,
    /// the constructor skips the builder entirely.
    /// </summary>
    private GeoObjectRef crsRef;
    /// <summary>
    /// Optional projection supplied by the caller. When present, ReadProjection uses it in place of
    /// any PROJECTION block.
    /// </summary>
    private readonly IBindingLookup projection;
    private readonly ToWgs84Transform toWgs84;
    private readonly IItemCatalog catalog;
    private readonly CoordinateSystem crs;
    /// <summary>
    /// Holds the seven TOWGS84 values, or null when the block is absent or all seven are zero. The
    /// constructor turns a non-null array into a Helmert transform.
    /// </summary>
    private double[] geogToWGS84;
    /// <summary>
    /// Collects problems from every Read* method. The walk continues past them so that one
    /// exception can report them all at once.
    /// </summary>
    private readonly ErrorCollector errors;

    /// <summary>
    /// Can be null without an exception. For example, a lone LOCAL_CS without AUTHORITY sets
    /// nothing, Build merges only nulls, and there are no builder errors to copy.
    /// </summary>
    public CoordinateSystem Crs
    {
        get { return crs; }
    }

    /// <summary>
    /// All work happens here, in order: parse, walk, build, then the optional transform. ctx may be
    /// null, in which case ReadAuthority returns null everywhere and the result is built purely
    /// from the WKT values.
    /// </summary>
    internal CoordinateSystemWktParser(String wkt, IItemCatalog ctx, IBindingLookup projection = null)
    {
        this.projection = projection;
        this.builder = new CrsBuilder(ctx);
        this.catalog = ctx;

        // Build syntax tree from WKT string...
        var source = TokenReader.Load(wkt);
        var tree = ParserExtensions.ParseToTree(Grammar.GetInstance().GetStartSymbol(), source);
        this.errors = new ErrorCollector();
        // Attached before the walk so that failures recorded while reading can be reported against
        // the original text.
        this.errors.AttachSource(source);

        // Continue by "reading" the contents of the tree...
        this.ReadCoordinateSystem(source, tree);

        // First throw point: errors from the walk abort before any catalog lookup or Build call.
        if (this.errors.HasErrors)
            throw this.errors.Result.ToException("CoordinateSystemWkt.CoordinateSystemWkt", null);

        CoordinateSystem output = null;

        // A compound authority short-circuits the build: the catalog object is used as it is, and
        // the builder values read from the WKT are ignored.
        if (this.crsRef != null && ctx != null)
            output = (CoordinateSystem)TransformLookupExtensions.FindObjectByKey(ctx, this.crsRef);

        if (output == null)
        {
            output = this.builder.Build();

            // Builder errors are copied only when Build returned null; a non-null result is kept
            // even if the builder recorded errors.
            if (output == null)
                this.errors.AddRange(this.builder.Errors);
        }

        if (this.errors.HasErrors)
            throw this.errors.Result.ToException("CoordinateSystemWkt.CoordinateSystemWkt", null);

        // The first three TOWGS84 values form one vector and the next three another, and the
        // seventh is passed as a scalar to CreateHelmert. The transform goes from the result's
        // geographic datum to Datum.Wgs84.
        if (this.geogToWGS84 != null && output != null)
            this.toWgs84 = new ToWgs84Transform(output, CoordinateSystem.WGS84,
                ProjectionFactory.CreateHelmert(output.Geographic, Datum.Wgs84,
                    new Vector3(this.geogToWGS84[0], this.geogToWGS84[1], this.geogToWGS84[2]),
                    new Vector3(this.geogToWGS84[3], this.geogToWGS84[4], this.geogToWGS84[5]),
                    this.geogToWGS84[6]),
                0.0, new Point2(180.0, 90.0), new Point2(-180.0, -90.0), null);

        this.crs = output;
    }

    // Process AXIS
    private static Pair<string, int> ReadAxis(SourceText source, NameSyntax node)
    {
        // Expects exactly three arguments. The name is a string, trimmed and upper-cased; the
        // orientation is a bare word in the second slot, read as raw text rather than as a string.
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 3, 3);

        node.Keyword.ExpectText(source, "AXIS");

        var name = StringUtil.ToUpper(ReadString(source, node.FirstArgument).Trim());
        var code = StringUtil.ToUpper(node.SecondArgument.GetText(source).Trim());

        int orientation;

        // Maps orientation words to the codes ReadAxisOrder compares: EAST 2, NORTH 3, SOUTH 5,
        // WEST 7, UP 6, DOWN 1. Any other word gets 4, which matches no orientation pair there.
        if (code == "EAST")
            orientation = 2;
        else if (code == "NORTH")
            orientation = 3;
        else if (code == "SOUTH")
            orientation = 5;
        else if (code == "WEST")
            orientation = 7;
        else if (code == "UP")
            orientation = 6;
        else if (code == "DOWN")
            orientation = 1;
        else
            orientation = 4;

        return Pair<string, int>.Create(name, orientation);
    }

    /// <summary>
    /// Non-numeric nodes yield 0.0 rather than an error, so a quoted value such as "10" reads as 0.
    /// </summary>
    private static double ReadNumber(SourceText source, NameSyntax node)
    {
        if (node.Kind != "NUM")
            return 0.0;

        return NumberParser.ParseDouble(node.GetText(source));
    }

    private static string ReadString(SourceText source, NameSyntax node)
    {
        // Non-string nodes yield an empty string, and CrsBuilder.Build later treats blank names as
        // missing.
        return node.Kind == "STR" ? node.GetText(source) : "";
    }

    private static ParseFailure UnknownAxisAlignment(Point position)
    {
        return new ParseFailure(position, "Unknown axis alignment!", false);
    }

    /// <summary>
    /// Each factory wraps a message for the collector, with the offending name filled into '#' and
    /// the node giving the position.
    /// </summary>
    private static ParseFailure UnknownCoordinateSystem(ExpressionNode node, string name)
    {
        return new ParseFailure(node, TextBuilder.CreateParser("Unknown coordinate system: '#'!").FillLast(name), false);
    }

    private static ParseFailure UnknownParameter(ExpressionNode node, string name)
    {
        return new ParseFailure(node, TextBuilder.CreateParser("Unknown parameter: '#'").FillLast(name), false);
    }

    private static ParseFailure UnknownProjection(ExpressionNode node, string name)
    {
        return new ParseFailure(node, TextBuilder.CreateParser("Unknown projection: '#'").FillLast(name), false);
    }

    /// <summary>
    /// Returns the first OBJ child whose keyword text equals keyword exactly, or null when none
    /// matches. There is no trimming or case folding here, unlike the upper-casing in
    /// ReadCoordinateSystem.
    /// </summary>
    private static NameSyntax FindChild(SourceText source, NameSyntax node, string keyword)
    {
        // Called to locate mandatory (or mandatory in most cases) sub keyword inside current keyword...
        for (int i = 0; i < node.Count; i++)
        {
            var term = node.GetChild(i);
            if (term.Kind == "OBJ" && term.Keyword.GetText(source) == keyword)
                return term;
        }

        // Not found.
        return null;
    }

    /// <summary>
    /// Collects every matching OBJ child in document order, which ReadAxisOrder relies on to tell
    /// the first, second and third AXIS apart. Returns an empty array when nothing matches.
    /// </summary>
    private static NameSyntax[] FindChildren(SourceText source, NameSyntax node, string keyword)
    {
        // Create a list of optional sub keywords inside current keyword...

        IIndexedList<NameSyntax> temp = new ArrayList<NameSyntax>(12);

        for (int i = 0; i < node.Count; i++)
        {
            var term = node.GetChild(i);
            if (term.Kind == "OBJ" && term.Keyword.GetText(source) == keyword)
                temp.Add(term);
        }

        return ((ISequence<NameSyntax>)temp).ToArray();
    }

    // Grammar used to read WKT text...
    [Configure]
    private static Grammar CreateGrammar()
    {
        return global::Grammar.Create(6).Add(NumberParser.NumberGrammar.WithName("float")).Add("wkt").Add((IItemSource<GrammarSymbol>)null);
    }

    // Helper to parse AUTHORITY keyword...
    private GeoObjectRef ReadAuthority(SourceText source, NameSyntax node, TokenKind kind)
    {
        // Returns null without a catalog or without an AUTHORITY child, so with a null catalog no
        // reference is ever recorded. Name and code both go through ReadString, so an unquoted
        // code becomes an empty string.
        NameSyntax authorityBlock;
        if (this.catalog == null || (authorityBlock = FindChild(source, node, "AUTHORITY")) == null)
            return null;

        authorityBlock.ExpectKind(source, "OBJ");
        authorityBlock.ExpectArgumentCount(source, 3, 3);

        var name = ReadString(source, authorityBlock.FirstArgument);
        var code = ReadString(source, authorityBlock.SecondArgument);

        return new GeoObjectRef(kind, code, Authority.Create(name));
    }

    private LayerFlags ReadAxisOrder(SourceText source, NameSyntax node, int axisSet)
    {
        var axis = FindChildren(source, node, "AXIS");

        LayerFlags axes;
        Pair<string, int> lon;
        Pair<string, int> lat;
        Pair<string, int> hgt;

        // axisSet selects the axis set: 3 vertical, 2 projected or local, anything else geographic.
        // Missing AXIS entries fall back to the conventional east/north/up order.
        if (axisSet == 3)
        {
            // A vertical CRS uses only the first AXIS, and the horizontal flags are never set for
            // it.
            hgt = axis.Length >= 1 ? ReadAxis(source, axis[0]) : Pair<string, int>.Create("Z", 6);

            axes = LayerFlags.None;
            if (hgt.Second == 1)
                axes = LayerFlags.VerticalDown;

            return axes;
        }

        if (axisSet == 2)
        {
            lon = (axis.Length >= 1) ? ReadAxis(source, axis[0]) : Pair<string, int>.Create("X", 2);
            lat = (axis.Length >= 2) ? ReadAxis(source, axis[1]) : Pair<string, int>.Create("Y", 3);
        }
        else
        {
            lon = (axis.Length >= 1) ? ReadAxis(source, axis[0]) : Pair<string, int>.Create("LON", 2);
            lat = (axis.Length >= 2) ? ReadAxis(source, axis[1]) : Pair<string, int>.Create("LAT", 3);
        }

        hgt = (axis.Length >= 3) ? ReadAxis(source, axis[2]) : Pair<string, int>.Create("Z", 6);

        bool namesSwapped = false;
        // Names in reverse order are swapped back so the orientation checks see them in canonical
        // slots, and the flag is toggled afterwards. Example: AXIS["Lat",NORTH],AXIS["Lon",EAST]
        // gives (LAT,3),(LON,2); after the swap, (LON,2),(LAT,3) matches None, and the XOR below
        // yields AxesSwapped.
        if (lon.First == "Y" && lat.First == "X" || lon.First == "LAT" && lat.First == "LON")
        {
            namesSwapped = true;
            var temp = lon;
            lon = lat;
            lat = temp;
        }

        // Orientation pairs: east/north gives None, west/south AxesReversed, north/east
        // AxesSwapped, and south/west both flags. AXIS["A",NORTH],AXIS["B",EAST] has no swapped
        // names and lands in the north/east branch.
        if (lon.Second == 2 && lat.Second == 3)
            axes = LayerFlags.None;

        else if (lon.Second == 7 && lat.Second == 5)
            axes = LayerFlags.AxesReversed;

        else if (lat.Second == 2 && lon.Second == 3)
            axes = LayerFlags.AxesSwapped;

        else if (lat.Second == 7 && lon.Second == 5)
            axes = LayerFlags.AxesReversed | LayerFlags.AxesSwapped;

        else if (lon.First == "EASTING" && lat.First == "NORTHING")
            axes = LayerFlags.None;

        else
        {
            // No pair matched. Every AXIS entry gets an error spanning from its first argument to
            // its last token, and default flags are returned so reading continues.
            foreach (var t in axis)
                this.errors.Add(UnknownAxisAlignment(Point.Span(t.FirstArgument.Start, t.LastToken.End)));

            return LayerFlags.None;
        }

        // Toggled, not set: swapped names combined with a north/east orientation pair cancel back
        // to None, for example AXIS["Y",EAST],AXIS["X",NORTH].
        if (namesSwapped)
            axes ^= LayerFlags.AxesSwapped;

        // Only a DOWN third axis sets VerticalDown; UP or any other orientation leaves it clear.
        if (hgt.Second == 1)
            axes |= LayerFlags.VerticalDown;

        return axes;
    }

    private void ReadCompound(SourceText source, NameSyntax node)
    {
        // Accepts two to five arguments. Children at positions 2 and 3 are read as nested
        // coordinate systems, and both write into the same builder; for example, a PROJCS and a
        // VERT_CS fill the projected and vertical fields that Build later merges.
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 2, 5);
        node.Keyword.ExpectText(source, "COMPD_CS");

        this.crsRef = ReadAuthority(source, node, TokenKind.CoordinateSystem);

        // When Build merges a horizontal part with a vertical part, this name replaces the joined
        // name.
        builder.CompoundName = ReadString(source, node.FirstArgument);

        if (node.Count > 2)
            this.ReadCoordinateSystem(source, node.GetChild(2));

        if (node.Count > 3)
            this.ReadCoordinateSystem(source, node.GetChild(3));
    }

    private void ReadCoordinateSystem(SourceText source, NameSyntax node)
    {
        node.ExpectKind(source, "OBJ");
        // Dispatches on the trimmed, upper-cased keyword. An unknown keyword is recorded as an
        // error, not thrown, and nested compounds come back through here.
        var keyword = StringUtil.ToUpper(node.Keyword.GetText(source).Trim());

        if (keyword == "GEOGCS")
            this.ReadGeographic(source, node);

        else if (keyword == "PROJCS")
            this.ReadProjected(source, node);

        else if (keyword == "COMPD_CS")
            this.ReadCompound(source, node);

        else if (keyword == "VERT_CS")
            this.ReadVertical(source, node);

        else if (keyword == "LOCAL_CS")
            this.ReadLocal(source, node);

        else
            this.errors.Add(UnknownCoordinateSystem(node, keyword));
    }

    private void ReadDatum(SourceText source, NameSyntax node)
    {
        // A missing DATUM is accepted silently. Spheroid and TOWGS84 are looked for only inside
        // the DATUM block, not in the enclosing node.
        var datumBlock = FindChild(source, node, "DATUM");
        if (datumBlock == null)
            return;

        datumBlock.ExpectKind(source, "OBJ");
        datumBlock.ExpectArgumentCount(source, 3, 5);

        builder.DatumRef = this.ReadAuthority(source, datumBlock, TokenKind.Datum);
        builder.DatumName = ReadString(source, datumBlock.FirstArgument);

        this.ReadSpheroid(source, datumBlock);
        this.ReadToWgs84(source, datumBlock);
    }

    // Parses GEOGCS. Called from other parsers too.
    private void ReadGeographic(SourceText source, NameSyntax node)
    {
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 2, 0);
        node.Keyword.ExpectText(source, "GEOGCS");

        // Build resolves this reference through the catalog and then keeps the catalog CRS in
        // preference to the datum values read here.
        builder.GeographicCrsRef = ReadAuthority(source, node, TokenKind.CoordinateSystem);
        builder.GeographicCrsName = ReadString(source, node.FirstArgument);

        // Axis set 1 takes the geographic defaults LON/LAT and treats LAT-then-LON names as
        // swapped.
        builder.GeographicAxisOrder = ReadAxisOrder(source, node, 1);

        this.ReadDatum(source, node);
        ReadPrimeMeridian(source, node);

        // UNIT is read last, and without one AngularUnit defaults to degrees. A PROJCS reads its
        // GEOGCS before its own parameters, so this unit is in place when angular parameters are
        // stored.
        this.ReadUnit(source, node, AnchorPoint.Angular, 1);
    }

    private void ReadLocal(SourceText source, NameSyntax node)
    {
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 2, 0);
        node.Keyword.ExpectText(source, "LOCAL_CS");

        // Without a resolvable authority (no AUTHORITY child, or no catalog) a LOCAL_CS
        // contributes nothing. Otherwise its reference, name and axis order go into the geographic
        // fields, using the X/Y defaults of axis set 2.
        var reference = ReadAuthority(source, node, TokenKind.CoordinateSystem);

        if (reference == null)
            return;

        builder.GeographicCrsRef = reference;
        builder.GeographicCrsName = ReadString(source, node.FirstArgument);

        builder.GeographicAxisOrder = ReadAxisOrder(source, node, 2);

        this.ReadDatum(source, node);
        // Slot 2 stores the unit as LinearUnit, while the kind given to a newly built unit is
        // Angular.
        this.ReadUnit(source, node, AnchorPoint.Angular, 2);
    }

    private void ReadParameter(SourceText source, NameSyntax node)
    {
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 3, 3);

        node.Keyword.ExpectText(source, "PARAMETER");

        string name;
        // The value comes from the second argument as a number, so a quoted value reads as 0.
        var value = ReadNumber(source, node.SecondArgument);

        name = StringUtil.ToUpper(ReadString(source, node.FirstArgument).Trim());

        // Several names share a slot: LATITUDE_OF_CENTER and LATITUDE_OF_ORIGIN, and three
        // longitude names. SetAxisValue overwrites, so when a PROJCS lists two of them the later
        // PARAMETER wins.
        if (name == "AZIMUTH")
        {
            // Aliases: "Azimuth"
            this.SetParameter(SlotIndex.Azimuth, value);
        }
        else if (name == "CENTRAL_MERIDIAN")
        {
            // Aliases: "central_meridian", "longitude_of_center", "longitude_of_origin"
            this.SetParameter(SlotIndex.LongitudeOfOrigin, value);
        }
        else if (name == "FALSE_EASTING")
        {
            // Aliases: "false_easting"
            this.SetParameter(SlotIndex.FalseEasting, value);
        }
        else if (name == "FALSE_NORTHING")
        {
            // Aliases: "false_northing"
            this.SetParameter(SlotIndex.FalseNorthing, value);
        }
        else if (name == "LATITUDE_OF_CENTER")
        {
            this.SetParameter(SlotIndex.LatitudeOfOrigin, value);
        }
        else if (name == "LATITUDE_OF_ORIGIN")
        {
            this.SetParameter(SlotIndex.LatitudeOfOrigin, value);
        }
        else if (name == "LONGITUDE_OF_CENTER")
        {
            this.SetParameter(SlotIndex.LongitudeOfOrigin, value);
        }
        else if (name == "LONGITUDE_OF_ORIGIN")
        {
            this.SetParameter(SlotIndex.LongitudeOfOrigin, value);
        }
        else if (name == "PSEUDO_STANDARD_PARALLEL_1")
        {
            this.SetParameter(SlotIndex.StandardParallel1, value);
        }
        else if (name == "RECTIFIED_GRID_ANGLE")
        {
            this.SetParameter(SlotIndex.RectifiedGridAngle, value);
        }
        else if (name == "SCALE_FACTOR")
        {
            this.SetParameter(SlotIndex.ScaleFactor, value);
        }
        else if (name == "STANDARD_PARALLEL_1")
        {
            // Aliases: "standard_parallel_1"
            this.SetParameter(SlotIndex.StandardParallel1, value);
        }
        else if (name == "STANDARD_PARALLEL_2")
        {
            this.SetParameter(SlotIndex.StandardParallel2, value);
        }
        else
        {
            // Other projection parameter...
            this.errors.Add(UnknownParameter(node.FirstArgument, name));
        }
        
    }

    /// <summary>
    /// Only name, reference and longitude are taken. BuildGeographic later interprets the longitude
    /// with AngularUnit.
    /// </summary>
    private void ReadPrimeMeridian(SourceText source, NameSyntax node)
    {
        var primeBlock = FindChild(source, node, "PRIMEM");
        if (primeBlock == null)
            return;

        primeBlock.ExpectKind(source, "OBJ");
        primeBlock.ExpectArgumentCount(source, 3, 4);

        builder.PrimeMeridianRef = ReadAuthority(source, primeBlock, TokenKind.PrimeMeridian);
        builder.PrimeMeridianName = ReadString(source, primeBlock.FirstArgument);
        builder.PrimeMeridianLongitude = ReadNumber(source, primeBlock.SecondArgument);
    }

    // Parses PROJCS. 
    private void ReadProjected(SourceText source, NameSyntax node)
    {
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 2, 0);
        node.Keyword.ExpectText(source, "PROJCS");

        builder.ProjectedCrsRef = ReadAuthority(source, node, TokenKind.CoordinateSystem);
        builder.ProjectedCrsName = ReadString(source, node.FirstArgument);

        // Axis set 2 takes the X/Y defaults and treats Y-then-X names as swapped.
        builder.ProjectedAxisOrder = ReadAxisOrder(source, node, 2);

        // The embedded GEOGCS fills the geographic fields and sets AngularUnit, which SetParameter
        // needs for the angular parameters below.
        var geogBlock = FindChild(source, node, "GEOGCS");
        if (geogBlock != null)
            ReadGeographic(source, geogBlock);

        this.ReadProjection(source, node);

        // The linear unit must also be read before the PARAMETER loop. SetParameter reads
        // builder.AngularUnit and builder.LinearUnit at call time, so running the loop earlier
        // would pass null units, and SetAxisValue would fall back to the UnitOfMeasure.ForType
        // defaults.
        this.ReadUnit(source, node, AnchorPoint.Linear, 2);

        // Read projection parameters
        foreach (var paramBlock in FindChildren(source, node, "PARAMETER"))
            this.ReadParameter(source, paramBlock);
    }

    private void ReadProjection(SourceText source, NameSyntax node)
    {
        // A caller-supplied projection wins; the PROJECTION block, its authority and its method
        // name are then not read at all.
        if (this.projection != null)
        {
            builder.Projection = this.projection;
            return;
        }

        var projBlock = FindChild(source, node, "PROJECTION");
        if (projBlock == null)
            return;

        projBlock.ExpectKind(source, "OBJ");
        projBlock.ExpectArgumentCount(source, 2, 3);

        // The authority and the method name are read independently, so an unknown name is still an
        // error even when an authority is present.
        builder.ProjectionRef = ReadAuthority(source, projBlock, TokenKind.Projection);

        // Find projection method in static list. If it's not included in our "database"
        // make parsing of current CRS fail...
        CoordinateOperationMethod proj;
        var mth = ReadString(source, projBlock.FirstArgument);
        string str = StringUtil.ToUpper(mth.Trim());

        // Matching uses the trimmed, upper-cased name after NameNormalizer.ToIdentifier, while the
        // error message quotes the original text held in mth.
        str = NameNormalizer.ToIdentifier(str);

        // Several spellings map to one method, such as the 1SP and 2SP variants of Lambert and
        // Mercator; the parameters supplied are what tell them apart.
        if (str == "ALBERS_CONIC_EQUAL_AREA")
        {
            proj = CoordinateOperationMethod.MethodA;
        }
        else if (str == "CASSINI_SOLDNER")
        {
            proj = CoordinateOperationMethod.MethodB;
        }
        else if (str == "CYLINDRICAL_EQUAL_AREA")
        {
            proj = CoordinateOperationMethod.MethodG;
        }
        else if (str == "EQUIRECTANGULAR")
        {
            proj = CoordinateOperationMethod.MethodC;
        }
        else if (str == "HOTINE_OBLIQUE_MERCATOR")
        {
            proj = CoordinateOperationMethod.MethodIndexZero;
        }
        else if (str == "HOTINE_OBLIQUE_MERCATOR_AZIMUTH_CENTER" ||
                 str == "OBLIQUE_MERCATOR")
        {
            proj = CoordinateOperationMethod.MethodIndexOne;
        }
        else if (str == "LAMBERT_AZIMUTHAL_EQUAL_AREA")
        {
            proj = CoordinateOperationMethod.MethodE;
        }
        else if (str == "LAMBERT_CONFORMAL_CONIC_1SP" ||
                 str == "LAMBERT_CONFORMAL_CONIC_2SP" ||
                 str == "LAMBERT_CONIC_CONFORMAL_1SP" ||
                 str == "LAMBERT_CONIC_CONFORMAL_2SP")
        {
            proj = CoordinateOperationMethod.MethodF;
        }
        else if (str == "MERCATOR_1SP" ||
                 str == "MERCATOR_2SP")
        {
            proj = CoordinateOperationMethod.MethodH;
        }
        else if (str == "MERCATOR_AUXILIARY_SPHERE")
        {
            proj = CoordinateOperationMethod.MethodK;
        }
        else if (str == "OBLIQUE_STEREOGRAPHIC" ||
                 str == "STEREOGRAPHIC")
        {
            proj = CoordinateOperationMethod.MethodI;
        }
        else if (str == "POLAR_STEREOGRAPHIC")
        {
            proj = CoordinateOperationMethod.MethodJ;
        }
        else if (str == "SINUSOIDAL")
        {
            proj = CoordinateOperationMethod.MethodL;
        }
        else if (str == "TRANSVERSE_MERCATOR")
        {
            proj = CoordinateOperationMethod.MethodNoFlag;
        }
        else if (str == "TRANSVERSE_MERCATOR_SOUTH_ORIENTATED")
        {
            proj = CoordinateOperationMethod.MethodFlag;
        }
        else
        {
            proj = null;
        }

        // Check if projection method is supported...
        if (proj == null)
        {
            // The error points at the method-name argument, and ProjectionKind stays unset.
            this.errors.Add(UnknownProjection(projBlock.FirstArgument, mth));
            return;
        }

        builder.ProjectionKind = proj;
    }

    private void ReadSpheroid(SourceText source, NameSyntax node)
    {
        // Parses <spheroid> from grammar definition...

        var speroidBlock = FindChild(source, node, "SPHEROID");
        if (speroidBlock == null)
            return;

        speroidBlock.ExpectKind(source, "OBJ");
        // Needs four or five arguments. The semi-major axis is the second argument and the inverse
        // flattening is child 3, both read with ReadNumber, so non-numeric values become 0.
        speroidBlock.ExpectArgumentCount(source, 4, 5);

        builder.SpheroidRef = ReadAuthority(source, speroidBlock, TokenKind.Ellipsoid);
        builder.SpheroidName = ReadString(source, speroidBlock.FirstArgument);
        // When no catalog datum or ellipsoid replaces these values, BuildGeographic reports a zero
        // semi-major axis as an error, unless the flattening is also zero; in that case no
        // geographic CRS is built at all.
        builder.SemiMajorAxis = ReadNumber(source, speroidBlock.SecondArgument);
        builder.InverseFlattening = ReadNumber(source, speroidBlock.GetChild(3));
    }

    private void ReadToWgs84(SourceText source, NameSyntax node)
    {
        var towGs84Block = FindChild(source, node, "TOWGS84");
        if (towGs84Block == null)
            return;

        towGs84Block.ExpectKind(source, "OBJ");
        // Children 1 to 7 fill slots 0 to 6, and absent ones are 0. Example: TOWGS84[1,2,3] gives
        // {1,2,3,0,0,0,0}.
        towGs84Block.ExpectArgumentCount(source, 1, 8);
        this.geogToWGS84 = new double[7];

        this.geogToWGS84[0] = towGs84Block.Count > 1 ? ReadNumber(source, towGs84Block.GetChild(1)) : 0;
        this.geogToWGS84[1] = towGs84Block.Count > 2 ? ReadNumber(source, towGs84Block.GetChild(2)) : 0;
        this.geogToWGS84[2] = towGs84Block.Count > 3 ? ReadNumber(source, towGs84Block.GetChild(3)) : 0;
        this.geogToWGS84[3] = towGs84Block.Count > 4 ? ReadNumber(source, towGs84Block.GetChild(4)) : 0;
        this.geogToWGS84[4] = towGs84Block.Count > 5 ? ReadNumber(source, towGs84Block.GetChild(5)) : 0;
        this.geogToWGS84[5] = towGs84Block.Count > 6 ? ReadNumber(source, towGs84Block.GetChild(6)) : 0;
        this.geogToWGS84[6] = towGs84Block.Count > 7 ? ReadNumber(source, towGs84Block.GetChild(7)) : 0;

        // Check zeros here...
        foreach (var param in this.geogToWGS84)
        {
            if (param != 0)
                return;
        }

        // An all-zero block is treated like a missing one: the array is dropped and the
        // constructor creates no transform.
        this.geogToWGS84 = null;
    }

    private void ReadUnit(SourceText source, NameSyntax node, AnchorPoint kind, int unitSlot)
    {
        var unitBlock = FindChild(source, node, "UNIT");
        if (unitBlock == null)
        {
            // unitSlot picks the target: 1 angular, 2 linear, 3 vertical. Without a UNIT block angular
            // defaults to degrees, and both linear and vertical default to metres in the
            // LinearUnit field.
            if (unitSlot == 1)
            {
                builder.AngularUnit = UnitOfMeasure.Degree;
                return;
            }
            else if (unitSlot != 2 && unitSlot != 3)
            {
                return;
            }

            builder.LinearUnit = UnitOfMeasure.Metre;
            return;
        }

        unitBlock.ExpectKind(source, "OBJ");
        unitBlock.ExpectArgumentCount(source, 3, 4);

        // See if unit is supported. If no, build new one...
        unitBlock.Keyword.ExpectText(source, "UNIT");
        GeoObjectRef unitId;

        UnitOfMeasure unit = null;

        // With an authority, the reference and the catalog result (possibly null) go into the
        // slot's fields, and a found unit ends the method. Otherwise the WKT name and factor build
        // a fallback that replaces the null unit, while the reference stays set.
        unitId = ReadAuthority(source, unitBlock, TokenKind.Unit);

        if (unitId != null)
        {
            if (this.catalog != null)
                unit = TransformLookupExtensions.FindObjectByKey(this.catalog, unitId) as UnitOfMeasure;

            switch (unitSlot)
            {
                case 1:

                    builder.AngularUnitRef = unitId;
                    builder.AngularUnit = unit;

                    break;
                case 2:

                    builder.LinearUnitRef = unitId;
                    builder.LinearUnit = unit;

                    break;
                case 3:

                    builder.VerticalUnitRef = unitId;
                    builder.VerticalUnit = unit;

                    break;
            }

            if (unit != null)
                return;
        }

        var name = ReadString(source, unitBlock.FirstArgument);
        // The factor comes from the second argument; for example, UNIT["foot",0.3048] builds a
        // unit with factor 0.3048 and the given kind. FindAlternate may then substitute an
        // equivalent unit from the catalog.
        unit = new UnitOfMeasure(ReadNumber(source, unitBlock.SecondArgument), kind, name);

        if (this.catalog != null)
            unit = (UnitOfMeasure)TransformLookupExtensions.FindAlternate(this.catalog, unit);

        switch (unitSlot)
        {
            // An unknown slot stores nothing, as in the branch above for a missing UNIT block.
            default:
                return;
            case 1:
                builder.AngularUnit = unit;
                return;
            case 2:
                builder.LinearUnit = unit;
                return;
            case 3:
                builder.VerticalUnit = unit;
                return;
        }
    }

    private void ReadVertical(SourceText source, NameSyntax node)
    {
        node.ExpectKind(source, "OBJ");
        node.ExpectArgumentCount(source, 2, 0);
        node.Keyword.ExpectText(source, "VERT_CS");

        // Store values in parser

        builder.VerticalCrsRef = ReadAuthority(source, node, TokenKind.CoordinateSystem);
        builder.VerticalCrsName = ReadString(source, node.FirstArgument);

        // Axis set 3 reads only the first AXIS and can record only VerticalDown.
        builder.VerticalAxisOrder = ReadAxisOrder(source, node, 3);

        this.ReadUnit(source, node, AnchorPoint.Linear, 3);

        this.ReadVerticalDatum(source, node);
    }

    private void ReadVerticalDatum(SourceText source, NameSyntax node)
    {
        var vertDatumBlock = FindChild(source, node, "VERT_DATUM");
        if (vertDatumBlock == null)
            return;

        vertDatumBlock.ExpectKind(source, "OBJ");
        vertDatumBlock.ExpectArgumentCount(source, 2, 0);

        var name = ReadString(source, vertDatumBlock.FirstArgument);
        // When a second argument exists and its raw text is exactly "2002", the method returns
        // before recording the authority or the name, so BuildVertical sees neither.
        if (vertDatumBlock.Count > 2 && vertDatumBlock.SecondArgument.GetText(source) == "2002")
            return;

        builder.VerticalDatumRef = ReadAuthority(source, vertDatumBlock, TokenKind.VerticalDatum);
        builder.VerticalDatumName = name;
    }

    /// <summary>
    /// Chooses the unit by the slot's unit kind. Angular slots use the current AngularUnit, scale
    /// slots pass none so SetAxisValue supplies the default, and all others use LinearUnit.
    /// </summary>
    private void SetParameter(SlotIndex slot, double value)
    {
        switch (CoordinateOperation.GetUnitKind(slot))
        {
            case AnchorPoint.Angular:
                builder.SetAxisValue(slot, value, builder.AngularUnit);
                break;
            case AnchorPoint.Scale:
                builder.SetAxisValue(slot, value);
                break;
            default:
                builder.SetAxisValue(slot, value, builder.LinearUnit);
                break;
        }
    }

    /// <summary>
    /// Built once, on the first GetInstance call, by CreateGrammar through the factory singleton;
    /// the constructor uses it for every parse.
    /// </summary>
    internal static readonly SingletonBase<Grammar> Grammar =
        new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateGrammar));
}
