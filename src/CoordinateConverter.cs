using System;

/// <summary>
/// Implementations of the trajectory converter that allows to change the spatial reference.
/// </summary>
/// <typeparam name="TInput">
/// Input point type.
/// </typeparam>
/// <typeparam name="TInputLayout">
/// Input point layout.
/// </typeparam>
/// <typeparam name="TOutput">
/// Output point type.
/// </typeparam>
/// <typeparam name="TOutputLayout">
/// Output point layout.
/// </typeparam>
internal sealed class CoordinateConverter<TInput, TInputLayout, TOutput, TOutputLayout> :
IConverterMap<TInput, TOutput>
where TInput : struct where TInputLayout : struct, IComponentLayout<TInput> where TOutput : struct where TOutputLayout : struct, IComponentLayout<TOutput> {

    /// <summary>
    /// Transforms and the datum shift work in radians; the layouts hold degrees.
    /// </summary>
    private const double DegToRad = 0.017453292519943295;
    private const double RadToDeg = 57.29577951308232;

    /// <summary>
    /// The function composing output points.
    /// </summary>
    private readonly IFunction<TInput, TOutput> converter;

    /// <summary>
    /// The spatial reference used to describe input trajectories.
    /// </summary>
    private GeocentricTransform sourceTransform;

    /// <summary>
    /// Input point layout.
    /// </summary>
    private readonly TInputLayout inputLayout;

    /// <summary>
    /// The spatial reference used to describe output trajectories.
    /// </summary>
    private GeocentricTransform targetTransform;

    /// <summary>
    /// Output point layout.
    /// </summary>
    private readonly TOutputLayout outputLayout;

    /// <summary>
    /// Optional datum shift.
    /// </summary>
    private ICopyable datumShift;

    /// <summary>
    /// Constructor.
    /// </summary>
    public CoordinateConverter(IFunction<TInput, TOutput> converter) {
        this.converter = converter;
        // Both frames default to WGS84, so without SetFrames only vertical references change.
        sourceTransform = GeocentricTransform.WGS84;
        targetTransform = GeocentricTransform.WGS84;
        inputLayout = default(TInputLayout);
        outputLayout = default(TOutputLayout);
    }

    public IVectorValue<TOutput> Convert(IVectorValue<TInput> points) {
        // The result is tagged with the target datum, the frame its points are expressed in.
        IVectorValue<TOutput> result = new InterpolatedTrajectory<TOutput, TOutputLayout>(targetTransform.GeoReference.Geographic);
        for (int i = 0; i < points.PointCount; i++) result.Add(ConvertPoint(points.GetValueAtIndex(i)));
        return result;
    }

    /// <summary>
    /// Converts a single trajectory point from the input to the output type.
    /// </summary>
    public TOutput ConvertPoint(TInput point) {
        // The input layout is assumed to have latitude and longitude; -1 is passed straight to
        // GetComponent.
        double lat = inputLayout.GetComponent(point, inputLayout.IndexOfKind(SlotKind.Latitude)) * DegToRad;
        double lon = inputLayout.GetComponent(point, inputLayout.IndexOfKind(SlotKind.Longitude)) * DegToRad;
        int alt = inputLayout.IndexOfKind(inputLayout.Kind);
        double ele = alt >= 0 ? inputLayout.GetComponent(point, alt) : 0;

        // Non-ellipsoidal input is first lifted to the ellipsoid of the source frame.
        if (inputLayout.Kind != SlotKind.Altitude)
            ele += sourceTransform.GetVerticalShift(lat, lon, Interpolator.VerticalReferenceOf(inputLayout.Kind, true));

        // Optional shift
        if (datumShift != null) {
            // The datum shift returns X as longitude and Y as latitude, in radians.
            var shifted = datumShift.Transform(lat, lon, ele);
            lon = shifted.X;
            lat = shifted.Y;
            ele = shifted.Z;
        }

        // The ellipsoidal height is lowered to the output layout's vertical reference in the
        // target frame.
        if (outputLayout.Kind != SlotKind.Altitude)
            ele -= targetTransform.GetVerticalShift(lat, lon, Interpolator.VerticalReferenceOf(outputLayout.Kind, true));

        return converter.Compose(
            point, lat * RadToDeg, lon * RadToDeg, ele);
    }

    public IConverterMap<TInput, TOutput> SetFrames(Datum datum) {
        return SetFrames(GeocentricTransform.Create(datum));
    }

    public IConverterMap<TInput, TOutput> SetFrames(Datum source, Datum target, ICopyable shift = null) {
        GeocentricTransform sourceFrame = GeocentricTransform.Create(source);
        GeocentricTransform targetFrame = GeocentricTransform.Create(target);
        return SetFrames(sourceFrame, targetFrame, shift);
    }

    public IConverterMap<TInput, TOutput> SetFrames(GeocentricTransform transform) {
        return SetFrames(transform, transform);
    }

    public IConverterMap<TInput, TOutput> SetFrames(GeocentricTransform source, GeocentricTransform target, ICopyable shift = null) {
        // A null shift clears any previous one.
        datumShift = shift;
        sourceTransform = source;
        targetTransform = target;
        return this;
    }
}
