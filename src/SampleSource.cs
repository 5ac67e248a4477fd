using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Abstract base class for trajectory iterators.
/// </summary>
internal abstract class SampleSource<TPoint, TLayout> : DisposableBase, IBufferSource<TPoint>, IIndexedSource2, Disposable, IDisposableResource, IDisposable where TPoint : struct where TLayout : struct, IComponentLayout<TPoint> {

    /// <summary>
    /// Reads the next trajectory point.
    /// </summary>
    public abstract bool TryReadNext(out TPoint point);

    /// <summary>
	/// Gets the index of the component with the given kind.
	/// </summary>
	/// <param name="kind"> Component kind.</param>
	public int IndexOfComponent(SlotKind kind) => default(TLayout).IndexOfKind(kind);

    /// <summary>
    /// Converts remaining trajectory into an array of points.
    /// </summary>
    /// <returns>
    /// Array containing all of remaining trajectory points.
    /// </returns>
	public TPoint[] ToArray() => ReadAll(null).ToArray();

    /// <summary>
    /// Transfers all of remaining points into the target collection.
    /// </summary>
    /// <param name="target">
    /// Target point collection.
    /// </param>
    public void ReadAllTo(IMatchTest<TPoint> target) {
        // Disposal runs even when Add throws, so the source is always used up after this call.
        try {
            while (TryReadNext(out var point)) target.Add(point);
        } finally {
            Dispose();
        }
    }

    /// <summary>
    /// Converts remaining trajectory into a list of points.
    /// </summary>
    /// <param name="list">
    /// Optional point container. If set to null, then an empty <see cref="ArrayList{T}"/>
    /// container is created. Note that
    /// the container may contain any number of points on input, so this
    /// method cannot be used to create trajectories.
    /// </param>
    /// <returns>
    /// Target container supplemented with remaining trajectory points.
    /// </returns>
    public IReadOnlyList<TPoint> ReadAll(IIndexedList<TPoint> list = null) {
        // A given list is appended to, not cleared.
        var target = list ?? new ArrayList<TPoint>(12);
        ReadAllTo(target);
        return target;
    }

    /// <summary>
    /// Converts remaining trajectory into a <see cref="IVectorValue{T}"/>.
    /// </summary>
    /// <param name="datum">
    /// A valid <see cref="Datum"/> object or null, passed to the trajectory constructor.
    /// </param>
    public IVectorValue<TPoint> ToTrajectory(Datum datum = null) {
        var trajectory = new InterpolatedTrajectory<TPoint, TLayout>(datum);
        // Add applies the longitude and angle unwrapping to each point.
        ReadAllTo(trajectory);
        return trajectory;
    }

    /// <summary>
    /// Converts the altitudes of the iterated trajectory to the given vertical reference.
    /// </summary>
    public IBufferSource<TPoint> WithCorrection(GeocentricTransform transform, Corner reference) {
        // Returns itself when the reference already matches or the layout has no altitude slot.
        var component = default(TLayout); // Get point descriptor
        // Check for nothing to do at all
        if (reference == Interpolator.VerticalReferenceOf(component.Kind, true) || 
            component.IndexOfKind(component.Kind) < 0) return this;

        // The wrapper disposes this source when it is disposed.
        return new CorrectedSampleSource<TPoint, TLayout>(this, transform, reference);
    }

    protected SampleSource() : base(false) {
    }
}
