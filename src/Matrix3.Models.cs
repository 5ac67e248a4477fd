internal partial struct Matrix3
{
    public static Matrix3 Diagonal(double x, double y, double z) => Scaling(x, y, z);

    public Vector3 Transform(Vector3 v) => Multiply(v);

    public Vector3 TransformXyz(double x, double y, double z) => Multiply(new Vector3(x, y, z));
}
