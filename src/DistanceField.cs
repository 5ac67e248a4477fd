#pragma warning disable
/// <summary>
/// Signed distance along the surface normal from a point to where a ray through its surface
/// projection meets the mesh.
/// </summary>
internal sealed partial class DistanceField : Attachment, IProgressReporter, IPathHolder {
    private IMathModel model;
    private readonly RayIntersector intersector;
    public MeshMarks Sampler {
        set {
            this.intersector.StartLayer = value;
        }
    }
    public DistanceField() {
        this.intersector = new RayIntersector();
    }
    [HotPath]
    public double DistanceTo(Vector3 point) {
        return this.DistanceAt(point.X, point.Y, point.Z);
    }
    [HotPath]
    public double DistanceAndNormal(Vector3 point, out Vector3 normal) {
        return this.DistanceAndNormalAt(point.X, point.Y, point.Z, out normal);
    }
    [HotPath]
    public double DistanceAt(double a, double b, double x) {
        if (this.model == null) {
            // Infinity, rather than 0, is the result when no model is attached or the ray misses.
            return MathUtil.Infinity;
        }
        Vector3 y, follow;
        this.model.Solve(a, b, x, out follow);
        y = this.intersector.Intersect(follow.Multiply((double)LayerSet.ScaleForCount(job.Layout.Count)));
        if (y.IsInvalid) {
            return MathUtil.Infinity;
        }
        // The sign is flipped so points above the surface come out positive along the normal.
        return -MathModelExtensions.Normal(this.model, follow).Dot(y.Subtract(a, b, x));
    }
    [HotPath]
    public double DistanceAndNormalAt(double a, double b, double x, out Vector3 y) {
        if (this.model == null) {
            y = Vector3.Undefined;
            return MathUtil.Infinity;
        }
        Vector3 follow;
        Vector3 share;
        this.model.Solve(a, b, x, out share);
        y = MathModelExtensions.Normal(this.model, share);
        follow = this.intersector.Intersect(share.Multiply((double)LayerSet.ScaleForCount(job.Layout.Count)));
        if (follow.IsInvalid) {
            return MathUtil.Infinity;
        }
        return -y.Dot(follow.Subtract(a, b, x));
    }
    public override void Attach(IDataSource e) {
        base.Attach(e);
        this.intersector.Attach(e);
        this.model = e.Model;
    }
    public override void Detach() {
        this.intersector.Detach();
        this.model = null;
        base.Detach();
    }
}
