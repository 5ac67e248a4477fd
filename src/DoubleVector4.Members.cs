using System;

internal partial struct DoubleVector4
{
    public bool Equals(double x, double y, double z, double w) => X == x && Y == y && Z == z && W == w;
}
