internal partial struct Affine3d
{
    /// <summary>The inverse transform; Linear must be orthonormal (as after Decompose).</summary>
    public Affine3d Inverted
    {
        get
        {
            Matrix3 t = new Matrix3(Linear.M00, Linear.M10, Linear.M20, Linear.M01, Linear.M11, Linear.M21, Linear.M02, Linear.M12, Linear.M22);
            Vector3 offset = t.Multiply(Offset);
            return new Affine3d(new Vector3(-offset.X / Scale, -offset.Y / Scale, -offset.Z / Scale), t, 1d / Scale);
        }
    }

    /// <summary>This transform followed by next.</summary>
    public Affine3d Compose(Affine3d next)
    {
        return new Affine3d(next.TransformPoint(Offset), next.Linear.Multiply(Linear), Scale * next.Scale);
    }

    /// <summary>This transform followed by the inverse of other: from this one's target into other's source space.</summary>
    public Affine3d Relative(Affine3d other)
    {
        return Compose(other.Inverted);
    }
}
