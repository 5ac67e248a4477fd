/// <summary>
/// Evaluator used to change the vertical reference of the evaluated trajectory.
/// </summary>
internal sealed class CorrectedSampleSource<TPoint, TLayout> : SampleSource<TPoint, TLayout> where TPoint : struct where TLayout : struct, IComponentLayout<TPoint> {

    /// <summary>
    /// Degrees to radians, for the vertical-shift calls.
    /// </summary>
    private const double DegToRad = 0.017453292519943295;

    /// <summary>
    /// Transform used to compute vertical shifts.
    /// </summary>
    private GeocentricTransform transform;

    /// <summary>
    /// The real trajectory evaluator.
    /// </summary>
    [Borrowed]
    private IBufferSource<TPoint> source;

    /// <summary>
    /// Point type definition.
    /// </summary>
    private readonly TLayout layout;

    /// <summary>
    /// The target vertical reference.
    /// </summary>
    private readonly Corner target;

    /// <summary>
    /// Output buffer.
    /// </summary>
    private double[][] buffer;

    public override bool TryReadNext(out TPoint point) {
        // At the end of the source, point is the source's default output.
        if (!source.TryReadNext(out point)) return false;

        int altitudeIndex = layout.IndexOfKind(layout.Kind);
        for (int i = 0; i < layout.ComponentCount; i++) {
            buffer[i][0] = layout.GetComponent(point, i);
        }
        double latitude = buffer[layout.IndexOfKind(SlotKind.Latitude)][0] * DegToRad;
        double longitude = buffer[layout.IndexOfKind(SlotKind.Longitude)][0] * DegToRad;
        // Moves the altitude onto the target reference: it adds the target shift, then removes the
        // shift of the layout's own reference.
        buffer[altitudeIndex][0] += transform.GetVerticalShift(latitude, longitude, target);
        ref double reference = ref buffer[altitudeIndex][0];
        reference -= transform.GetVerticalShift(latitude, longitude, Interpolator.VerticalReferenceOf(layout.Kind, true));
        point = layout.Build(buffer, 0);
        return true;
    }

    /// <summary>
    /// Clean-up
    /// </summary>
    protected override void ReleaseResources() {
        // The source is disposed once and then cleared, so repeated release is a no-op.
        if (source != null) {
            source.Dispose();
            source = null;
        }
        transform = null;
        buffer = null;
        base.ReleaseResources();
    }

    internal CorrectedSampleSource([Borrowed] IBufferSource<TPoint> source, GeocentricTransform transform, Corner target) {
        this.transform = transform;
        this.source = source;
        this.target = target;
        layout = default(TLayout);
        // One slot per component; the point is rebuilt from slot 0.
        buffer = new double[layout.ComponentCount][];
        for (int i = 0; i < buffer.Length; i++)
            buffer[i] = new double[1];
    }
}
