/// <summary>
/// The geometry of the wrapped model through the matrix: positions and tangents by the matrix,
/// normals by its inverse transpose, and positions looked up through the inverse.
/// </summary>
internal sealed partial class CompositeProjection
{
    public override double Solve(double x, double y, double z, out Vector3 result)
    {
        Vector3 local = this._inverted.TransformPoint(new Vector3(x, y, z));
        return this._model.Solve(local.X, local.Y, local.Z, out result);
    }

    public override void Split(double x, double y, double z, double height, out Vector3 first, out Vector3 second)
    {
        this._model.Split(x, y, z, height, out first, out second);
        first = this._matrix.TransformPoint(first);
        second = this._normalMatrix.Transform(second, 0d).Normalize();
    }

    public override Vector3 NorthDirection(double x, double y, double z)
    {
        return this._matrix.Transform(this._model.NorthDirection(x, y, z), 0d).Normalize();
    }
}
