using System;

internal partial struct DoubleVector4
{
    public bool Equals(double x, double y, double z, double w) => X == x && Y == y && Z == z && W == w;

    /// <summary>For a distortion (step X, step Y, sqrt of area, angle): the mean scale, Z.</summary>
    public double Scale => Z;
}
