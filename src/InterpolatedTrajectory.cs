using System;

/// <summary>
/// Implementation of the trajectory interface class, allowing for interpolation of successive trajectory points
/// </summary>
internal sealed class InterpolatedTrajectory<TPoint, TLayout> : IVectorValue<TPoint>, IBoundedReference, IReadOnlyReference, IMatchTest<TPoint> where TPoint : struct where TLayout : struct, IComponentLayout<TPoint> {

	/// <summary>
	/// Degrees-to-radians factor, pi / 180; GetVerticalShift is always given radians, so every
	/// latitude and longitude taken from a column is scaled by it first.
	/// </summary>
	private const double DegToRad = 0.017453292519943295;

	/// <summary>
	/// Allocated length of every column; only EnsureCapacity raises it, and it never shrinks.
	/// </summary>
	private int capacity;
	private readonly Datum datum;
	/// <summary>
	/// These cached column references are re-read after every resize; a column the layout lacks
	/// stays null.
	/// </summary>
	private double[] altitudes;
	private double[] mslAltitudes;
	private double[] aglAltitudes;
	private double[] latitudes;
	private double[] longitudes;
	/// <summary>
	/// Index of the last stored point; -1 means empty, so PointCount is lastIndex + 1.
	/// </summary>
	private int lastIndex;
	private double[] pitches;
	private double[] rolls;
	/// <summary>
	/// Scratch rows per component: slot 0 holds the working value, slot 1 the blend target in
	/// EvaluateValue. Reusing it makes calls on one instance not reentrant.
	/// </summary>
	private readonly double[][] buffer;
	private double[] times;
	private readonly TLayout layout;
	private readonly double[][] columns;
	private double[] headings;

    /// <summary>
    /// Number of points
    /// </summary>
    public int PointCount { get { return lastIndex + 1; } }

    /// <summary>
    /// Datum of the trajectory
    /// </summary>
    public Datum Datum { get { return datum ?? Datum.Wgs84; } }

    /// <summary>
    /// Time range covered by the points
    /// </summary>
    public Interval TimeRange { get { return lastIndex >= 0 ? Interval.FromBounds(times[0], times[lastIndex]) : Interval.Empty; } }

    /// <summary>
    /// Number of components (point dimension)
    /// </summary>
    public int ChannelCount { get { return default(TLayout).ComponentCount; } }

    /// <summary>
    /// Kind of the altitude component
    /// </summary>
    public SlotKind Kind { get { return default(TLayout).Kind; } }

    /// <summary>
    /// A null datum is kept as given; Datum then reports WGS84.
    /// </summary>
    public InterpolatedTrajectory(Datum datum = null) {
        this.datum = datum;
        layout = default;
        lastIndex = -1;

        // Columns stay null until the first EnsureCapacity call allocates them.
        columns = new double[layout.ComponentCount][];
        buffer = new double[layout.ComponentCount][];
        // Two slots per component because EvaluateValue blends the point (slot 0) towards a target
        // (slot 1).
        for (var index = 0; index < buffer.Length; index++) buffer[index] = new double[2];
    }

    /// <summary>
    /// Appends a point. Each component is unwrapped against the previous point within its domain,
    /// so stored columns stay continuous, for example across the longitude seam, and interpolation
    /// does not sweep the long way round. Readers wrap values back.
    /// </summary>
    public bool Add(TPoint point) {
        // The index is advanced before the resize so that the new slot is included in the
        // requested size.
        lastIndex++;
        EnsureCapacity(lastIndex + 1);

        for (var component = 0; component < layout.ComponentCount; component++) columns[component][lastIndex] = layout.GetComponent(point, component);
        if (lastIndex > 0) {
            var previous = lastIndex - 1;
            // Unwrapping needs the previous stored value, so the first point is stored raw.
            for (var component = 0; component < layout.ComponentCount; component++)
                columns[component][lastIndex] = Interpolator.Unwrap(columns[component][previous], columns[component][lastIndex], layout.GetAlignment(component));
        }

        // Always returns true; no point is ever rejected.
        return true;
    }

    public IVectorValue<TPoint> AppendAll(ISequence<TPoint> points) {
        // Pre-sizes once so that the per-point Add calls do not resize again.
        EnsureCapacity(PointCount + points.Length);
        foreach (var point in points) Add(point);
        return this;
    }

    /// <summary>
    /// Moves the altitude of the given point towards the given altitude range, blending by the given factor
    /// </summary>
    /// <param name="transform">Transform used to compute vertical shifts</param>
    /// <param name="point">Point to adjust</param>
    /// <param name="altitudeRange">Target altitude range</param>
    /// <param name="offset">Altitude offset added to the point</param>
    /// <param name="factor">Blending factor</param>
    public TPoint EvaluateValue(GeocentricTransform transform, TPoint point, Interval altitudeRange, double offset = 0, double factor = 1) {
        // Returns the point unchanged when the layout has no altitude component of its own kind.
        SlotKind kind;
        int altitudeIndex;
        if ((altitudeIndex = layout.IndexOfKind(kind = layout.Kind)) < 0) return point;

        // Slot 0 starts as the point and slot 1 as the target, both copies of the point, so
        // components the target does not override blend to themselves.
        for (var component = 0; component < layout.ComponentCount; component++) buffer[component][1] = buffer[component][0] = layout.GetComponent(point, component);
        // The offset moves only the source altitude; the target altitude is set from the range
        // below.
        buffer[altitudeIndex][0] += offset;

        // A factor of zero or less skips blending, and the result is only the offset point.
        if (factor > 0) {
            var latitudeIndex = layout.IndexOfKind(SlotKind.Latitude);
            var longitudeIndex = layout.IndexOfKind(SlotKind.Longitude);
            var latitude = buffer[latitudeIndex][0] * DegToRad;
            var longitude = buffer[longitudeIndex][0] * DegToRad;

            // Shift between the ellipsoid and the vertical reference of the point
            var shift = transform.GetVerticalShift(latitude, longitude, Corner.Ellipsoid);
            // Converts the range start from the ellipsoid to the point's own vertical reference,
            // so the target altitude is in the point's units.
            shift -= transform.GetVerticalShift(latitude, longitude, Interpolator.VerticalReferenceOf(kind, true));
            buffer[altitudeIndex][1] = altitudeRange.Start + shift;

            int angleIndex;
            // The target attitude is level, so pitch and roll fade towards zero as the weight
            // drops.
            if ((angleIndex = layout.IndexOfKind(SlotKind.Pitch)) >= 0) buffer[angleIndex][1] = 0;
            if ((angleIndex = layout.IndexOfKind(SlotKind.Roll)) >= 0) buffer[angleIndex][1] = 0;

            // Relative position of the altitude within the range
            var weight = buffer[altitudeIndex][0] - buffer[altitudeIndex][1];
            // An empty range becomes a step: at or below the start gives 0, above it gives 1.
            if (altitudeRange.Length > 0) weight /= altitudeRange.Length;
            else weight = weight <= 0 ? 0 : 1;

            // Apply the blending factor
            weight = MathUtil.Clamp(1 - factor * (1 - weight), 0, 1);
            // Tiny weights are snapped to exactly 0 so the target is reached exactly, and
            // SmoothStep eases the blend between the ends.
            if (weight < 1e-15) weight = 0; else weight = MathUtil.SmoothStep(weight);

            // Blend values with the computed weight
            var complement = 1 - weight;
            // A weight of 1 keeps the original point; 0 gives the target.
            for (var component = 0; component < layout.ComponentCount; component++) buffer[component][0] = buffer[component][0] * weight + buffer[component][1] * complement;
        }

        // Builds the result from slot 0, the blended row.
        return layout.Build(buffer, 0);
    }

	/// <summary>
	/// Builds a new trajectory with each point pulled towards the altitude range. Points inside
	/// excludedTimes, or at or above a positive speedLimit, get factor 0, so only the offset is
	/// applied.
	/// </summary>
	public IBoundedReference Resample(GeocentricTransform transform, Interval altitudeRange, Interval excludedTimes, double speedLimit, bool alignStart = true, bool alignEnd = true) {
		// The offsets are negated elevations at the two ends. They are spread linearly over the
		// points so the ends can be aligned.
		double startOffset = alignStart ? -BoundedReferenceExtensions.ElevationAt(this, transform, TimeRange.Start, true) : 0;
		double endOffset = alignEnd ? -BoundedReferenceExtensions.ElevationAt(this, transform, TimeRange.End, true) : 0;

		var result = new InterpolatedTrajectory<TPoint, TLayout>(datum);

		var previousPosition = Vector3.Zero;
		for (var index = 0; index < PointCount; index++) {
			// Speed uses the geocentric distance to the previous point, times 1000 and divided by
			// the time step. Equal knot times divide by zero.
			var time = GetKnot(index);
			var position = GetVectorAtIndex(index, true);

			// Geocentric position
			var geocentric = transform.ToGeocentric(position);

			// Speed since the previous point
			double speed = index > 0 ? transform.Unit.ConvertTo(previousPosition.Subtract(geocentric).Length * 1000 / (time - GetKnot(index - 1)), null) : 0;
			// Holds this point's position for the next point's speed.
			previousPosition = geocentric;

			// Linear ramp by index, not by time. A single point takes the start offset.
			double offset = PointCount > 1 ? startOffset + index * (endOffset - startOffset) / (PointCount - 1) : startOffset;

			var point = GetValueAtIndex(index);
			// && binds tighter than ||, so the condition is excluded OR (limit > 0 AND speed at or
			// above the limit).
			var adjusted = EvaluateValue(transform, point, altitudeRange, offset, excludedTimes.Contains(time) || speedLimit > 0
				&& speed >= speedLimit ? 0 : 1);

			result.Add(adjusted);
		}

		return result;
	}

	/// <summary>
	/// Creates a 4D point with given trajectory index
	/// </summary>
	public AircraftState GetStateAtIndex(int index, GeocentricTransform transform = null, bool ellipsoidal = true) {
		// Angles use the longitude normaliser, which wraps them into the same signed range.
		double latitude = latitudes[index];
		double longitude = LatLon.NormalizeLongitude(longitudes[index], true);
		return new AircraftState(times[index], latitude, longitude,
			ComputeAltitude(AltitudeValues?[index] ?? 0, latitude, longitude, transform, ellipsoidal),
			headings != null ? LatLon.NormalizeLongitude(headings[index], true) : 0,
			pitches != null ? LatLon.NormalizeLongitude(pitches[index], true) : 0,
			rolls != null ? LatLon.NormalizeLongitude(rolls[index], true) : 0);
	}

	/// <summary>
	/// Creates a 4D point with interpolated components at the specified time
	/// </summary>
	public AircraftState GetStateAt(double time, GeocentricTransform transform = null, bool ellipsoidal = true) {
		int index;
		// Times before the first knot clamp to the first point, and times at or after the last
		// knot clamp to the last point; there is no extrapolation. The clamped branches pass the
		// ellipsoidal argument through.
		if ((index = FindIndex(time)) < 0) return GetStateAtIndex(0, transform, ellipsoidal);
		if (index >= lastIndex) return GetStateAtIndex(lastIndex, transform, ellipsoidal);

		var weights = GetInterpolationWeights(index, time);
		// Cubic weights can overshoot, so latitude is clamped and longitude re-normalised after
		// interpolation.
		double latitude = LatLon.ClampLatitude(Interpolate(latitudes, index, weights));
		double longitude = LatLon.NormalizeLongitude(Interpolate(longitudes, index, weights), true);
		var values = AltitudeValues;
		return new AircraftState(time, latitude, longitude,
			ComputeAltitude(values != null ? Interpolate(values, index, weights) : 0, latitude, longitude, transform, ellipsoidal),
			headings != null ? LatLon.NormalizeLongitude(Interpolate(headings, index, weights), true) : 0,
			pitches != null ? LatLon.NormalizeLongitude(Interpolate(pitches, index, weights), true) : 0,
			rolls != null ? LatLon.NormalizeLongitude(Interpolate(rolls, index, weights), true) : 0);
	}

	/// <summary>
	/// Creates a 3D point with given trajectory index
	/// </summary>
	public CameraPose GetPointAtIndex(int index, GeocentricTransform transform = null, bool ellipsoidal = true) {
		double latitude = latitudes[index];
		double longitude = LatLon.NormalizeLongitude(longitudes[index], true);
		return new CameraPose(times[index], latitude, longitude,
			ComputePoseAltitude(AltitudeValues?[index] ?? 0, latitude, longitude, transform, ellipsoidal),
			headings != null ? LatLon.NormalizeLongitude(headings[index], true) : 0);
	}

	/// <summary>
	/// Creates a 3D point with interpolated components at the specified time
	/// </summary>
	public CameraPose GetPointAt(double time, GeocentricTransform transform = null, bool ellipsoidal = true) {
		int index;
		// The same end clamping as GetStateAt, but here the ellipsoidal flag is passed through.
		if ((index = FindIndex(time)) < 0) return GetPointAtIndex(0, transform, ellipsoidal);
		if (index >= lastIndex) return GetPointAtIndex(lastIndex, transform, ellipsoidal);

		var weights = GetInterpolationWeights(index, time);
		double latitude = LatLon.ClampLatitude(Interpolate(latitudes, index, weights));
		double longitude = LatLon.NormalizeLongitude(Interpolate(longitudes, index, weights), true);
		var values = AltitudeValues;
		return new CameraPose(time, latitude, longitude,
			ComputePoseAltitude(values != null ? Interpolate(values, index, weights) : 0, latitude, longitude, transform, ellipsoidal),
			headings != null ? LatLon.NormalizeLongitude(Interpolate(headings, index, weights), true) : 0);
	}

	/// <summary>
	/// Searching for the interval to which the given time belongs (the belonging created with the highest ordinal data point).
	/// If the time is before the first point, -1 is returned
	/// </summary>
	/// <remarks>
	/// Binary search algorithm
	/// </remarks>
	public int FindIndex(double time) {
		// Return invalid index if trajectory dosn't have any points or specified time is earlier
		// than the first trajectory point
		if (lastIndex < 0 || time < times[0]) return -1;

		// Return last point index if the time is later than the last waypoint
		if (time >= times[lastIndex]) return lastIndex;

		// Invariant: times[low] <= time < times[high]. The checks above ensure time is within the
		// first and last knots.
		int low = 0;
		int high = lastIndex;
		while (low < high) {
			int middle = (low + high) >> 1;
			double value = times[middle];
			// On an exact knot hit, that knot's index is returned directly.
			if (value > time) high = middle;
			else if (value < time) {
				// low advances only to middle (not middle + 1), keeping times[low] below time. The
				// loop stops once low and high are adjacent.
				if ((low = middle) + 1 != high)
					continue;
				break;
			}
			else return middle;
		}

		// Index of the interval start, the last knot not after time.
		return low;
	}

    /// <summary>
    /// Gets coordinates of the point with given trajectory index
    /// </summary>
    public LatLon GetCoordinateAtIndex(int index) => new LatLon(latitudes[index], LatLon.NormalizeLongitude(longitudes[index], true));

    /// <summary>
    /// Gets coordinates of the point with given trajectory index
    /// </summary>
    public GeoPosition GetVectorAtIndex(int index, bool ellipsoidal = true) =>
        new GeoPosition(new LatLon(latitudes[index], LatLon.NormalizeLongitude(longitudes[index], true)), AltitudeValues?[index] ?? 0, Interpolator.VerticalReferenceOf(default(TLayout).Kind, ellipsoidal));

    /// <summary>
    /// Gets coordinates of the point interpolated to the specified time
    /// </summary>
    public GeoPosition GetVectorAt(double time, bool ellipsoidal = true) {
        int index;
        // Clamped ends pass the caller's ellipsoidal flag through.
        if ((index = FindIndex(time)) < 0) return GetVectorAtIndex(0, ellipsoidal);
        if (index >= lastIndex) return GetVectorAtIndex(lastIndex, ellipsoidal);

        var weights = GetInterpolationWeights(index, time);
        var values = AltitudeValues;
        return new GeoPosition(
            new LatLon(LatLon.ClampLatitude(Interpolate(latitudes, index, weights)), LatLon.NormalizeLongitude(Interpolate(longitudes, index, weights), true)),
            values != null ? Interpolate(values, index, weights) : 0,
            Interpolator.VerticalReferenceOf(default(TLayout).Kind, ellipsoidal));
    }

    /// <summary>
    /// Gets coordinates of the point interpolated to the specified time
    /// </summary>
    public LatLon GetCoordinateAt(double time) {
        int index;
        if ((index = FindIndex(time)) < 0) return GetCoordinateAtIndex(0);
        if (index >= lastIndex) return GetCoordinateAtIndex(lastIndex);

        var weights = GetInterpolationWeights(index, time);
        return new LatLon(LatLon.ClampLatitude(Interpolate(latitudes, index, weights)), LatLon.NormalizeLongitude(Interpolate(longitudes, index, weights), true));
    }

	/// <summary>
	/// Creates an empty trajectory with the same datum
	/// </summary>
	public IVectorValue<TPoint> Clone() => new InterpolatedTrajectory<TPoint, TLayout>(datum);

	/// <summary>
	/// Uses the ellipsoidal default reference for the position.
	/// </summary>
	public Vector3 GetTransformAtIndex(GeocentricTransform transform, int index) => transform.ToGeocentric(GetVectorAtIndex(index));
	public Vector3 GetTransformAt(GeocentricTransform transform, double time) => transform.ToGeocentric(GetVectorAt(time));

	/// <summary>
	/// Creates a point with given trajectory index
	/// </summary>
	[HotPath]
	public TPoint GetValueAtIndex(int index) => default(TLayout).Build(columns, index);

	/// <summary>
	/// Creates a point with interpolated components at the specified time
	/// </summary>
	public TPoint GetValueAt(double time) {
		int index;
		// Interpolates every component except time, which is set to the requested time itself.
		if ((index = FindIndex(time)) < 0) return GetValueAtIndex(0);
		if (index >= lastIndex) return GetValueAtIndex(lastIndex);

		var weights = GetInterpolationWeights(index, time);
		int timeIndex = default(TLayout).IndexOfKind(SlotKind.Time);
		// A layout without a time slot gives -1 here and fails.
		buffer[timeIndex][0] = time;
		// Interpolated values stay in unwrapped form here; only the channel accessors wrap.
		for (var component = 0; component < layout.ComponentCount; component++) if (component != timeIndex) buffer[component][0] = Interpolate(columns[component], index, weights);
		return default(TLayout).Build(buffer, 0);
	}

	/// <summary>
	/// Gets the time with given trajectory index
	/// </summary>
	public double GetKnot(int index) => times[index];

    /// <summary>
    /// Creates a mutation of this structure with specified component modified
    /// </summary>
    public IVectorValue<TPoint> Transform(SlotKind kind, double scale, double offset) {
        // An unknown kind gives -1, which the overload below turns into an unchanged this.
        return Transform(default(TLayout).IndexOfKind(kind), scale, offset);
    }

    /// <summary>
    /// Creates a mutation of this structure with specified component modified
    /// </summary>
    public IVectorValue<TPoint> Transform(int component, double scale, double offset) {
        // An out-of-range component returns this trajectory itself, not a copy.
        if (component < 0 || component >= default(TLayout).ComponentCount) return this;
        var result = Clone();
        // Re-adding each point unwraps again, so a scaled angular component stays continuous.
        for (var index = 0; index < PointCount; index++) {
            var point = GetValueAtIndex(index);
            result.Add(default(TLayout).WithComponent(
                point, component, default(TLayout).GetComponent(point, component) * scale + offset));
        }
        return result;
    }

    /// <summary>
    /// Gets the value of the given trajectory component at the given trajectory point.
    /// </summary>
    /// <param name="index">
    /// Trajectory point zero based index.
    /// </param>
    /// <param name="component">
    /// Trajectory component zero based index.
    /// </param>
    public double GetChannelValueAtIndex(int index, int component) {
        // An unknown component gives Undefined instead of throwing; the point index is not
        // checked.
        if (component < 0 || component >= columns.Length) return MathUtil.Undefined;
        var result = columns[component][index];
        // Stored values are unwrapped, so they are wrapped back into the component's domain.
        return Interpolator.Wrap(result, default(TLayout).GetAlignment(component));
    }

    /// <summary>
    /// Gets the index of the component with the given kind.
    /// </summary>
    /// <param name="kind">
    /// Component kind.
    /// </param>
    public int IndexOfChannel(SlotKind kind) => default(TLayout).IndexOfKind(kind);

    /// <summary>
    /// Gets the value of the given trajectory component interpolated to the specified time.
    /// </summary>
    /// <param name="time">
    /// Time of the evaluation
    /// </param>
    /// <param name="component">
    /// Zero based trajectory component
    /// </param>
    public double GetChannelValueAt(double time, int component) {
        int index;
        if ((index = FindIndex(time)) < 0) return GetChannelValueAtIndex(0, component);
        if (index >= lastIndex) return GetChannelValueAtIndex(lastIndex, component);

        // The component index is not range-checked here, unlike GetChannelValueAtIndex.
        var value = Interpolate(columns[component], index, GetInterpolationWeights(index, time));
        return Interpolator.Wrap(value, default(TLayout).GetAlignment(component));
    }

	/// <summary>
	/// X is heading, Y is pitch and Z is roll, each 0 when the layout lacks it.
	/// </summary>
	public Vector3 GetOffsetAtIndex(int index) => new Vector3(headings != null ? LatLon.NormalizeLongitude(headings[index], true) : 0,
		pitches != null ? LatLon.NormalizeLongitude(pitches[index], true) : 0, rolls != null ? LatLon.NormalizeLongitude(rolls[index], true) : 0);

	public Vector3 GetOffsetAt(double time) {
		int index;
		if ((index = FindIndex(time)) < 0) return GetOffsetAtIndex(0);
		if (index >= lastIndex) return GetOffsetAtIndex(lastIndex);

		var weights = GetInterpolationWeights(index, time);
		return new Vector3(
			headings != null ? LatLon.NormalizeLongitude(Interpolate(headings, index, weights), true) : 0,
			pitches != null ? LatLon.NormalizeLongitude(Interpolate(pitches, index, weights), true) : 0,
			rolls != null ? LatLon.NormalizeLongitude(Interpolate(rolls, index, weights), true) : 0);
	}

    /// <summary>
    /// Returns array of altitude values.
    /// </summary>
	private double[] AltitudeValues {
		// When several are present, the first non-null column wins: ellipsoidal, then MSL, then
		// AGL.
		get {
		    if (altitudes != null) return altitudes;
		    if (mslAltitudes != null) return mslAltitudes;
		    return aglAltitudes;
		}
	}

    /// <summary>
    /// Ensures capacity for the given number of points
    /// </summary>
    private void EnsureCapacity(int size) {

        // The capacity grows to exactly the requested size, with no headroom.
        if (capacity >= size) return; // Sufficient buffer size already allocated

        // Resize replaces the arrays, so the cached column fields below must be refreshed.
        for (var component = 0; component < columns.Length; component++) columns[component] = ArrayUtil2<double>.Resize(columns[component], capacity, size);

        // Refresh cached columns
        times = GetColumn(SlotKind.Time);
        latitudes = GetColumn(SlotKind.Latitude);
        longitudes = GetColumn(SlotKind.Longitude);
        altitudes = GetColumn(SlotKind.Altitude);
        mslAltitudes = GetColumn(SlotKind.AltitudeMsl);
        aglAltitudes = GetColumn(SlotKind.AltitudeAgl);
        pitches = GetColumn(SlotKind.Pitch);
        rolls = GetColumn(SlotKind.Roll);
        headings = GetColumn(SlotKind.Heading);

        capacity = size;
    }

	/// <summary>
	/// Computes the cubic interpolation weights of the four points around the given index for the given time.
	/// </summary>
	/// <param name="index">
	/// Index of the interval
	/// </param>
	/// <param name="time">
	/// Time instant of the evaluation
	/// </param>
	/// <returns>
	/// Interpolation weights evaluated at time
	/// </returns>
	[HotPath]
	private DoubleVector4 GetInterpolationWeights(int index, double time) {
		// Knots around the interval, clamped to the trajectory bounds
		double t0 = times[MathUtil.Max(index - 2, 0)];
		// Indices are clamped at both ends, so near the ends knots repeat and spans can be zero.
		double t1 = times[MathUtil.Max(index - 1, 0)];
		double t2 = times[index];
		double t3 = times[MathUtil.Min(index + 1, lastIndex)];
		double t4 = times[MathUtil.Min(index + 2, lastIndex)];
		double t5 = times[MathUtil.Min(index + 3, lastIndex)];

		// Reciprocal knot spans, zero spans stay zero
		double r30, r31, r32, r41, r42, r52;
		// Zero spans keep a zero reciprocal, so the terms that use them drop out instead of
		// dividing by zero.
		if ((r30 = t3 - t0) != 0) r30 = 1 / r30;
		if ((r31 = t3 - t1) != 0) r31 = 1 / r31;
		if ((r32 = t3 - t2) != 0) r32 = 1 / r32;
		if ((r41 = t4 - t1) != 0) r41 = 1 / r41;
		if ((r42 = t4 - t2) != 0) r42 = 1 / r42;
		if ((r52 = t5 - t2) != 0) r52 = 1 / r52;

		var d0 = time - t0;
		var d1 = time - t1;
		var d2 = time - t2;
		var d3 = time - t3;
		var d4 = time - t4;
		var d5 = time - t5;

		// Return result
		return new DoubleVector4(
			-d3 * (-d3 * (-d3 * r32) * r31) * r30,
			d0 * (-d3 * (-d3 * r32) * r31) * r30 - d4 * (d1 * (-d3 * r32) * r31
			      - d4 * (d2 * r32) * r42) * r41,
			d1 * (d1 * (-d3 * r32) * r31 - d4 * (d2 * r32) * r42) * r41
			- d5 * (d2 * (d2 * r32) * r42) * r52,
			d2 * (d2 * (d2 * r32) * r42) * r52);
	}

    /// <summary>
    /// Interpolates the given array of values with the given weights
    /// of the four points around the given index.
    /// </summary>
    [HotPath]
    private double Interpolate([ArrayParam] double[] values, int index, DoubleVector4 weights) {
        // Indices are clamped to match the clamped knots used for the weights.
        return weights.X * values[MathUtil.Max(index - 1, 0)] +
               weights.Y * values[index] +
               weights.Z * values[MathUtil.Min(index + 1, lastIndex)] +
               weights.W * values[MathUtil.Min(index + 2, lastIndex)];
    }

    /// <summary>
    /// Gets the column holding the component of the given kind, or null if there is none.
    /// </summary>
    private double[] GetColumn(SlotKind kind) {
        int index;
        // A layout without this kind gives a null column.
        if ((index = default(TLayout).IndexOfKind(kind)) < 0) return null;
        return columns[index];
    }

    /// <summary>
    /// Computes the final altitude from its original value
    /// and the vertical shift of the reference of the trajectory.
    /// </summary>
    [HotPath]
    private double ComputeAltitude(double altitude, double latitude, double longitude, GeocentricTransform transform, bool ellipsoidal) {
        // Converts the stored altitude to the ellipsoid by adding the shift of its own reference.
        Corner reference = Interpolator.VerticalReferenceOf(Kind, true);

        // Return raw altitude only
        if (reference == Corner.None) return altitude;

        // Check for missing parameters
        if (transform == null) return 0;

        // When ellipsoidal output is not wanted, the geoid shift is used instead.
        if (reference == Corner.Ellipsoid && !ellipsoidal) reference = Corner.Geoid;

        // Compute final altitude
        altitude += transform.GetVerticalShift(latitude * DegToRad, longitude * DegToRad, reference);
        return altitude;
    }

    /// <summary>
    /// Computes the final altitude from its original value
    /// and the vertical shifts of the reference of the trajectory.
    /// </summary>
    [HotPath]
    private double ComputePoseAltitude(double altitude, double latitude, double longitude, GeocentricTransform transform, bool ellipsoidal) {
        // Unlike ComputeAltitude, this converts from the stored reference to the requested output
        // reference.
        Corner reference = Interpolator.VerticalReferenceOf(Kind, true);

        // Return raw altitude only
        if (reference == Corner.Ellipsoid && ellipsoidal) return altitude;

        // Check for missing parameters
        if (transform == null) return 0;

        double latitudeRadians = latitude * DegToRad;
        double longitudeRadians = longitude * DegToRad;

        // Compute final altitude
        altitude += transform.GetVerticalShift(latitudeRadians, longitudeRadians, reference);
        // Removes the output reference's shift after adding the stored reference's shift.
        altitude -= transform.GetVerticalShift(latitudeRadians, longitudeRadians, ellipsoidal ? Corner.Ellipsoid : Corner.Geoid);

        return altitude;
    }
}
