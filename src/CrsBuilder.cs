/*
 * Collects coordinate-system parts in public fields and assembles them into one CoordinateSystem
 * when Build is called. Each part can be given directly as an object, as an authority reference
 * that Build resolves through the optional catalog, or as raw names and numbers from which Build
 * constructs new objects. Build runs the catalog lookups first and turns blank names into null. It
 * then builds the geographic, projected and vertical parts in that order, because the projected
 * part reuses the Datum produced for the geographic one. The parts are finally combined pairwise
 * by MergeCrs, and errors are kept in a list that every Build call clears.
 */
using System;
using System.Collections.Generic;

// Helper class for building CoordinateSystem-s. Not thread safe!!
internal sealed class CrsBuilder
{
    /// <summary>
    /// Most parts have three forms: a resolved object field, a Ref that Build resolves when the
    /// object is still null, and raw values used only when neither yields an object.
    /// </summary>
    public Datum Datum;
    public GeoObjectRef DatumRef;
    public String DatumName;
    public GeoObjectRef SpheroidRef;
    public Double InverseFlattening;
    public String SpheroidName;
    public Ellipsoid Spheroid;
    public Double SemiMajorAxis;
    public Double SemiMinorAxis;
    public CoordinateSystem GeographicCrs;
    public LayerFlags GeographicAxisOrder;
    public GeoObjectRef GeographicCrsRef;
    public String GeographicCrsName;
    public UnitOfMeasure AngularUnit;
    public GeoObjectRef AngularUnitRef;
    public UnitOfMeasure PrimeMeridianUnit;
    public GeoObjectRef PrimeMeridianUnitRef;
    public Meridian PrimeMeridian;
    public GeoObjectRef PrimeMeridianRef;
    public Double PrimeMeridianLongitude;
    public String PrimeMeridianName;
    public String CompoundName;
    public IBindingLookup Projection;
    public CoordinateSystem ProjectedCrs;
    public LayerFlags ProjectedAxisOrder;
    public GeoObjectRef ProjectedCrsRef;
    public String ProjectedCrsName;
    public GeoObjectRef ProjectionRef;
    public CoordinateOperationMethod ProjectionKind;
    public String ProjectionName;
    public UnitOfMeasure LinearUnit;
    public GeoObjectRef LinearUnitRef;
    public VerticalDatum VerticalDatum;
    public CoordinateSystem VerticalCrs;
    public LayerFlags VerticalAxisOrder;
    public GeoObjectRef VerticalCrsRef;
    public String VerticalCrsName;
    public GeoObjectRef VerticalDatumRef;
    public String VerticalDatumName;
    public UnitOfMeasure VerticalUnit;
    public GeoObjectRef VerticalUnitRef;
    /// <summary>
    /// Filled only by Build and cleared at its start, so Errors reflects the latest call.
    /// </summary>
    private readonly IIndexedList<Diagnostic2> errors;
    private readonly IItemCatalog catalog;
    /// <summary>
    /// Indexed by (int)SlotIndex, and both arrays have nine entries, so every slot used with
    /// SetAxisValue must convert to a number below 9.
    /// </summary>
    private readonly UnitOfMeasure[] units;
    private readonly double[] values;

    public IReadOnlyList<Diagnostic2> Errors
    {
        get { return errors; }
    }

    public IItemCatalog Factory
    {
        get { return catalog; }
    }

    public CrsBuilder(IItemCatalog ctx = null)
    {
        this.catalog = ctx;
        this.values = new double[9];
        this.units = new UnitOfMeasure[9];

        for (var i = 0; i < this.values.Length; i++)
            this.values[i] = MathUtil.Undefined;

        this.errors = new ArrayList<Diagnostic2>(12);
    }

    [Factory]
    public CoordinateSystem Build()
    {
        // Cleared first, so repeated calls don't accumulate errors. Objects resolved by an earlier
        // call stay in their fields and are not looked up again.
        this.errors.Clear();

        // Without a catalog no Ref is resolved and unresolved refs raise no error. With one, each
        // lookup runs only while the object field is null, and a failed lookup, or a result of the
        // wrong type (the as cast gives null), records an error while building continues.
        if (this.catalog != null)
        {
            // Try to reuse known objects
            if (this.Datum == null && this.DatumRef != null)
            {
                this.Datum = TransformLookupExtensions.FindObjectByKey(this.catalog, this.DatumRef) as Datum;
                if (this.Datum == null)
                    this.AddError(UnknownObjectError(this.DatumRef));
            }

            if (this.Spheroid == null && this.SpheroidRef != null)
            {
                this.Spheroid = TransformLookupExtensions.FindObjectByKey(this.catalog, this.SpheroidRef) as Ellipsoid;
                if (this.Spheroid == null)
                    this.AddError(UnknownObjectError(this.SpheroidRef));
            }

            if (this.GeographicCrs == null && this.GeographicCrsRef != null)
            {
                this.GeographicCrs = TransformLookupExtensions.FindObjectByKey(this.catalog, this.GeographicCrsRef) as CoordinateSystem;
                if (this.GeographicCrs == null)
                    this.AddError(UnknownObjectError(this.GeographicCrsRef));
            }

            if (this.AngularUnit == null && this.AngularUnitRef != null)
            {
                this.AngularUnit = TransformLookupExtensions.FindObjectByKey(this.catalog, this.AngularUnitRef) as UnitOfMeasure;
                if (this.AngularUnit == null)
                    this.AddError(UnknownObjectError(this.AngularUnitRef));
            }

            if (this.PrimeMeridianUnit == null && this.PrimeMeridianUnitRef != null)
            {
                this.PrimeMeridianUnit = TransformLookupExtensions.FindObjectByKey(this.catalog, this.PrimeMeridianUnitRef) as UnitOfMeasure;
                if (this.PrimeMeridianUnit == null)
                    this.AddError(UnknownObjectError(this.PrimeMeridianUnitRef));
            }

            if (this.PrimeMeridian == null && this.PrimeMeridianRef != null)
            {
                this.PrimeMeridian = TransformLookupExtensions.FindObjectByKey(this.catalog, this.PrimeMeridianRef) as Meridian;
                if (this.PrimeMeridian == null)
                    this.AddError(UnknownObjectError(this.PrimeMeridianRef));
            }

            if (this.Projection == null && this.ProjectionRef != null)
            {
                this.Projection = TransformLookupExtensions.FindObjectByKey(this.catalog, this.ProjectionRef) as CoordinateOperation;
                if (this.Projection == null)
                    this.AddError(UnknownObjectError(this.ProjectionRef));
            }

            if (this.ProjectedCrs == null && this.ProjectedCrsRef != null)
            {
                this.ProjectedCrs = TransformLookupExtensions.FindObjectByKey(this.catalog, this.ProjectedCrsRef) as CoordinateSystem;
                if (this.ProjectedCrs == null)
                    this.AddError(UnknownObjectError(this.ProjectedCrsRef));
            }

            if (this.LinearUnit == null && this.LinearUnitRef != null)
            {
                this.LinearUnit = TransformLookupExtensions.FindObjectByKey(this.catalog, this.LinearUnitRef) as UnitOfMeasure;
                if (this.LinearUnit == null)
                    this.AddError(UnknownObjectError(this.LinearUnitRef));
            }

            if (this.VerticalCrs == null && this.VerticalCrsRef != null)
            {
                this.VerticalCrs = TransformLookupExtensions.FindObjectByKey(this.catalog, this.VerticalCrsRef) as CoordinateSystem;
                if (this.VerticalCrs == null)
                    this.AddError(UnknownObjectError(this.VerticalCrsRef));
            }

            if (this.VerticalDatum == null && this.VerticalDatumRef != null)
            {
                this.VerticalDatum = TransformLookupExtensions.FindObjectByKey(this.catalog, this.VerticalDatumRef) as VerticalDatum;
                if (this.VerticalDatum == null)
                    this.AddError(UnknownObjectError(this.VerticalDatumRef));
            }

            if (this.VerticalUnit == null && this.VerticalUnitRef != null)
            {
                this.VerticalUnit = TransformLookupExtensions.FindObjectByKey(this.catalog, this.VerticalUnitRef) as UnitOfMeasure;
                if (this.VerticalUnit == null)
                    this.AddError(UnknownObjectError(this.VerticalUnitRef));
            }
        }

        // Treat blank names as missing
        this.DatumName = StringUtil.IsBlank(this.DatumName) ? null : this.DatumName;
        this.SpheroidName = StringUtil.IsBlank(this.SpheroidName) ? null : this.SpheroidName;
        this.GeographicCrsName = StringUtil.IsBlank(this.GeographicCrsName) ? null : this.GeographicCrsName;
        this.PrimeMeridianName = StringUtil.IsBlank(this.PrimeMeridianName) ? null : this.PrimeMeridianName;
        this.CompoundName = StringUtil.IsBlank(this.CompoundName) ? null : this.CompoundName;
        this.ProjectedCrsName = StringUtil.IsBlank(this.ProjectedCrsName) ? null : this.ProjectedCrsName;
        this.ProjectionName = StringUtil.IsBlank(this.ProjectionName) ? null : this.ProjectionName;
        this.VerticalCrsName = StringUtil.IsBlank(this.VerticalCrsName) ? null : this.VerticalCrsName;
        this.VerticalDatumName = StringUtil.IsBlank(this.VerticalDatumName) ? null : this.VerticalDatumName;

        // Order matters: BuildProjected reads the Datum that BuildGeographic may create. A
        // catalog-resolved GeographicCrs does not set Datum.
        this.BuildGeographic();

        this.BuildProjected();

        this.BuildVertical();

        // The horizontal parts are merged first, then the vertical part. CompoundName goes only to
        // the outer merge and takes effect only when both sides of that merge are non-null.
        return MergeCrs(
            MergeCrs(this.GeographicCrs, this.ProjectedCrs),
            this.VerticalCrs,
            this.CompoundName);
    }

    /// <summary>
    /// Starts from a's components and lets each kind of component that b carries replace a's: datum
    /// and angular unit with b's swap/reverse flags, projection and its unit with the same flags,
    /// and vertical datum and unit with VerticalDown. A null on either side returns the other
    /// unchanged.
    /// </summary>
    public static CoordinateSystem MergeCrs(CoordinateSystem a,
        CoordinateSystem b, string x = null)
    {
        if (a == null) return b;
        if (b == null) return a;

        Datum datum;
        UnitOfMeasure angUnit;
        IBindingLookup proj;
        UnitOfMeasure projUnit;
        VerticalDatum vertical;
        UnitOfMeasure vertUnit;
        LayerFlags axes;

        string name = null;

        axes = a.Flags;
        datum = a.Geographic;
        angUnit = a.GeographicUnit;
        proj = a.Projection;
        projUnit = a.ProjectionUnit;
        vertical = a.Vertical;
        vertUnit = a.VerticalUnit;

        // When b has its own datum, as a projected CRS built on the shared Datum does, b's datum
        // and name win; for example, merging geographic G with projected P gives the name P.
        if (b.Geographic != null)
        {
            datum = b.Geographic;
            angUnit = b.GeographicUnit;
            axes &= ~(LayerFlags.AxesReversed |
                      LayerFlags.AxesSwapped);
            axes |= b.Flags &
                    (LayerFlags.AxesReversed |
                     LayerFlags.AxesSwapped);
            name = b.Name;
        }

        if (b.Projection != null)
        {
            proj = b.Projection;
            projUnit = b.ProjectionUnit;

            axes &= ~(LayerFlags.AxesReversed |
                      LayerFlags.AxesSwapped);
            axes |= b.Flags &
                    (LayerFlags.AxesReversed |
                     LayerFlags.AxesSwapped);
            if (b.Geographic != null) name = b.Name;
        }

        if (b.Vertical != null || b.VerticalUnit != null)
        {
            vertical = b.Vertical;
            vertUnit = b.VerticalUnit;
            axes &= ~LayerFlags.VerticalDown;
            axes |= b.Flags &
                    LayerFlags.VerticalDown;
        }

        // Example: geographic G merged with vertical V keeps G's datum and adds V's vertical part;
        // since a has no vertical datum, the name becomes "G + V" unless x is given.
        if (a.Geographic != null && b.Geographic == null)
        {
            name = a.Name;
            if (a.Projection == null && b.Projection != null)
                name = JoinNames(name, b.Name);
            if (a.Vertical == null && b.Vertical != null)
                name = JoinNames(name, b.Name);
        }

        // x, when given, replaces the derived name.
        return new CoordinateSystem(datum,
            proj,
            vertical,
            angUnit,
            projUnit,
            vertUnit,
            null,
            axes,
            x ?? name);
    }

    // Set a projection parameter
    public CrsBuilder SetAxisValue(SlotIndex slot, double value, UnitOfMeasure unit = null)
    {
        // A null unit falls back to the default unit for the slot's kind. Repeated calls for one
        // slot overwrite both value and unit.
        var slotUnit = unit ?? UnitOfMeasure.ForType(CoordinateOperation.GetUnitKind(slot));

        // Note: Won't validate if parameter fits for current projection method yet, this is better to be done
        // in Build() as there will probably be other properties being set...

        int index = (int)slot;
        this.values[index] = value;
        this.units[index] = slotUnit;
        return this;
    }

    private static string JoinNames(string first, string second)
    {
        // Joins with " + " when both names exist; otherwise returns whichever one is non-null, or
        // null.
        if (first == null && second == null) return null;
        if (first != null && second != null) return TextBuilder.ConcatThree(first, " + ", second);
        if (first != null) return first;
        return second;
    }

    private static ConfigMessageFactory UnknownObjectError(GeoObjectRef id)
    {
        // The message embeds the reference through FillLast, and AddError skips an equal entry
        // already in the list.
        return ConfigMessageFactory.Create(TextBuilder.CreateParser("Unknown geo object: '#'").FillLast(id), ConfigMessageKind.Error);
    }

    private void BuildGeographic()
    {
        // A catalog CRS is kept and only rebuilt with AngularUnit when one was given, so WKT datum
        // values never replace its datum.
        if (this.GeographicCrs != null)
        {
            if (this.AngularUnit != null)
                this.GeographicCrs = new CoordinateSystem(
                    this.GeographicCrs.Geographic, null, null,
                    this.AngularUnit, null, null, null,
                    this.GeographicCrs.Flags, this.GeographicCrs.Name);
            return;
        }

        if (this.Datum == null)
        {
            if (this.Spheroid == null)
            {
                // All three ellipsoid values zero means no ellipsoid was described, so no
                // geographic part is built and no error is raised.
                if (this.SemiMajorAxis == 0 && this.SemiMinorAxis == 0 && this.InverseFlattening == 0)
                    return;

                // A non-positive semi-major axis with any other value set is an error; for
                // example, a=0 with 1/f=298 reports all three numbers.
                if (this.SemiMajorAxis <= 0)
                {
                    this.AddError(ConfigMessageFactory.Create(TextBuilder.CreateFormatter("Invalid ellipsoid parameters: a=#, b=#, 1/f=#")
                        .FillFirst(this.SemiMajorAxis, NumberStyle.RoundTrip)
                        .Fill(this.SemiMinorAxis, NumberStyle.RoundTrip)
                        .FillLast(this.InverseFlattening, NumberStyle.RoundTrip), ConfigMessageKind.Error));

                    return;
                }

                // A non-positive semi-minor axis or inverse flattening is passed to Ellipsoid as
                // 0.
                this.Spheroid = new Ellipsoid(this.SemiMajorAxis, this.SemiMinorAxis <= 0 ? 0.0 : this.SemiMinorAxis,
                    this.InverseFlattening <= 0 ? 0.0 : this.InverseFlattening, this.PrimeMeridianUnit, this.SpheroidName);
            }

            if (this.PrimeMeridian == null)
            {
                // The longitude is interpreted with AngularUnit, which the parser defaults to
                // degrees when GEOGCS has no UNIT.
                this.PrimeMeridian = new Meridian(this.PrimeMeridianLongitude, this.AngularUnit, this.PrimeMeridianName);
            }

            this.Datum = new Datum(this.Spheroid, this.PrimeMeridian, this.DatumName);
        }

        this.GeographicCrs = new CoordinateSystem(this.Datum, null,
            null, this.AngularUnit, null, null, null, this.GeographicAxisOrder, this.GeographicCrsName);
    }

    private void BuildProjected()
    {
        if (this.ProjectedCrs != null)
            return; // Already constructed

        // Returns with no projected part only when no projection-related field was set. Any one of
        // them, even LinearUnit alone, leads on to building, and a missing method is then reported
        // as an error.
        if (this.Projection == null && this.ProjectedCrsRef == null && this.ProjectedCrsName == null && this.ProjectionRef == null && this.ProjectionKind == null &&
            this.ProjectionName == null && this.LinearUnit == null && this.LinearUnitRef == null)
            return;

        if (this.Projection == null)
        {
            if (this.ProjectionKind == null)
            {
                this.AddError(ConfigMessageFactory.Create("Missing projection method!", ConfigMessageKind.Error));
                return;
            }

            // Apply parameters...

            var proj = new CoordinateOperation(this.ProjectionKind, null);
            this.Projection = proj;

            // Copies only the set values for slots RectifiedGridAngle through ScaleFactor,
            // stepping through every enum value in that range. ApplyDefaults then fills in the
            // method's defaults.
            for (var slot = SlotIndex.RectifiedGridAngle; slot <= SlotIndex.ScaleFactor; slot++)
            {
                var index = (int)slot;
                if (MathUtil.IsDefined(this.values[index]))
                    proj.SetParameter(slot, this.values[index], this.units[index]);
            }

            this.ProjectionKind.ApplyDefaults(proj);

            // Report if any needed parameters were omitted...

            var missing = this.ProjectionKind.GetParameterTypes(proj);
            // Each returned entry is reported by parameter name together with the method name; a
            // null result reports nothing.
            if (missing != null)
                foreach (var value in missing)
                    this.AddError(ConfigMessageFactory.Create(
                        TextBuilder.CreateEncoder("Parameter '#' is missing for: '#'")
                            .Fill(CoordinateOperation.GetParameterName(value))
                            .FillLast(this.ProjectionKind.Name), ConfigMessageKind.Error));
        }

        // Uses the shared Datum and AngularUnit, so the projected part carries the geographic
        // datum, and MergeCrs then takes that datum and the projected name.
        this.ProjectedCrs = new CoordinateSystem(this.Datum, this.Projection,
            null, this.AngularUnit, this.LinearUnit, null, null, this.ProjectedAxisOrder, this.ProjectedCrsName);
    }

    private void BuildVertical()
    {
        if (this.VerticalCrs != null)
            return;

        // Test if CRS is vertical...
        if (this.VerticalCrsRef == null && this.VerticalDatum == null && this.VerticalDatumRef == null &&
            this.VerticalDatumName == null && this.VerticalUnit == null && this.VerticalUnitRef == null)
            return;

        // Create vertical datum from its name...
        if (this.VerticalDatum == null && this.VerticalDatumName != null)
            this.VerticalDatum = new VerticalDatum(this.VerticalDatumName);

        // Has no geographic datum or projection, so in MergeCrs it can only replace a's vertical
        // datum, vertical unit and VerticalDown flag.
        this.VerticalCrs = new CoordinateSystem(null,
            null, this.VerticalDatum, null, null,
            this.VerticalUnit, null, this.VerticalAxisOrder, this.VerticalCrsName);
    }

    private void AddError(Diagnostic2 error)
    {
        // An error that the list already Contains, by its equality, is not added again.
        if (!this.errors.Contains(error))
            this.errors.Add(error);
    }
}
