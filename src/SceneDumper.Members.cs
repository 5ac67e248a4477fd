sealed partial class SceneDumper
{
    /// <summary>
    /// Writes a node's placement when it is not the identity: the offset, the three rows of the
    /// linear part and the scale, each only when it differs from the identity.
    /// </summary>
    void WriteTransform(Affine3d transform)
    {
        if (transform.Equals(Affine3d.Identity))
        {
            return;
        }
        Section("Transform");
        if (!transform.Offset.IsZero)
        {
            WriteField("Offset", FormatVector(transform.Offset), 12);
        }
        Matrix3 m = transform.Linear;
        if (!m.Equals(Matrix3.Identity))
        {
            WriteField("RowX", FormatVector(new Vector3(m.M00, m.M01, m.M02)), 12);
            WriteField("RowY", FormatVector(new Vector3(m.M10, m.M11, m.M12)), 12);
            WriteField("RowZ", FormatVector(new Vector3(m.M20, m.M21, m.M22)), 12);
        }
        if (transform.Scale != 1d)
        {
            WriteField("Scale", CleanZero(transform.Scale), 12);
        }
        Section();
    }
}
