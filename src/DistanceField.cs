/*
 * Gives the signed distance of a point from the surface that RayIntersector hits. The model's
 * Solve maps the point to a coordinate, which is scaled by ScaleForCount of the layout count and
 * then intersected, and the result is n·(p - hit), with n the model normal at that coordinate.
 * Both queries return MathUtil.Infinity when no model is attached or the hit is invalid. Attach
 * binds the intersector and the model before any query, and Detach unbinds them in reverse order.
 */
#pragma warning disable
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
    public double DistanceAt(double x, double y, double z) {
        if (this.model == null) {
            return MathUtil.Infinity;
        }
        Vector3 hit, follow;
        this.model.Solve(x, y, z, out follow);
        hit = this.intersector.Intersect(follow.Multiply((double)LayerSet.ScaleForCount(job.Layout.Count)));
        if (hit.IsInvalid) {
            return MathUtil.Infinity;
        }
        // Negating n·(hit - p) makes the result positive when the point lies on the normal's side
        // of the hit and negative below it.
        return -MathModelExtensions.Normal(this.model, follow).Dot(hit.Subtract(x, y, z));
    }
    [HotPath]
    public double DistanceAndNormalAt(double x, double y, double z, out Vector3 normal) {
        if (this.model == null) {
            normal = Vector3.Undefined;
            return MathUtil.Infinity;
        }
        Vector3 follow;
        Vector3 share;
        this.model.Solve(x, y, z, out share);
        normal = MathModelExtensions.Normal(this.model, share);
        follow = this.intersector.Intersect(share.Multiply((double)LayerSet.ScaleForCount(job.Layout.Count)));
        if (follow.IsInvalid) {
            return MathUtil.Infinity;
        }
        return -normal.Dot(follow.Subtract(x, y, z));
    }
    public override void Attach(IDataSource source) {
        base.Attach(source);
        this.intersector.Attach(source);
        this.model = source.Model;
    }
    public override void Detach() {
        this.intersector.Detach();
        this.model = null;
        base.Detach();
    }
}
